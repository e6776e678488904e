/*
 * Spawns short-lived star sprites at random points in a ring around blinkingObj. Every
 * shineInterval seconds, Update picks a random start angle and calls Shine starCount times, and
 * each star takes the next angular slice. Each star fades and grows in over star_live_time with a
 * TweenFunc, then plays the tween back and is destroyed after another star_live_time.
 */
using UnityEngine;

public class StarBlinker : MonoBehaviour
{
	public int starCount = 2;
	public float star_live_time = 0.5f;
	public float shineInterval = 0.03f;
	public Transform blinkingObj;
	public float innerRadius;
	public float outerRadius;
	public Vector3 blinkingPos = Vector3.zero;
	public UIAtlas atlas;
	public string starSprite;
	public int width;
	public int height;

	public float _maxStars;
	private float _cachedAngle;
	/// <summary>
	/// Starts at 1, so the first frame already spawns stars when shineInterval is at most 1.
	/// </summary>
	private float _lastShine = 1;

	// Use this for initialization
	void Start ()
	{
		// Slice count for the ring: with the defaults, ceil(0.5 / 0.03) = 17, times 2 stars, gives
		// 34 slices of 2π/34 radians.
		_maxStars = Mathf.Ceil(star_live_time / shineInterval) * starCount;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(_lastShine >= shineInterval)
		{
			_lastShine = 0;
			_cachedAngle = Random.Range(0,Mathf.PI * 2);
			for(int i = 0; i < starCount; i++)
			{
				Shine();
			}
		}
		else
		{
			_lastShine += Time.deltaTime;
		}
	}

	void Shine()
	{
		float endAngle = (_cachedAngle + 2 * Mathf.PI / _maxStars) % (Mathf.PI * 2);
		float radians = Random.Range(_cachedAngle,endAngle);
		_cachedAngle = endAngle;
		float radius = Random.Range(innerRadius,outerRadius);
		float x = radius * Mathf.Sin(radians); 
		float y = radius * Mathf.Cos(radians);
		
		GameObject star = new GameObject("Star");
		Transform starTrans = star.transform;
		UISprite sprite = star.AddComponent<UISprite>();
		sprite.atlas = atlas;
		sprite.spriteName = starSprite;
		sprite.depth = 20;
		sprite.width = width;
		sprite.height = height;
		starTrans.parent = blinkingObj;
		starTrans.localPosition = new Vector3(x + blinkingPos.x,y + blinkingPos.y,0 + blinkingPos.z);
		star.layer = blinkingObj.gameObject.layer;
		star.SetActive(true);
		sprite.alpha = 0;
		starTrans.localScale = new Vector3(0,0,0);
		TweenFunc tween = TweenFunc.Begin(star,star_live_time,((float factor,bool isFinished) => {
			sprite.alpha = Mathf.Lerp(0,1,factor);
			starTrans.localScale = Vector3.Lerp(Vector3.zero,Vector3.one,factor);
		}));
		tween.SetOnFinished(delegate() {
			tween.Toggle();
			FrameDelayCall.AddTime(delegate() {
				DestroyImmediate(star);
			},star_live_time);
		});
	}
}
