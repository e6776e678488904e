// Replacement for NGUI 3.6: UIButtonColor, a control with a state (Normal, Hover, Pressed, Disabled)
// that colours a target widget for each state. NGUI fades the colour; here it is set at once.

using UnityEngine;

public class UIButtonColor : UIWidgetContainer
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	/// <summary>The object whose widget is coloured (this object when unset).</summary>
	[System.NonSerialized] public GameObject tweenTarget;

	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;

	[System.NonSerialized] protected Color mDefaultColor;
	[System.NonSerialized] protected bool mInitDone = false;
	[System.NonSerialized] protected UIWidget mWidget;
	[System.NonSerialized] protected State mState = State.Normal;

	public State state
	{
		get { return mState; }
		set { SetState(value, false); }
	}

	/// <summary>Whether the control reacts to input.</summary>
	public virtual bool isEnabled
	{
		get { return enabled; }
		set { enabled = value; }
	}

	void Awake ()
	{
		if (!mInitDone) OnInit();
	}

	void Start ()
	{
		if (!mInitDone) OnInit();
		if (!isEnabled) SetState(State.Disabled, true);
	}

	/// <summary>Finds the target widget and remembers its colour. Overridden by subclasses (which call base.OnInit()).</summary>
	protected virtual void OnInit ()
	{
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		mWidget = tweenTarget.GetComponent<UIWidget>();

		if (mWidget != null) mDefaultColor = mWidget.color;
	}

	/// <summary>As NGUI on a touch screen: a control that gets enabled shows its Normal state.</summary>
	protected virtual void OnEnable ()
	{
		if (mInitDone) OnHover(false);
	}

	/// <summary>As NGUI: a control that gets disabled returns to the Normal state.</summary>
	protected virtual void OnDisable ()
	{
		if (mInitDone && tweenTarget != null) SetState(State.Normal, true);
	}

	protected virtual void OnHover (bool isOver)
	{
		if (isEnabled)
		{
			if (!mInitDone) OnInit();
			if (tweenTarget != null) SetState(isOver ? State.Hover : State.Normal, false);
		}
	}

	protected virtual void OnPress (bool isPressed)
	{
		if (isEnabled)
		{
			if (!mInitDone) OnInit();
			if (tweenTarget != null) SetState(isPressed ? State.Pressed : State.Normal, false);
		}
	}

	/// <summary>Changes the state and colours the target for it.</summary>
	public virtual void SetState (State state, bool instant)
	{
		if (!mInitDone)
		{
			mInitDone = true;
			OnInit();
		}

		if (mState != state)
		{
			mState = state;
			UpdateColor(instant);
		}
	}

	public void UpdateColor (bool instant)
	{
		if (mWidget == null) return;

		switch (mState)
		{
			case State.Hover: mWidget.color = hover; break;
			case State.Pressed: mWidget.color = pressed; break;
			case State.Disabled: mWidget.color = disabledColor; break;
			default: mWidget.color = mDefaultColor; break;
		}
	}
}
