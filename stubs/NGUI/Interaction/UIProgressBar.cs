// Replacement for NGUI 3.6: UIProgressBar, a value from 0 to 1 shown by a foreground widget
// (its fill amount when it is a filled sprite, else its draw region, growing from the left);
// onChange runs with UIProgressBar.current set when the value changes.

using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	/// <summary>The progress bar whose onChange is running.</summary>
	static public UIProgressBar current;

	/// <summary>Run when the value changes.</summary>
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[HideInInspector][SerializeField] protected UIWidget mFG;
	[HideInInspector][SerializeField] protected float mValue = 1f;

	/// <summary>The value, 0 to 1.</summary>
	public float value
	{
		get { return mValue; }
		set
		{
			float val = Mathf.Clamp01(value);

			if (mValue != val)
			{
				mValue = val;
				ForceUpdate();

				if (current == null && NGUITools.GetActive(this))
				{
					current = this;
					try
					{
						EventDelegate.Execute(onChange);
					}
					finally
					{
						current = null;
					}
				}
			}
		}
	}

	protected virtual void Start () { ForceUpdate(); }

	/// <summary>Shows the value on the foreground widget.</summary>
	public virtual void ForceUpdate ()
	{
		// This stub has no fill direction, number of steps or thumb, all of which NGUI's bar
		// supports.
		if (mFG == null) return;
		UIBasicSprite sprite = mFG as UIBasicSprite;

		if (sprite != null && sprite.type == UIBasicSprite.Type.Filled) sprite.fillAmount = mValue;
		else mFG.drawRegion = new Vector4(0f, 0f, mValue, 1f);
	}
}
