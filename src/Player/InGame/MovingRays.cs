/*
 * Emits batches of physics-driven rays across this object at a fixed interval, until StopEmit
 * cancels the emission and destroys every child.
 */
using UnityEngine;

public class MovingRays : MonoBehaviour {

    public int maxRays = 20;
    public Vector2 positionXRange = new Vector2(500, 1000);
    public float startXForce = -100f;
    public float emitInterval = 2f;

    public void StartEmitRays()
    {
        // The first batch is emitted immediately, then one every emitInterval seconds.
        InvokeRepeating("EmitRays", 0, emitInterval);
    }

    public void StopEmit()
    {
        CancelInvoke("EmitRays");
        // Destroys every child of this transform, not only the rays.
        foreach (Transform child in transform)
            Destroy(child.gameObject);
    }

    private void EmitRays()
    {
        for (int i = maxRays; i > 0; i--)
        {
            GameObject rayPrefab = Res.LoadGameObject(Res.Prefabs.MOVING_RAY, true);
            rayPrefab.SetActive(true);

            Transform ray = rayPrefab.transform;
            GameUtils.InitTransform(ray, transform);
            // The integer Range excludes 10, so the offsets run from -320 to 288 in steps of 32.
            int yOffsetCnt = Random.Range(-10, 10);
            float yOffset = yOffsetCnt * 32;
            float startX = Random.Range(positionXRange.x, positionXRange.y);
            ray.localPosition = new Vector3(startX, yOffset);

            // With the default value of -100, each ray gets a force between -150 and 0, so rays
            // drift left at different speeds.
            float eachXForce = Random.Range(startXForce - 50, startXForce + 100);
            ray.rigidbody.AddForce(new Vector3(eachXForce, 0, 0));
        }
    }
}
