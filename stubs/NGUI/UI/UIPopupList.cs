// Replacement for NGUI 3.6: UIPopupList, a choice among items. There is no drop-down here: the host
// chooses by setting 'value', which runs onChange with UIPopupList.current set to this list.

using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : UIWidgetContainer
{
	/// <summary>The popup list whose onChange is running.</summary>
	static public UIPopupList current;

	/// <summary>The choices.</summary>
	public List<string> items = new List<string>();

	/// <summary>Run when the value changes.</summary>
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[HideInInspector][SerializeField] string mSelectedItem;

	/// <summary>The chosen item.</summary>
	public string value
	{
		get { return mSelectedItem; }
		set
		{
			mSelectedItem = value;
			if (mSelectedItem == null) return;
			TriggerCallbacks();
		}
	}

	void Start ()
	{
		// As NGUI: the list starts on its value, or on its first item.
		if (string.IsNullOrEmpty(mSelectedItem))
		{
			if (items.Count > 0) value = items[0];
		}
		else
		{
			string s = mSelectedItem;
			mSelectedItem = null;
			value = s;
		}
	}

	protected void TriggerCallbacks ()
	{
		if (current != this)
		{
			UIPopupList old = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = old;
		}
	}
}
