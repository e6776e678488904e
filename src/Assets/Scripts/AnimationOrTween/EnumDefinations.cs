using UnityEngine;

namespace AnimationOrTween
{
	/// <summary>
	/// 触发条件
	/// </summary>
	public enum Trigger
	{
		/// <summary>
		/// Members take implicit values from 0 in declaration order, and Unity stores enum fields
		/// as integers, so add new triggers at the end to keep saved choices.
		/// </summary>
		OnClick,					// 当鼠标按键被点击并释放的时候触发一次.
		OnHover,					// 通用版的OnHoverTrue & OnHoverFalse
		OnPress,					// 通用版的OnPressTrue & OnPressFalse, 被按下并保持的时候会触发一次.
		OnHoverTrue,				// 当鼠标移到物体上的时候触发一次
		OnHoverFalse,				// 当鼠标脱离物体的时候触发一次
		OnPressTrue,				// 当鼠标按键按下时触发一次.
		OnPressFalse,				// 当鼠标按键释放时触发一次.
		OnActivate,					// 通用版的OnActivateTrue & OnActivateFalse
		OnActivateTrue,				// 当激活物体时触发一次.
		OnActivateFalse,			// 当物体被禁用时触发一次.
		OnDoubleClick,				// 当物体被双击时触发一次, 与OnClick使用的是相同的计时器.
		OnSelect,					// 通用版的OnSelectTrue & OnSelectFalse
		OnSelectTrue,				// 当物体被选择时触发一次.
		OnSelectFalse,				// 当物体被取消选择时触发一次.
	}

	/// <summary>
	/// 激活条件
	/// </summary>
	public enum EnableCondition
	{
		/// <summary>
		/// DoNothing is 0, the value a fresh field starts with.
		/// </summary>
		DoNothing,			// 不触发, 等待直接调用ResetToBeginning().
		EnableThenPlay,		// 激活并播放.
	}

	/// <summary>
	/// 禁用条件
	/// </summary>
	public enum DisableCondition
	{
		/// <summary>
		/// Values are pinned explicitly, so reordering members does not change them.
		/// </summary>
		DisableAfterReverse = -1,			// 反序置禁用.
		DoNotDisable = 0,					// 不禁用
		DisableAfterForward = 1,			// 正序播放后禁用
	}

	/// <summary>
	/// 指定播放方向
	/// </summary>
	public enum Direction
	{
		Reverse = -1,				// 反序播放.
		Toggle = 0,					// 改变播放方向
		Forward = 1,				// 向前播放
	}
}
