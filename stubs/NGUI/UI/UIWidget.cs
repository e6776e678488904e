// Replacement for NGUI 3.6: UIWidget, a rectangle with a colour, a size, a pivot and a depth.
// Values are held and the geometry (corners, pivot offset) is computed; nothing is drawn.

using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[HideInInspector][SerializeField] protected Color mColor = Color.white;
	[HideInInspector][SerializeField] protected Pivot mPivot = Pivot.Center;
	[HideInInspector][SerializeField] protected int mWidth = 100;
	[HideInInspector][SerializeField] protected int mHeight = 100;
	[HideInInspector][SerializeField] protected int mDepth = 0;
	[HideInInspector][SerializeField] protected Vector4 mDrawRegion = new Vector4(0f, 0f, 1f, 1f);

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public Pivot pivot
	{
		get { return mPivot; }
		set { mPivot = value; }
	}

	/// <summary>The pivot as a fraction of the size, (0,0) being bottom-left.</summary>
	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(pivot); } }

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	/// <summary>Smallest width the widget accepts through 'width'.</summary>
	public virtual int minWidth { get { return 2; } }

	/// <summary>Smallest height the widget accepts through 'height'.</summary>
	public virtual int minHeight { get { return 2; } }

	public int width
	{
		get { return mWidth; }
		set
		{
			int min = minWidth;
			if (value < min) value = min;
			if (mWidth != value) SetDimensions(value, mHeight);
		}
	}

	public int height
	{
		get { return mHeight; }
		set
		{
			int min = minHeight;
			if (value < min) value = min;
			if (mHeight != value) SetDimensions(mWidth, value);
		}
	}

	/// <summary>The part of the rectangle that is drawn, as fractions: x0, y0, x1, y1.</summary>
	public Vector4 drawRegion
	{
		get { return mDrawRegion; }
		set { mDrawRegion = value; }
	}

	/// <summary>The texture the widget draws with (see subclasses).</summary>
	public virtual Texture mainTexture
	{
		get
		{
			Material mat = material;
			return (mat != null) ? mat.mainTexture : null;
		}
		set { throw new System.NotImplementedException(GetType() + " has no mainTexture setter"); }
	}

	/// <summary>The material the widget draws with (see subclasses).</summary>
	public virtual Material material
	{
		get { return null; }
		set { throw new System.NotImplementedException(GetType() + " has no material setter"); }
	}

	public void SetDimensions (int w, int h)
	{
		if (mWidth != w || mHeight != h)
		{
			mWidth = w;
			mHeight = h;
		}
	}

	public override Vector3[] localCorners
	{
		get
		{
			Vector2 offset = pivotOffset;
			float x0 = -offset.x * mWidth;
			float y0 = -offset.y * mHeight;
			float x1 = x0 + mWidth;
			float y1 = y0 + mHeight;

			return new Vector3[]
			{
				new Vector3(x0, y0, 0f),
				new Vector3(x0, y1, 0f),
				new Vector3(x1, y1, 0f),
				new Vector3(x1, y0, 0f),
			};
		}
	}

	/// <summary>
	/// As NGUI: rounds the local position to whole pixels and resets the scale to (+/-1, +/-1, 1).
	/// Subclasses also size the widget to its sprite or texture.
	/// </summary>
	public virtual void MakePixelPerfect ()
	{
		Transform t = cachedTransform;
		Vector3 pos = t.localPosition;
		pos.z = Mathf.Round(pos.z);
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		t.localPosition = pos;

		Vector3 ls = t.localScale;
		t.localScale = new Vector3(Mathf.Sign(ls.x), Mathf.Sign(ls.y), 1f);
	}

	protected override void OnInit ()
	{
		base.OnInit();
	}
}
