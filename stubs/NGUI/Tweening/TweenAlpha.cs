// Replacement for NGUI 3.6: TweenAlpha, which fades the alpha of the UIRect on its object
// (or, if it has none, of the first one below it) from 'from' to 'to'.

using UnityEngine;

public class TweenAlpha : UITweener
{
	[Range(0f, 1f)] public float from = 1f;
	[Range(0f, 1f)] public float to = 1f;

	UIRect mRect;

	public UIRect cachedRect
	{
		get
		{
			if (mRect == null)
			{
				mRect = GetComponent<UIRect>();
				if (mRect == null) mRect = GetComponentInChildren<UIRect>();
			}
			return mRect;
		}
	}

	/// <summary>The alpha (1 when there is no UIRect to fade).</summary>
	public float value
	{
		get { UIRect rect = cachedRect; return (rect != null) ? rect.alpha : 1f; }
		set { UIRect rect = cachedRect; if (rect != null) rect.alpha = value; }
	}

	protected override void OnUpdate (float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

	/// <summary>Fades from the current alpha to 'alpha' over 'duration' seconds (at once when 0).</summary>
	static public TweenAlpha Begin (GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;

		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
