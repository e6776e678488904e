/*
 * Switch widget with two sprites and a sliding indicator. Start derives the indicator's off and on
 * positions from the sprite corners. A click flips state and tweens ForceUpdate, while a drag
 * moves the same split through DragValue and a release snaps it to a side. isProcessing blocks
 * clicks while a tween runs, and onToggled fires after every click or drag release.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ToggleButton : UIWidgetContainer 
{
	public enum State
	{
		ON,
		OFF
	}

	public UISprite onSprite;
	public UISprite offSprite;
	public Transform indicator;
	public State state;
	public VoidDelegate onToggled;

	private Vector3 _off_indecator_pos;
	private Vector3 _on_indecator_pos;
	private bool isProcessing;
	private float SWITCH_TIME = 0.3f;

	void Start()
	{
		// Corner 0 is the lower-left and corner 2 the upper-right, so off sits on the left edge
		// and on sits on the right edge, both at mid height. The pivot offsets then pull the
		// indicator inward, for example by half its width for a centred pivot.
		Vector3[] conrners = onSprite == null ? offSprite.localCorners : onSprite.localCorners;
		float off_x = conrners[0].x;
		float off_y = conrners[0].y;
		float on_x = conrners[2].x;
		float on_y = conrners[2].y;
		_off_indecator_pos = new Vector3(off_x, (off_y + on_y) / 2, indicator.localPosition.z);
		_on_indecator_pos = new Vector3(on_x, (off_y + on_y) / 2, indicator.localPosition.z);
		UIWidget indicatorWidget = indicator.GetComponent<UIWidget>();
		if(indicatorWidget != null)
		{
			Vector2 pivotOffset = indicatorWidget.pivotOffset;
			_off_indecator_pos.x += pivotOffset.x * indicatorWidget.width;
			_off_indecator_pos.y += (pivotOffset.y - 0.5f) * indicatorWidget.height;
			_on_indecator_pos.x -= pivotOffset.x * indicatorWidget.width;
			_on_indecator_pos.y += (pivotOffset.y - 0.5f) * indicatorWidget.height;
		}
		indicator.localPosition = state == State.ON ? _on_indecator_pos : _off_indecator_pos;
		ForceUpdate(1f,true);
	}

	void OnClick() 
	{
		if (isProcessing) 
		{
			return;
		}

		state = state == State.OFF ? State.ON : State.OFF;
		isProcessing = true;
		TweenFunc.Begin(gameObject, SWITCH_TIME, ForceUpdate);
		if(onToggled != null)
		{
			onToggled();
		}
	}

	private void ForceUpdate(float factor,bool isFinished)
	{
		if(isFinished)
		{
			isProcessing = false;
		}

		if (state == State.OFF) 
		{
			if(onSprite != null) onSprite.drawRegion = new Vector4(0, 0, 1f - factor, 1f);
			offSprite.drawRegion = new Vector4(1f - factor, 0, 1, 1);
			indicator.localPosition = Vector3.Lerp(_on_indecator_pos, _off_indecator_pos,factor);

		} 
		else if(state == State.ON)
		{
			if(onSprite != null) onSprite.drawRegion = new Vector4(0, 0, factor, 1f);
			offSprite.drawRegion = new Vector4(factor, 0, 1, 1);
			indicator.localPosition = Vector3.Lerp(_off_indecator_pos,_on_indecator_pos,factor);
		}
	}

	//For the draging
	private float mDragValue;
	private float DragValue
	{
		get{
			return mDragValue;
		}

		set{
			mDragValue = Mathf.Clamp01(value);
			onSprite.drawRegion = new Vector4(0, 0, mDragValue, 1f);
			offSprite.drawRegion = new Vector4(mDragValue, 0, 1, 1);
			indicator.localPosition = Vector3.Lerp(_off_indecator_pos,_on_indecator_pos,mDragValue);
		}
	}
	
	private bool mDragStard = false;
	void OnDrag(Vector2 delta)
	{
		if(!mDragStard)
		{
			mDragStard = true;
			mDragValue = state == State.ON ? 1 : 0;
		}
		indicator.localPosition += (Vector3)delta;
		// Drag is measured in sprite widths: from OFF, dragging 30 px right on a 100 px sprite
		// gives 0.3.
		DragValue += delta.x / onSprite.width;
	}

	void OnPress(bool isPressed)
	{
		if(!isPressed && mDragStard)
		{
			mDragStard = false;
			bool forceReset = true;
			// Reaching an end exactly settles the state with no tween.
			if(DragValue >= 1f)
			{
				state = State.ON;
				forceReset = false;
			}
			else if(DragValue <= 0f)
			{
				state = State.OFF;
				forceReset = false;
			}
			if(!forceReset)
			{
				mDragValue = 0;
				isProcessing = false;
				if(onToggled != null)
				{
					onToggled();
				}
				return;
			}
			float fromValue = DragValue;
			float toValue = DragValue;

			// A release short of either end snaps to the nearer side and tweens only the remaining
			// distance; for example, 0.7 goes ON in 0.3 × 0.3 = 0.09 s.
			if(DragValue > 0.5f)
			{
				state = State.ON;
				toValue = 1;
			}
			else
			{
				state = State.OFF;
				toValue = 0;
			}

			if(onToggled != null)
			{
				onToggled();
			}

			float dur = state == State.ON ? SWITCH_TIME * (1 - DragValue) : SWITCH_TIME * DragValue;
			isProcessing = true;
			TweenFunc.Begin(gameObject,dur,(float factor,bool isFinished) => {
				DragValue = Mathf.Lerp(fromValue,toValue,factor);
				if(isFinished)
				{
					mDragValue = 0;
					isProcessing = false;
				}
			});
		}
	}
}
