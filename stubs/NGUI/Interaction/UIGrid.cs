// Replacement for NGUI 3.6: UIGrid, which lays out its children in cells of a fixed size, in rows
// (Horizontal) or columns (Vertical) of at most maxPerLine, from its origin to the right and down.

using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public delegate void OnReposition ();

	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public enum Sorting
	{
		None,
		Alphabetic,
		Horizontal,
		Vertical,
		Custom,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;

	/// <summary>Which corner of the laid-out block sits on the grid's origin.</summary>
	public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;

	/// <summary>Items per row (Horizontal) or column (Vertical); 0: no limit.</summary>
	public int maxPerLine = 0;

	public float cellWidth = 200f;
	public float cellHeight = 200f;

	/// <summary>Whether inactive children are left out of the layout.</summary>
	public bool hideInactive = true;

	/// <summary>Called after each layout.</summary>
	public OnReposition onReposition;

	/// <summary>Order of the children when sorting is Custom.</summary>
	public System.Comparison<Transform> onCustomSort;

	protected bool mReposition = false;
	protected bool mInitDone = false;

	/// <summary>The children laid out, in layout order.</summary>
	public List<Transform> GetChildList ()
	{
		Transform myTrans = transform;
		List<Transform> list = new List<Transform>();

		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (!hideInactive || (t != null && NGUITools.GetActive(t.gameObject))) list.Add(t);
		}

		if (sorting != Sorting.None)
		{
			if (sorting == Sorting.Alphabetic) list.Sort(SortByName);
			else if (sorting == Sorting.Horizontal) list.Sort(SortHorizontal);
			else if (sorting == Sorting.Vertical) list.Sort(SortVertical);
			else if (onCustomSort != null) list.Sort(onCustomSort);
		}
		return list;
	}

	/// <summary>The child at this place in layout order, or null.</summary>
	public Transform GetChild (int index)
	{
		List<Transform> list = GetChildList();
		return (index >= 0 && index < list.Count) ? list[index] : null;
	}

	static public int SortByName (Transform a, Transform b) { return string.Compare(a.name, b.name); }
	static public int SortHorizontal (Transform a, Transform b) { return a.localPosition.x.CompareTo(b.localPosition.x); }
	static public int SortVertical (Transform a, Transform b) { return b.localPosition.y.CompareTo(a.localPosition.y); }

	protected virtual void Init () { mInitDone = true; }

	protected virtual void Start ()
	{
		if (!mInitDone) Init();
		Reposition();
		enabled = false;
	}

	protected virtual void Update ()
	{
		if (mReposition) Reposition();
		enabled = false;
	}

	/// <summary>
	/// Lays out the children now. As NGUI: an active grid that has not started yet does it when it starts.
	/// </summary>
	public virtual void Reposition ()
	{
		if (!mInitDone && NGUITools.GetActive(this))
		{
			mReposition = true;
			return;
		}

		if (!mInitDone) Init();
		mReposition = false;

		ResetPosition(GetChildList());
		if (onReposition != null) onReposition();
	}

	/// <summary>
	/// Children jump straight to their cells. NGUI can spring them there when animateSmoothly is
	/// set, and its keepWithinPanel option is absent here.
	/// </summary>
	protected void ResetPosition (List<Transform> list)
	{
		int x = 0;
		int y = 0;
		int maxX = 0;
		int maxY = 0;

		for (int i = 0, imax = list.Count; i < imax; ++i)
		{
			Transform t = list[i];
			float depth = t.localPosition.z;
			Vector3 pos = (arrangement == Arrangement.Horizontal) ?
				new Vector3(cellWidth * x, -cellHeight * y, depth) :
				new Vector3(cellWidth * y, -cellHeight * x, depth);

			t.localPosition = pos;

			maxX = Mathf.Max(maxX, x);
			maxY = Mathf.Max(maxY, y);

			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}

		// Move the block so that its pivot corner sits on the origin.
		if (pivot != UIWidget.Pivot.TopLeft)
		{
			Vector2 po = NGUIMath.GetPivotOffset(pivot);
			float fx, fy;

			if (arrangement == Arrangement.Horizontal)
			{
				fx = Mathf.Lerp(0f, maxX * cellWidth, po.x);
				fy = Mathf.Lerp(-maxY * cellHeight, 0f, po.y);
			}
			else
			{
				fx = Mathf.Lerp(0f, maxY * cellWidth, po.x);
				fy = Mathf.Lerp(-maxX * cellHeight, 0f, po.y);
			}

			for (int i = 0; i < list.Count; ++i)
			{
				Transform t = list[i];
				Vector3 pos = t.localPosition;
				pos.x -= fx;
				pos.y -= fy;
				t.localPosition = pos;
			}
		}
	}
}
