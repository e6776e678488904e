using UnityEngine;

/// <summary>
/// Tween the object's rotation.
/// </summary>

public class TweenQuatRotation : UITweener
{
	private Quaternion _fromQuat;
	private Quaternion _toQuat;

	Transform mTrans;

	/// <summary>
	/// Caching is always preferable for performance.
	/// </summary>

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	/// <summary>
	/// Tween's current value.
	/// </summary>

	public Quaternion value { get { return cachedTransform.localRotation; } set { cachedTransform.localRotation = value; } }

	/// <summary>
	/// Tween the value.
	/// </summary>

	[System.Obsolete("Use 'value' instead")]
	public Quaternion rotation { get { return this.value; } set { this.value = value; } }

	protected override void OnUpdate (float factor, bool isFinished)
	{
		value = Quaternion.Lerp(_fromQuat,_toQuat,factor);
	}

	static public TweenQuatRotation Begin (GameObject go, float duration, Quaternion rot)
	{
		TweenQuatRotation comp = UITweener.Begin<TweenQuatRotation>(go, duration);
		// The start is the local rotation when Begin runs, so restarting mid-tween continues from
		// the present pose.
		comp._fromQuat = comp.value;
		comp._toQuat = rot;

		// Zero or negative duration applies the target at once and disables the tween so it never
		// updates.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
