// Replacement for NGUI 3.6: UIInput, a text field. There is no keyboard here: the host types by setting
// 'value'. The label shows the value (stars for passwords), or the default text when the value is empty and
// the input is not selected. Setting the value runs onChange.

using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public enum InputType
	{
		Standard,
		Password,
	}

	/// <summary>The label showing the text (its text at start becomes the default text).</summary>
	public UILabel label;

	public InputType inputType = InputType.Standard;

	/// <summary>Colour of the label while it shows the value.</summary>
	public Color activeTextColor = Color.white;

	/// <summary>Run when the value changes.</summary>
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[HideInInspector][SerializeField] protected string mValue;

	[System.NonSerialized] protected string mDefaultText = "";
	[System.NonSerialized] protected Color mDefaultColor = Color.white;
	[System.NonSerialized] protected bool mDoInit = true;

	/// <summary>The text entered.</summary>
	public string value
	{
		get
		{
			if (mDoInit) Init();
			return mValue ?? "";
		}
		set
		{
			if (mDoInit) Init();
			if (value == null) value = "";

			if (mValue != value)
			{
				mValue = value;
				UpdateLabel();
				EventDelegate.Execute(onChange);
			}
		}
	}

	[System.Obsolete("Use UIInput.value instead")]
	public string text
	{
		get { return value; }
		set { this.value = value; }
	}

	/// <summary>Whether the input is the selected object (the last one pressed).</summary>
	public bool isSelected { get { return UICamera.selectedObject == gameObject; } }

	void Start ()
	{
		if (mDoInit) Init();
		UpdateLabel();
	}

	protected void Init ()
	{
		if (mDoInit && label != null)
		{
			mDoInit = false;
			mDefaultText = label.text;
			mDefaultColor = label.color;
		}
	}

	/// <summary>Selection changes show or hide the default text.</summary>
	protected virtual void OnSelect (bool isSelected)
	{
		UpdateLabel();
	}

	/// <summary>Shows the value, or the default text, in the label.</summary>
	public void UpdateLabel ()
	{
		if (label == null) return;
		if (mDoInit) Init();

		bool selected = isSelected;
		string fullText = mValue ?? "";
		bool isEmpty = string.IsNullOrEmpty(fullText);
		string processed;

		if (isEmpty)
		{
			processed = selected ? "" : mDefaultText;
			label.color = selected ? activeTextColor : mDefaultColor;
		}
		else
		{
			processed = (inputType == InputType.Password) ? new string('*', fullText.Length) : fullText;
			label.color = activeTextColor;
		}
		label.text = processed;
	}
}
