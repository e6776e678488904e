// Replacement for NGUI 3.6: TweenScale, which scales its object's local scale from 'from' to 'to'.

using UnityEngine;

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	Transform mTrans;

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	/// <summary>The local scale.</summary>
	public Vector3 value
	{
		get { return cachedTransform.localScale; }
		set { cachedTransform.localScale = value; }
	}

	/// <summary>
	/// Unlike NGUI's TweenScale, there is no 'updateTable' option, so a parent UITable is never
	/// repositioned.
	/// </summary>
	protected override void OnUpdate (float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

	/// <summary>Scales the object from its scale to 'scale' over 'duration' seconds (at once when 0).</summary>
	static public TweenScale Begin (GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = UITweener.Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;

		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
