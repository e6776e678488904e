// Replacement for NGUI 3.6: UIEventTrigger, which runs the EventDelegates a scene or prefab wires to the
// NGUI messages its object receives (onSelect: the test-login form's name input takes its focus; onDoubleClick: the table's double taps).

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only two of NGUI's trigger lists exist in this stub, so hover, press, click and drag messages
/// run nothing.
/// </summary>
public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onSelect = new List<EventDelegate>();

	public List<EventDelegate> onDoubleClick = new List<EventDelegate>();

	void OnSelect (bool selected) { if (selected) EventDelegate.Execute(onSelect); }
	void OnDoubleClick () { EventDelegate.Execute(onDoubleClick); }
}
