// Replacement for NGUI 3.6: UIScrollView, which scrolls the content of its clipped panel by moving the panel
// and offsetting its clip region back by the same amount. There is no dragging here.

using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted,
	}

	public Movement movement = Movement.Horizontal;

	/// <summary>Which corner of the content ResetPosition brings to the same corner of the clip region.</summary>
	public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;

	Transform mTrans;
	UIPanel mPanel;

	public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; } }

	public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted; } }

	/// <summary>Bounds of the content (the widgets below this object) in its local space.</summary>
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(mTrans, mTrans); } }

	void Awake ()
	{
		mTrans = transform;
		mPanel = GetComponent<UIPanel>();
		if (mPanel != null && mPanel.clipping == UIDrawCall.Clipping.None)
			mPanel.clipping = UIDrawCall.Clipping.ConstrainButDontClip;
	}

	void Init ()
	{
		if (mTrans == null) mTrans = transform;
		if (mPanel == null) mPanel = GetComponent<UIPanel>();
	}

	/// <summary>Moves the content by the offset (in the panel's parent space).</summary>
	public virtual void MoveRelative (Vector3 relative)
	{
		Init();
		mTrans.localPosition += relative;

		if (mPanel != null)
		{
			Vector2 co = mPanel.clipOffset;
			co.x -= relative.x;
			co.y -= relative.y;
			mPanel.clipOffset = co;
		}
	}

	/// <summary>Scrolls back to the start: the content's pivot corner on the clip region's same corner.</summary>
	public void ResetPosition ()
	{
		if (!NGUITools.GetActive(this)) return;
		Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
		SetDragAmount(pv.x, 1f - pv.y);
	}

	/// <summary>Scrolls to a fraction of the scrollable range (0,0 = left/top).</summary>
	public virtual void SetDragAmount (float x, float y)
	{
		// Unlike NGUI, this stops no spring and updates no scrollbars.
		Init();
		if (mPanel == null) return;

		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;

		Vector4 clip = mPanel.finalClipRegion;
		float hx = clip.z * 0.5f;
		float hy = clip.w * 0.5f;
		float left = b.min.x + hx;
		float right = b.max.x - hx;
		float bottom = b.min.y + hy;
		float top = b.max.y - hy;

		if (mPanel.clipping == UIDrawCall.Clipping.SoftClip)
		{
			left -= mPanel.clipSoftness.x;
			right += mPanel.clipSoftness.x;
			bottom -= mPanel.clipSoftness.y;
			top += mPanel.clipSoftness.y;
		}

		float ox = Mathf.Lerp(left, right, x);
		float oy = Mathf.Lerp(top, bottom, y);

		Vector3 pos = mTrans.localPosition;
		if (canMoveHorizontally) pos.x += clip.x - ox;
		if (canMoveVertically) pos.y += clip.y - oy;
		mTrans.localPosition = pos;

		if (canMoveHorizontally) clip.x = ox;
		if (canMoveVertically) clip.y = oy;

		Vector4 cr = mPanel.baseClipRegion;
		mPanel.clipOffset = new Vector2(clip.x - cr.x, clip.y - cr.y);
	}
}
