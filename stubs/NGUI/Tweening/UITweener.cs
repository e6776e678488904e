// Replacement for NGUI 3.6: UITweener, the base of all tweens. A tween advances a factor from 0 to 1
// over 'duration' seconds (after 'delay'), eases it by 'method' and hands it to OnUpdate. Style Once ends
// the tween (the last sample, then disabled, then the onFinished callbacks run with UITweener.current set);
// Loop starts over; PingPong goes back and forth.

using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	/// <summary>The tween whose onFinished callbacks are running.</summary>
	static public UITweener current;

	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		BounceIn,
		BounceOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	[HideInInspector] public Method method = Method.Linear;
	[HideInInspector] public Style style = Style.Once;

	/// <summary>Whether the tween runs on unscaled time (RealTime) rather than Time.</summary>
	[HideInInspector] public bool ignoreTimeScale = true;

	/// <summary>Seconds to wait before the tween starts moving.</summary>
	[HideInInspector] public float delay = 0f;

	/// <summary>Seconds from start to end.</summary>
	[HideInInspector] public float duration = 1f;

	/// <summary>Whether the ease-in/out curves are steeper.</summary>
	[HideInInspector] public bool steeperCurves = false;

	/// <summary>Run each time a Once tween reaches its end.</summary>
	[HideInInspector] public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted = false;
	float mStartTime = 0f;
	float mDuration = 0f;
	float mAmountPerDelta = 1000f;
	float mFactor = 0f;

	/// <summary>How much the factor moves per second (negative when playing backwards).</summary>
	public float amountPerDelta
	{
		get
		{
			if (mDuration != duration)
			{
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs((duration > 0f) ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}

	/// <summary>As NGUI: the first update happens at Start.</summary>
	protected virtual void Start () { Update(); }

	void Update ()
	{
		float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? RealTime.time : Time.time;

		if (!mStarted)
		{
			mStarted = true;
			mStartTime = time + delay;
		}

		if (time < mStartTime) return;

		// Advance the sampling factor
		mFactor += amountPerDelta * delta;

		if (style == Style.Loop)
		{
			// Loop simply starts over after the end
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			// Ping-pong reverses the direction at each end
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}

		if ((style == Style.Once) && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);

			// Disable the tween unless the sample above restarted it (a new Begin, a Toggle...)
			if (duration == 0f || (mFactor == 1f && mAmountPerDelta > 0f || mFactor == 0f && mAmountPerDelta < 0f))
				enabled = false;

			if (current == null && onFinished != null)
			{
				current = this;
				List<EventDelegate> temp = onFinished;
				onFinished = new List<EventDelegate>();

				try
				{
					// Notify the listeners. They may restart this tween, or set new listeners.
					EventDelegate.Execute(temp);
				}
				finally
				{
					// As NGUI: the listeners that are not one-shot are kept for the next time the tween ends
					// (after any listener set meanwhile).
					for (int i = 0; i < temp.Count; ++i)
					{
						EventDelegate ed = temp[i];
						if (ed != null && !ed.oneShot) EventDelegate.Add(onFinished, ed, ed.oneShot);
					}
					current = null;
				}
			}
		}
		else Sample(mFactor, false);
	}

	/// <summary>As NGUI: a disabled tween waits for its delay again when it is enabled.</summary>
	void OnDisable () { mStarted = false; }

	/// <summary>Replaces the onFinished callbacks with this one.</summary>
	public void SetOnFinished (EventDelegate.Callback del) { EventDelegate.Set(onFinished, del); }

	/// <summary>Adds an onFinished callback (unless already there).</summary>
	public void AddOnFinished (EventDelegate.Callback del) { EventDelegate.Add(onFinished, del); }

	/// <summary>Applies the factor (0 to 1) at once: eases it and calls OnUpdate.</summary>
	public void Sample (float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);

		if (method == Method.EaseIn)
		{
			val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
			if (steeperCurves) val *= val;
		}
		else if (method == Method.EaseOut)
		{
			val = Mathf.Sin(0.5f * Mathf.PI * val);

			if (steeperCurves)
			{
				val = 1f - val;
				val = 1f - val * val;
			}
		}
		else if (method == Method.EaseInOut)
		{
			const float pi2 = Mathf.PI * 2f;
			val = val - Mathf.Sin(val * pi2) / pi2;

			if (steeperCurves)
			{
				val = val * 2f - 1f;
				float sign = Mathf.Sign(val);
				val = 1f - Mathf.Abs(val);
				val = 1f - val * val;
				val = sign * val * 0.5f + 0.5f;
			}
		}
		else if (method == Method.BounceIn)
		{
			val = BounceLogic(val);
		}
		else if (method == Method.BounceOut)
		{
			val = 1f - BounceLogic(1f - val);
		}

		// NGUI then evaluates 'animationCurve', whose default is the identity; it is not replaced.
		OnUpdate(val, isFinished);
	}

	float BounceLogic (float val)
	{
		if (val < 0.363636f) // 0.363636 = (1/ 2.75)
		{
			val = 7.5685f * val * val;
		}
		else if (val < 0.727272f) // 0.727272 = (2 / 2.75)
		{
			val = 7.5625f * (val -= 0.545454f) * val + 0.75f; // 0.545454f = (1.5 / 2.75)
		}
		else if (val < 0.909090f) // 0.909090 = (2.5 / 2.75)
		{
			val = 7.5625f * (val -= 0.818181f) * val + 0.9375f; // 0.818181 = (2.25 / 2.75)
		}
		else
		{
			val = 7.5625f * (val -= 0.9545454f) * val + 0.984375f; // 0.9545454 = (2.625 / 2.75)
		}
		return val;
	}

	/// <summary>Plays forward or backward from where the tween is.</summary>
	public void Play (bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward) mAmountPerDelta = -mAmountPerDelta;
		enabled = true;
		Update();
	}

	/// <summary>Plays backward from where it is if it has moved, else forward.</summary>
	public void Toggle ()
	{
		if (mFactor > 0f) mAmountPerDelta = -amountPerDelta;
		else mAmountPerDelta = Mathf.Abs(amountPerDelta);
		enabled = true;
	}

	/// <summary>Applies the eased factor to what the tween animates.</summary>
	abstract protected void OnUpdate (float factor, bool isFinished);

	/// <summary>
	/// The tween of type T on the object (added if there is none), reset to play forward from the start over
	/// 'duration' seconds, style Once, enabled. Its method and onFinished callbacks are kept, as in NGUI.
	/// </summary>
	static public T Begin<T> (GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();

		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
		comp.style = Style.Once;
		comp.enabled = true;
		return comp;
	}
}
