using UnityEngine;

public class MovingRay : MonoBehaviour {

    private float age;
    public float lifeTime = 2f;

	// Update is called once per frame
	void Update () {
        age += Time.deltaTime;
        // Age adds up frame time, so with the default lifeTime the object ends after two seconds.
        if(age >= lifeTime)
        {
            // Destroy waits until frame end, so deactivating hides the object at once.
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
	}

    void OnDestroy()
    {
        Res.Dump(Res.Prefabs.MOVING_RAY, null);
    }
}
