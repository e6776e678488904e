/*
 * Lets code run from a UITweener: Begin starts or restarts the tween on a game object and stores
 * the callback, returning null for a null object, and OnUpdate forwards every step to that
 * callback.
 */
using UnityEngine;

/// <summary>
/// Tween that passes its progress to a callback.
/// </summary>
public class TweenFunc : UITweener
{
	public delegate void UpdateFunc(float factor,bool isFinished);

	private UpdateFunc onUpdate;
	protected override void OnUpdate (float factor, bool isFinished)
	{
		if(onUpdate != null)
		{
			onUpdate(factor,isFinished);
		}
	}

	static public TweenFunc Begin (GameObject go,float duration,UpdateFunc onUpdate)
	{
		if (go == null) return null;
		TweenFunc comp = UITweener.Begin<TweenFunc>(go, duration);
		comp.onUpdate = onUpdate;
		return comp;
	}
}
