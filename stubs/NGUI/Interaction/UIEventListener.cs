// Replacement for NGUI 3.6: UIEventListener, which turns the NGUI messages its object receives
// (OnClick, OnPress, OnSelect, OnHover, OnSubmit) into delegate calls taking the object.

using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate (GameObject go);
	public delegate void BoolDelegate (GameObject go, bool state);

	public VoidDelegate onSubmit;
	public VoidDelegate onClick;
	public BoolDelegate onHover;
	public BoolDelegate onPress;
	public BoolDelegate onSelect;

	void OnSubmit () { if (onSubmit != null) onSubmit(gameObject); }
	void OnClick () { if (onClick != null) onClick(gameObject); }
	void OnHover (bool isOver) { if (onHover != null) onHover(gameObject, isOver); }
	void OnPress (bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
	void OnSelect (bool selected) { if (onSelect != null) onSelect(gameObject, selected); }

	/// <summary>The listener on the object, added if there is none.</summary>
	static public UIEventListener Get (GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}
