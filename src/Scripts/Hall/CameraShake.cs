/*
 * Jitters a camera transform around the position recorded at start, five times. Each update after
 * the 0.5 s cooldown uses up one count and offsets the camera by the same random amount along all
 * three axes. Every other frame puts the camera back, so each offset lasts a single frame.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    private float fShakeTime = 0.0f;
    private float fShakeCD = 0.5f;
    public float fRadio = 0.0f;

    public int nShakeCount = 0;
    public Vector3 mCurrentPosition;
    public Transform cameraTransform;
    void Start()
    {
        setCameraShake();
        nShakeCount = 5;
    }

    public void setCameraShake()
    {
        if (cameraTransform == null)
        {
            cameraTransform = transform;
        }

        mCurrentPosition = cameraTransform.position;
        Debug.Log(string.Format("nShakeCount= {0},fRadio = {1}", nShakeCount, fRadio));
    }

    void Update()
    {
        if (fShakeTime + fShakeCD < Time.time && nShakeCount > 0)
        {
            nShakeCount -= 1;
            Log.Error("Shade:" + nShakeCount);
            float fX = Random.Range(-fRadio, fRadio);
            // The shake that leaves one count remaining uses a zero offset.
            if (nShakeCount == 1)
            {
                fX = 0;

            }
            fShakeTime = Time.time;
            cameraTransform.position = mCurrentPosition + Vector3.one*fX;
        }
        else
        {
            cameraTransform.position = mCurrentPosition;

        }

    }
}
