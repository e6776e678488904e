// Replacement for NGUI 3.6: UITable, which lays out its children one after the other using their widget
// sizes: in rows of 'columns' items (0: one row), going down (or up), with 'padding' around each item.

using System.Collections.Generic;
using UnityEngine;

public class UITable : UIWidgetContainer
{
	public delegate void OnReposition ();

	public enum Direction
	{
		Down,
		Up,
	}

	/// <summary>Items per row; 0: all in one row.</summary>
	public int columns = 0;

	public Direction direction = Direction.Down;

	/// <summary>Whether inactive children are left out of the layout.</summary>
	public bool hideInactive = true;

	/// <summary>Space around each item.</summary>
	public Vector2 padding = Vector2.zero;

	/// <summary>Called after each layout.</summary>
	public OnReposition onReposition;

	protected bool mInitDone = false;
	protected bool mReposition = false;

	/// <summary>The children laid out, in order.</summary>
	public List<Transform> GetChildList ()
	{
		// Unlike NGUI's UITable, there are no sorting options here: children always keep their
		// transform order.
		Transform myTrans = transform;
		List<Transform> list = new List<Transform>();

		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (!hideInactive || (t != null && NGUITools.GetActive(t.gameObject))) list.Add(t);
		}
		return list;
	}

	protected virtual void Init () { mInitDone = true; }

	protected virtual void Start ()
	{
		Init();
		Reposition();
		enabled = false;
	}

	protected virtual void LateUpdate ()
	{
		if (mReposition) Reposition();
		enabled = false;
	}

	/// <summary>
	/// Lays out the children now. As NGUI: an active table that has not started yet does it when it starts.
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

		List<Transform> ch = GetChildList();
		if (ch.Count > 0) RepositionVariableSize(ch);
		if (onReposition != null) onReposition();
	}

	/// <summary>The area of the widgets of one item, relative to the item and with its scale applied.</summary>
	struct Area
	{
		public Vector3 min;
		public Vector3 max;

		public Vector3 center { get { return (min + max) * 0.5f; } }
		public Vector3 extents { get { return (max - min) * 0.5f; } }
		public Vector3 size { get { return max - min; } }

		/// <summary>Grows to include the other area (an empty area starts at the origin, as NGUI's Bounds do).</summary>
		public void Encapsulate (Area other)
		{
			min = Vector3.Min(min, other.min);
			max = Vector3.Max(max, other.max);
		}
	}

	protected void RepositionVariableSize (List<Transform> children)
	{
		float xOffset = 0;
		float yOffset = 0;

		int cols = columns > 0 ? children.Count / columns + 1 : 1;
		int rows = columns > 0 ? columns : children.Count;

		Area[,] bounds = new Area[cols, rows];
		Area[] boundsRows = new Area[rows];
		Area[] boundsCols = new Area[cols];

		int x = 0;
		int y = 0;

		for (int i = 0, imax = children.Count; i < imax; ++i)
		{
			Transform t = children[i];
			Bounds wb = NGUIMath.CalculateRelativeWidgetBounds(t, !hideInactive);
			Vector3 scale = t.localScale;

			Area b = new Area();
			b.min = new Vector3(wb.min.x * scale.x, wb.min.y * scale.y, wb.min.z * scale.z);
			b.max = new Vector3(wb.max.x * scale.x, wb.max.y * scale.y, wb.max.z * scale.z);
			bounds[y, x] = b;

			boundsRows[x].Encapsulate(b);
			boundsCols[y].Encapsulate(b);

			if (++x >= columns && columns > 0)
			{
				x = 0;
				++y;
			}
		}

		x = 0;
		y = 0;

		for (int i = 0, imax = children.Count; i < imax; ++i)
		{
			Transform t = children[i];
			Area b = bounds[y, x];
			Area br = boundsRows[x];
			Area bc = boundsCols[y];

			Vector3 pos = t.localPosition;
			pos.x = xOffset + b.extents.x - b.center.x;
			pos.x += b.min.x - br.min.x + padding.x;

			if (direction == Direction.Down)
			{
				pos.y = -yOffset - b.extents.y - b.center.y;
				pos.y += (b.max.y - b.min.y - bc.max.y + bc.min.y) * 0.5f - padding.y;
			}
			else
			{
				pos.y = yOffset + (b.extents.y - b.center.y);
				pos.y -= (b.max.y - b.min.y - bc.max.y + bc.min.y) * 0.5f - padding.y;
			}

			xOffset += br.size.x + padding.x * 2f;

			t.localPosition = pos;

			if (++x >= columns && columns > 0)
			{
				x = 0;
				++y;

				xOffset = 0f;
				yOffset += bc.size.y + padding.y * 2f;
			}
		}
	}
}
