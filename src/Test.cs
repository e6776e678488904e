using UnityEngine;

public class Test : MonoBehaviour {

	public Transform sub1;
	public Transform sub2;

	public Vector4 position=new Vector4(-370,-55,0,1);
	// Use this for initialization

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}


	void Start () {

		ToTest ();
	}

	void ToTest()
	{

		//相对Parent的矩阵 worldToLocalMatrix
		Vector3 pos = sub2.transform.parent.worldToLocalMatrix.MultiplyPoint(sub1.position);


		TweenPosition.Begin (sub2.gameObject, 2.0f, pos);
	}

	// Update is called once per frame
	void Update () {
	
	}
}
