// Replacement for NGUI 3.6: UIPanel, the container widgets are drawn through: its alpha and clip region.
// Nothing is drawn; the clip region is held and gives the panel's corners.

using UnityEngine;

public class UIPanel : UIRect
{
	[HideInInspector][SerializeField] float mAlpha = 1f;
	[HideInInspector][SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[HideInInspector][SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[HideInInspector][SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);
	[HideInInspector][SerializeField] Vector2 mClipOffset = Vector2.zero;

	public override float alpha
	{
		get { return mAlpha; }
		// The value is only stored here; NGUI also makes the panel's widgets redraw with the new
		// alpha.
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public UIDrawCall.Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	/// <summary>The clip region: centre x, y and size z (width), w (height), before the clip offset.</summary>
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	[System.Obsolete("Use 'finalClipRegion' or 'baseClipRegion' instead")]
	public Vector4 clipRange
	{
		get { return baseClipRegion; }
		set { baseClipRegion = value; }
	}

	/// <summary>Offset of the clip region (scroll views move the panel and offset the region back).</summary>
	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	public Vector2 clipSoftness
	{
		get { return mClipSoftness; }
		set { mClipSoftness = value; }
	}

	/// <summary>The clip region with the offset applied (the whole view when the panel does not clip).</summary>
	public Vector4 finalClipRegion
	{
		get
		{
			Vector2 size = GetViewSize();
			if (mClipping != UIDrawCall.Clipping.None)
				return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, size.x, size.y);
			return new Vector4(0f, 0f, size.x, size.y);
		}
	}

	/// <summary>Size of the clip region, or of the screen in UI units when the panel does not clip.</summary>
	public Vector2 GetViewSize ()
	{
		if (mClipping != UIDrawCall.Clipping.None) return new Vector2(mClipRange.z, mClipRange.w);

		Vector2 size = NGUITools.screenSize;
		UIRoot rt = NGUITools.FindInParents<UIRoot>(gameObject);
		if (rt != null) size *= rt.GetPixelSizeAdjustment(Mathf.RoundToInt(size.y));
		return size;
	}

	public override Vector3[] localCorners
	{
		get
		{
			float x0, y0, x1, y1;

			if (mClipping != UIDrawCall.Clipping.None)
			{
				x0 = mClipOffset.x + mClipRange.x - 0.5f * mClipRange.z;
				y0 = mClipOffset.y + mClipRange.y - 0.5f * mClipRange.w;
				x1 = x0 + mClipRange.z;
				y1 = y0 + mClipRange.w;
			}
			else
			{
				Vector2 size = GetViewSize();
				x0 = -0.5f * size.x;
				y0 = -0.5f * size.y;
				x1 = x0 + size.x;
				y1 = y0 + size.y;
			}

			return new Vector3[]
			{
				new Vector3(x0, y0, 0f),
				new Vector3(x0, y1, 0f),
				new Vector3(x1, y1, 0f),
				new Vector3(x1, y0, 0f),
			};
		}
	}

	/// <summary>Asks for the draw calls to be rebuilt: nothing to do without drawing.</summary>
	public void SetDirty () { }
}
