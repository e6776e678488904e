// Replacement for NGUI 3.6: UIDragScrollView, which lets a drag on its object scroll a scroll view.
// There is no dragging here; it keeps the scroll view it belongs to.

using UnityEngine;

/// <summary>
/// Press and scroll-wheel events do nothing in this stub; NGUI passes them to the scroll view.
/// </summary>
public class UIDragScrollView : MonoBehaviour
{
	/// <summary>The scroll view (the nearest one above this object when unset).</summary>
	public UIScrollView scrollView;

	void OnEnable ()
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}

	void Start ()
	{
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}
}
