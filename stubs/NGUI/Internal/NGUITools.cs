// Replacement for NGUI 3.6: NGUITools and NGUIMath helpers (the few used by the game and by these replacements).

using UnityEngine;

static public class NGUITools
{
	/// <summary>The component of type T on the object or on its nearest ancestor that has one.</summary>
	static public T FindInParents<T> (GameObject go) where T : Component
	{
		if (go == null) return null;
		T comp = go.GetComponent<T>();

		if (comp == null)
		{
			Transform t = go.transform.parent;

			while (t != null && comp == null)
			{
				comp = t.gameObject.GetComponent<T>();
				t = t.parent;
			}
		}
		return comp;
	}

	/// <summary>Whether the behaviour is enabled and its object active in the hierarchy.</summary>
	static public bool GetActive (Behaviour mb)
	{
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}

	static public bool GetActive (GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	/// <summary>Screen size in pixels.</summary>
	static public Vector2 screenSize { get { return new Vector2(Screen.width, Screen.height); } }
}

static public class NGUIMath
{
	/// <summary>The pivot as a fraction of the rectangle: (0,0) bottom-left to (1,1) top-right.</summary>
	static public Vector2 GetPivotOffset (UIWidget.Pivot pv)
	{
		Vector2 v = Vector2.zero;

		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
		else v.x = 0f;

		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
		else v.y = 0f;

		return v;
	}

	/// <summary>Bounds of every widget under 'content' (itself included), in the local space of 'content'.</summary>
	static public Bounds CalculateRelativeWidgetBounds (Transform content)
	{
		return CalculateRelativeWidgetBounds(content, content, false);
	}

	static public Bounds CalculateRelativeWidgetBounds (Transform content, bool considerInactive)
	{
		return CalculateRelativeWidgetBounds(content, content, considerInactive);
	}

	static public Bounds CalculateRelativeWidgetBounds (Transform relativeTo, Transform content)
	{
		return CalculateRelativeWidgetBounds(relativeTo, content, false);
	}

	/// <summary>
	/// Bounds of every widget under 'content' in the local space of 'relativeTo'. A clipped panel below
	/// 'content' counts with its clip region. Nothing found gives empty bounds at the origin.
	/// </summary>
	static public Bounds CalculateRelativeWidgetBounds (Transform relativeTo, Transform content, bool considerInactive)
	{
		if (content != null && relativeTo != null)
		{
			bool isSet = false;
			Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);

			CalculateRelativeWidgetBounds(relativeTo, content, considerInactive, true, ref vMin, ref vMax, ref isSet);

			if (isSet)
			{
				Bounds b = new Bounds(vMin, Vector3.zero);
				b.Encapsulate(vMax);
				return b;
			}
		}
		return new Bounds(Vector3.zero, Vector3.zero);
	}

	static void CalculateRelativeWidgetBounds (Transform relativeTo, Transform content, bool considerInactive, bool isRoot,
		ref Vector3 vMin, ref Vector3 vMax, ref bool isSet)
	{
		if (content == null) return;
		if (!considerInactive && !NGUITools.GetActive(content.gameObject)) return;

		UIPanel p = isRoot ? null : content.GetComponent<UIPanel>();
		if (p != null && !p.enabled) return;

		if (p != null && p.clipping != UIDrawCall.Clipping.None)
		{
			Vector3[] corners = p.worldCorners;
			for (int j = 0; j < 4; ++j) Include(relativeTo.InverseTransformPoint(corners[j]), ref vMin, ref vMax, ref isSet);
		}
		else
		{
			UIWidget w = content.GetComponent<UIWidget>();

			if (w != null && w.enabled)
			{
				Vector3[] corners = w.worldCorners;
				for (int j = 0; j < 4; ++j) Include(relativeTo.InverseTransformPoint(corners[j]), ref vMin, ref vMax, ref isSet);
			}

			for (int i = 0, imax = content.childCount; i < imax; ++i)
				CalculateRelativeWidgetBounds(relativeTo, content.GetChild(i), considerInactive, false, ref vMin, ref vMax, ref isSet);
		}
	}

	static void Include (Vector3 v, ref Vector3 vMin, ref Vector3 vMax, ref bool isSet)
	{
		vMax = Vector3.Max(v, vMax);
		vMin = Vector3.Min(v, vMin);
		isSet = true;
	}
}
