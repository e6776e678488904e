// Replacement for NGUI 3.6: UIToggle, a checkbox (or, with a group number, a radio button) flipped by a click.
// Its 'activeSprite' is shown (alpha 1) when checked and hidden (alpha 0) when not; onChange runs with
// UIToggle.current set when the value changes.

using System.Collections.Generic;
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
	/// <summary>Every enabled toggle (to uncheck the others of a group).</summary>
	static public BetterList<UIToggle> list = new BetterList<UIToggle>();

	/// <summary>The toggle whose onChange is running.</summary>
	static public UIToggle current;

	/// <summary>Radio group: checking a toggle unchecks the others of its group (0: no group).</summary>
	public int group = 0;

	/// <summary>The widget shown when checked.</summary>
	public UIWidget activeSprite;

	/// <summary>The value the toggle starts with.</summary>
	public bool startsActive = false;

	/// <summary>Whether the active sprite switches at once rather than fading.</summary>
	public bool instantTween = false;

	/// <summary>Whether a toggle of a group may be unchecked by clicking it.</summary>
	public bool optionCanBeNone = false;

	/// <summary>Run when the value changes.</summary>
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mIsActive = true;
	bool mStarted = false;

	/// <summary>Whether the toggle is checked.</summary>
	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set
		{
			if (!mStarted) startsActive = value;
			else if (group == 0 || value || optionCanBeNone || !mStarted) Set(value);
		}
	}

	void OnEnable () { list.Add(this); }

	void OnDisable () { list.Remove(this); }

	void Start ()
	{
		mIsActive = !startsActive;
		mStarted = true;
		bool instant = instantTween;
		instantTween = true;
		Set(startsActive);
		instantTween = instant;
	}

	void OnClick ()
	{
		if (enabled) value = !value;
	}

	void Set (bool state)
	{
		if (!mStarted)
		{
			mIsActive = state;
			startsActive = state;
			if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;
		}
		else if (mIsActive != state)
		{
			// Uncheck the other toggles of the group.
			if (group != 0 && state)
			{
				for (int i = 0, imax = list.size; i < imax; )
				{
					UIToggle cb = list[i];
					if (cb != this && cb != null && cb.group == group) cb.Set(false);

					if (list.size != imax)
					{
						imax = list.size;
						i = 0;
					}
					else ++i;
				}
			}

			mIsActive = state;

			// NGUI's UIToggle can also play an 'activeAnimation' here; this stub has no such field
			// and only sets or fades the sprite's alpha.
			if (activeSprite != null)
			{
				if (instantTween || !NGUITools.GetActive(this)) activeSprite.alpha = mIsActive ? 1f : 0f;
				else TweenAlpha.Begin(activeSprite.gameObject, 0.15f, mIsActive ? 1f : 0f);
			}

			if (current == null)
			{
				UIToggle tog = current;
				current = this;
				try
				{
					EventDelegate.Execute(onChange);
				}
				finally
				{
					current = tog;
				}
			}
		}
	}
}
