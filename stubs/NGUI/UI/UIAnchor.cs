// Replacement for NGUI 3.6: UIAnchor, which places its object on a side of a container
// (a widget's rectangle, a panel's clip region or the screen of the UI root). Screen-camera anchoring
// (no container) is not replaced: there is no screen geometry.

using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center,
	}

	/// <summary>The object to anchor to.</summary>
	public GameObject container = null;

	public Side side = Side.Center;

	/// <summary>As NGUI: the anchor places the object once, then disables itself.</summary>
	public bool runOnlyOnce = true;

	/// <summary>Offset as a fraction of the container's size.</summary>
	public Vector2 relativeOffset = Vector2.zero;

	/// <summary>Offset in UI units.</summary>
	public Vector2 pixelOffset = Vector2.zero;

	Transform mTrans;

	void Awake () { mTrans = transform; }

	void Start () { Update(); }

	void Update ()
	{
		if (container == null) return;
		if (mTrans == null) mTrans = transform;

		float xMin, yMin, xMax, yMax;
		Transform space;

		UIWidget wc = container.GetComponent<UIWidget>();
		UIPanel pc = (wc == null) ? container.GetComponent<UIPanel>() : null;

		if (wc != null)
		{
			// The widget's rectangle in the space of its parent.
			space = container.transform.parent;
			Vector3[] corners = wc.worldCorners;
			Vector3 a = (space != null) ? space.InverseTransformPoint(corners[0]) : corners[0];
			Vector3 b = (space != null) ? space.InverseTransformPoint(corners[2]) : corners[2];
			xMin = Mathf.Min(a.x, b.x); xMax = Mathf.Max(a.x, b.x);
			yMin = Mathf.Min(a.y, b.y); yMax = Mathf.Max(a.y, b.y);
		}
		else if (pc != null)
		{
			// The panel's clip region, or the whole view, in the panel's space.
			space = pc.cachedTransform;
			Vector4 cr = pc.finalClipRegion;
			xMin = cr.x - 0.5f * cr.z; xMax = cr.x + 0.5f * cr.z;
			yMin = cr.y - 0.5f * cr.w; yMax = cr.y + 0.5f * cr.w;
		}
		else
		{
			// The widgets below the container, in the space of its parent.
			space = container.transform.parent;
			Bounds bd = (space != null) ? NGUIMath.CalculateRelativeWidgetBounds(space, container.transform)
				: NGUIMath.CalculateRelativeWidgetBounds(container.transform);
			xMin = bd.min.x; xMax = bd.max.x;
			yMin = bd.min.y; yMax = bd.max.y;
		}

		float cx = (xMin + xMax) * 0.5f;
		float cy = (yMin + yMax) * 0.5f;
		Vector3 v = new Vector3(cx, cy, 0f);

		if (side != Side.Center)
		{
			if (side == Side.Right || side == Side.TopRight || side == Side.BottomRight) v.x = xMax;
			else if (side == Side.Top || side == Side.Center || side == Side.Bottom) v.x = cx;
			else v.x = xMin;

			if (side == Side.Top || side == Side.TopRight || side == Side.TopLeft) v.y = yMax;
			else if (side == Side.Left || side == Side.Center || side == Side.Right) v.y = cy;
			else v.y = yMin;
		}

		v.x += pixelOffset.x + relativeOffset.x * (xMax - xMin);
		v.y += pixelOffset.y + relativeOffset.y * (yMax - yMin);
		v.x = Mathf.Round(v.x);
		v.y = Mathf.Round(v.y);

		if (space != null) v = space.TransformPoint(v);
		v.z = mTrans.position.z;

		if (mTrans.position != v) mTrans.position = v;
		if (runOnlyOnce) enabled = false;
	}
}
