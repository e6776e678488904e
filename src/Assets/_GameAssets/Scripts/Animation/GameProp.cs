/*
 * Lays out a set of prop icons in a fan around a center and animates them open and shut. Start
 * hides every prop at the origin and fills the target positions; each click then toggles between
 * Expand and Collapsing, whose half-second tweens lock further clicks until they report
 * completion. Setting repositionNow recomputes the fan on the next Update and reopens it, in the
 * editor as well as in play.
 */
using UnityEngine;
using System;

/// <summary>
/// 用于游戏的道具
/// </summary>
/// <seealso cref="UnityEngine.MonoBehaviour" />
[ExecuteInEditMode]
public class GameProp : MonoBehaviour
{
    /// <summary>
    /// 扇型最大张开半径
    /// </summary>
    public float radius = 80.0f;
    /// <summary>
    /// 道具扇形分布的方向
    /// </summary>
    public enum Direction { D_LEFT, D_RIGHT, D_TOP, D_BOTTOM }
    /// <summary>
    /// 道具扇形分布的角度范围
    /// </summary>
    public float radiusAngle = 90.0f;
    /// <summary>
    /// 道具的圆心偏移
    /// </summary>
    public Vector3 centerOffset = Vector3.zero;

    /// <summary>
    /// 扇面方向
    /// </summary>
    public Direction direction = Direction.D_RIGHT;

    /// <summary>
    /// Gets the delta angle.
    /// </summary>
    /// <value>
    /// The delta angle.
    /// </value>
    float deltaAngle { get { return props.Length > 1 ? radiusAngle / (props.Length - 1) : 0; } }

    /// <summary>
    /// 道具所有者
    /// </summary>
    public InGamePlayerWidget player;
    /// <summary>
    /// 道具
    /// </summary>
    public Transform[] props;
    /// <summary>
    /// 道具帧动画
    /// </summary>
    public GamePropAnim propAnim;

    /// <summary>
    /// 道具是否是收回的状态
    /// </summary>
    private bool isCollapsing = true;
    /// <summary>
    /// 是否锁定点击，防止重复点击
    /// </summary>
    private bool isClickLocked = false;

    /// <summary>
    /// Starts this instance.
    /// </summary>
    void Start()
    {
        for (int i = 0; i < props.Length; i++)
        {
            Transform trans = props[i];
            trans.localPosition = Vector3.zero;
            trans.gameObject.SetActive(false);
            UIWidget widget = trans.GetComponent<UIWidget>();
            if (widget != null)
            {
                widget.alpha = 0.0f;
            }

        }

        // Reposition writes into destPos, so it must be allocated first; it is sized only here, so
        // changing the number of props later leaves it the wrong length.
        destPos = new Vector3[props.Length];
        Reposition();
    }

    void OnClick()
    {
        // A click during a running tween is dropped, so a second tween can't start over it.
        if (isClickLocked)
        {
            return;
        }
        if (isCollapsing)
        {
            Expand();
        }
        else
        {
            Collapsing();
        }
    }

    void Update()
    {
        if (repositionNow)
        {
            Reposition();
            // Expand runs whatever the current state, so a collapsed fan is reopened too.
            Expand();
            repositionNow = false;
        }
    }

    public bool repositionNow;

    /// <summary>
    /// 指示当前道具收回或者展开后的目的地
    /// </summary>
    private Vector3[] destPos;
    /// <summary>
    /// Repositions this instance.
    /// </summary>
    void Reposition()
    {
        // Angles run counterclockwise from +x about z. For D_RIGHT, radiusAngle 90 and 3 props:
        // base 90, dir -1, fromAngle 90 - 45 = 45, giving 45, 0 and -45, a fan opening right;
        // D_TOP gives 135, 90, 45 and D_LEFT 135, 180, 225.
        int baseAngle = direction == Direction.D_LEFT || direction == Direction.D_RIGHT ? 90 : 180;
        int dir = direction == Direction.D_LEFT || direction == Direction.D_BOTTOM ? 1 : -1;

        float fromAngle = baseAngle + dir * (180 - radiusAngle) / 2;
        for (int i = 0; i < props.Length; i++)
        {
            Vector3 zAxis = Quaternion.Euler(0, 0, fromAngle + i * deltaAngle * dir) * Vector3.right;
            zAxis = Vector3.Normalize(zAxis);
            destPos[i] = GameUtils.MoveBy(centerOffset, zAxis, radius);
        }
    }

    /// <summary>
    /// Expands this instance.
    /// </summary>
    public void Expand()
    {
        isClickLocked = true;
        TweenFunc.Begin(gameObject, 0.5f, delegate (float factor, bool isFinished) {
            for (int i = 0; i < props.Length; i++)
            {
                Transform trans = props[i];
                trans.gameObject.SetActive(true);

                // Lerping from the current position makes each frame cover a share of the
                // remaining distance, and factor 1 lands exactly on destPos; alpha instead follows
                // factor directly from 0 to 1.
                trans.localPosition = Vector3.Lerp(trans.localPosition, destPos[i], factor);
                UIWidget widget = trans.GetComponent<UIWidget>();
                if (widget != null)
                {
                    widget.alpha = Mathf.Lerp(0.0f, 1.0f, factor);
                }

                // The flags change only on completion, which unlocks clicks and makes the next
                // click collapse.
                if (isFinished)
                {
                    isCollapsing = false;
                    isClickLocked = false;
                }

            }
        });
    }

    /// <summary>
    /// Collapsings this instance.
    /// </summary>
    public void Collapsing()
    {
        isClickLocked = true;
        Vector3 scaleTran = new Vector3(0.3f, 0.3f, 0.3f);
        TweenFunc.Begin(gameObject, 0.5f, delegate (float factor, bool isFinished) {
            for (int i = 0; i < props.Length; i++)
            {
                Transform trans = props[i];
                trans.localPosition = Vector3.Lerp(trans.localPosition, Vector3.zero, factor);
                UIWidget widget = trans.GetComponent<UIWidget>();
                if (widget != null)
                {
                    widget.alpha = Mathf.Lerp(1.0f, 0.0f, factor);
                }
                trans.localScale = Vector3.Lerp(trans.localScale, scaleTran, factor);
                // Colliders stay off while the props shrink toward 30% scale, so they can't be
                // clicked mid-collapse.
                BoxCollider col = trans.GetComponent<BoxCollider>();
                if (col != null)
                {
                    col.enabled = false;
                }

                if (isFinished)
                {
                    isCollapsing = true;
                    isClickLocked = false;
                    trans.gameObject.SetActive(false);
                    // Scale is restored after hiding because Expand never sets it, so the next
                    // expand starts at full size.
                    trans.localScale = Vector3.one;
                    if (col != null)
                    {
                        col.enabled = true;
                    }
                }
            }
        });
    }

    /// <summary>
    /// Shows the prop animation.
    /// </summary>
    /// <param name="propID">The prop identifier.</param>
    /// <param name="fromObj">From object.</param>
    /// <param name="toObj">To object.</param>
	public void ShowPropAnim(int propID, Transform fromObj, Transform toObj)
    {
        // The integer is cast to the enum with no range check, so propID must match a PropCategory
        // value.
        GamePropAnim.PropCategory type = (GamePropAnim.PropCategory)propID;
        propAnim.ShowPropAnim(type, fromObj, toObj);
    }
}
