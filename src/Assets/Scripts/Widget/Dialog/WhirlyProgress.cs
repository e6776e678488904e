/*
 * Spinning wait indicator built on ProgressDialog. It turns whirlyIcon by speed degrees each frame
 * and reports a fixed degree of 1, ignoring progress values.
 */
using UnityEngine;

public class WhirlyProgress : ProgressDialog
{
	/// <summary>
	/// 旋转图标
	/// </summary>
	public GameObject whirlyIcon;
	private float angle;
	public float speed = 6;


	void Start()
	{
		angle = 0;
		transform.localRotation = Quaternion.identity;
	}

    void Update()
    {
        // The step is per frame, not per second. With speed 6 at 60 frames per second, that is one
        // full clockwise turn per second.
        whirlyIcon.transform.localRotation = Quaternion.Euler(0, 0, angle -= speed);
    }

    public override void SetProgress(float rate)
    {
    }

    public override float GetDegree()
    {
        return 1;
    }

    public void SetWhirlySpeed(float speed)
    {
        this.speed = speed;
    }

    public void OnClick()
    {
        // This only hides the object. It does not change _isShowing or call onCancel the way
        // Dismiss does.
        gameObject.SetActive(false);
    }
}
