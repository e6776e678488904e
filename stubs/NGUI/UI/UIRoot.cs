// Replacement for NGUI 3.6: UIRoot, the top of a UI hierarchy, which sets the virtual screen height
// and scales itself so that 'activeHeight' UI units fill the screen height (a 2-unit orthographic view).

using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public enum Scaling
	{
		PixelPerfect,
		FixedSize,
		FixedSizeOnMobiles,
	}

	public Scaling scalingStyle = Scaling.PixelPerfect;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	Transform mTrans;

	/// <summary>Height of the screen in UI units.</summary>
	public int activeHeight
	{
		get
		{
			if (scalingStyle == Scaling.FixedSize || scalingStyle == Scaling.FixedSizeOnMobiles)
				return manualHeight;

			int height = Mathf.Max(2, Screen.height);
			if (height < minimumHeight) return minimumHeight;
			if (height > maximumHeight) return maximumHeight;
			return height;
		}
	}

	public float GetPixelSizeAdjustment (int height)
	{
		height = Mathf.Max(2, height);
		if (scalingStyle == Scaling.FixedSize || scalingStyle == Scaling.FixedSizeOnMobiles)
			return (float)manualHeight / height;
		if (height < minimumHeight) return (float)minimumHeight / height;
		if (height > maximumHeight) return (float)maximumHeight / height;
		return 1f;
	}

	protected virtual void Awake () { mTrans = transform; }

	protected virtual void Start () { UpdateScale(); }

	void Update () { UpdateScale(); }

	void UpdateScale ()
	{
		if (mTrans == null) mTrans = transform;
		float size = activeHeight;

		if (size > 0f)
		{
			float s = 2f / size;
			Vector3 ls = mTrans.localScale;

			if (!(Mathf.Abs(ls.x - s) <= float.Epsilon) ||
				!(Mathf.Abs(ls.y - s) <= float.Epsilon) ||
				!(Mathf.Abs(ls.z - s) <= float.Epsilon))
			{
				mTrans.localScale = new Vector3(s, s, s);
			}
		}
	}
}
