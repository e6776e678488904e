/*
 * Plays a prop's sprite animation while moving this object from one transform to another.
 * ShowPropAnim picks the frame rate, the sprite name prefix and one of four per-prop frame
 * callbacks, then hands the callback and both transforms to StartAnim. Each callback receives the
 * frame index by reference and chooses the next index itself, so it can hold the index still while
 * a TweenFunc tween moves the object. The shared _cachedIndex field carries progress from the
 * tween delegate back into the callback, and -1 means no flight is running.
 */
using UnityEngine;

public class GamePropAnim : FlexableSpriteAnim
{
    public const string FLOWER_PREFIX = "flower_";
    public const string CIGAR_PREFIX = "cigar_";
    public const string SLIPPER_PREFIX = "slippers_";
    public const string EGG_PREFIX = "egg_";

    public enum PropCategory
    {
        PROP_FLOWER = 1,
        PROP_EGG = 2,
        PROP_SLIPPER = 3,
        PROP_CIGAR = 4
    }

    public GamePropAnim.PropCategory propCategory;

    /// <summary>
    /// 闭包记录动画的帧指针
    /// </summary>
    private int _cachedIndex = -1;

    /// <summary>
    /// 道具出现动画
    /// </summary>
    /// <param name="propCategory">Prop category.</param>
    /// <param name="fromObj">From object.</param>
    /// <param name="toObj">To object.</param>
    public void ShowPropAnim(GamePropAnim.PropCategory propCategory, Transform fromObj, Transform toObj)
    {
        PlayFunc callback = null;
        // Every prop runs at 10 frames per second except the egg, which sets 15 below; resetting
        // _cachedIndex to -1 lets the first callback call start a new flight tween.
        this.framesPerSecond = 10;
        _cachedIndex = -1;
        switch (propCategory)
        {
            case GamePropAnim.PropCategory.PROP_CIGAR:
                callback = ShowCigarAnim;
                this.SpritePreix = CIGAR_PREFIX;
                break;
            case GamePropAnim.PropCategory.PROP_FLOWER:
                callback = ShowFlowerAnim;
                this.SpritePreix = FLOWER_PREFIX;
                break;
            case GamePropAnim.PropCategory.PROP_SLIPPER:
                callback = ShowSlipperAnim;
                this.SpritePreix = SLIPPER_PREFIX;
                break;
            case GamePropAnim.PropCategory.PROP_EGG:
                framesPerSecond = 15;
                callback = ShowEggAinm;
                this.SpritePreix = EGG_PREFIX;
                break;
            // Any other category leaves the callback null and keeps whatever sprite prefix was set
            // before.
            default:
                break;
        }

        StartAnim(fromObj, toObj, callback);
    }

    /// <summary>
    /// Frames 0 to 2 play in place, frame 3 starts the half-second flight and the index then stays
    /// at 4 until the tween finishes and bumps _cachedIndex to 5; from 5 on, frames advance
    /// normally at the target position.
    /// </summary>
    private void ShowCigarAnim(Transform fromObj, Transform toObj, ref int index)
    {
        if (index < 3)
        {
            sprite.spriteName = SpriteNames[index++];
            return;
        }
        else if (index == 3)
        {
            sprite.spriteName = SpriteNames[index++];
            _cachedIndex = index;
            // The tween swaps to frame 4 at the halfway point and, only on completion, advances
            // _cachedIndex so the callback can leave the hold.
            TweenFunc.Begin(gameObject, 0.5f, delegate (float factor, bool isFinished) {
                transform.position = Vector3.Lerp(fromObj.position, toObj.position, factor);
                if (factor >= 0.5f)
                {
                    sprite.spriteName = SpriteNames[_cachedIndex];
                }
                if (isFinished)
                {
                    _cachedIndex++;
                }
            });
        }

        // While the flight runs, the index is copied back from _cachedIndex, so repeated calls
        // keep returning here instead of advancing.
        if (index < 5)
        {
            index = _cachedIndex;
        }
        else if (index == 5)
        {
            _cachedIndex = -1;
            sprite.spriteName = SpriteNames[index++];
        }
        else if (index > 5)
        {
            //避免道具飞行的时候会出现 跳动
            transform.position = toObj.position;
            sprite.spriteName = SpriteNames[index++];
        }
    }

    /// <summary>
    /// The sprite frame follows the flight itself, spreading frames 0 to 6 over the half-second
    /// tween; once the tween reaches frame 6 the callback moves on to the frames after it, played
    /// at the target.
    /// </summary>
    private void ShowFlowerAnim(Transform fromObj, Transform toObj, ref int index)
    {
        if (index == 0 && _cachedIndex == -1)
        {
            _cachedIndex = index;
            TweenFunc.Begin(gameObject, 0.5f, delegate (float factor, bool isFinished) {
                // For example, factor 0.5 gives Lerp 3 and frame 3, and factor 1 gives 6, the
                // value that ends the hold below.
                _cachedIndex = Mathf.FloorToInt(Mathf.Lerp(0, 6, factor));

                transform.position = Vector3.Lerp(fromObj.position, toObj.position, factor);
                sprite.spriteName = SpriteNames[_cachedIndex];
            });
        }
        if (index < 6)
        {
            index = _cachedIndex;
        }
        else if (index == 6)
        {
            // Index 6 is skipped past without drawing, because the tween already showed frame 6 at
            // the target.
            _cachedIndex = -1;
            index++;
        }
        else if (index > 6)
        {
            //避免鲜花动画飞行时会出现 跳跃
            transform.position = toObj.position;
            sprite.spriteName = SpriteNames[index++];
        }
    }

    /// <summary>
    /// Same scheme as the flower, with the tween spanning frames 0 to 8; after index 8 is passed,
    /// later frames play at the target position.
    /// </summary>
    private void ShowSlipperAnim(Transform fromObj, Transform toObj, ref int index)
    {
        if (index == 0 && _cachedIndex == -1)
        {
            _cachedIndex = index;
            TweenFunc.Begin(gameObject, 0.5f, delegate (float factor, bool isFinished) {
                _cachedIndex = Mathf.FloorToInt(Mathf.Lerp(0, 8, factor));
                transform.position = Vector3.Lerp(fromObj.position, toObj.position, factor);
                sprite.spriteName = SpriteNames[_cachedIndex];
            });
        }
        if (index < 8)
        {
            index = _cachedIndex;
        }
        else if (index == 8)
        {
            index++;
            _cachedIndex = -1;
        }
        else if (index > 7)
        {
            //避免screen  不合法传进来 索引值
            transform.position = toObj.position;
            sprite.spriteName = SpriteNames[index++];
        }
    }
    ///// <summary>
    ///// Shows the egg ainm.
    ///// </summary>
    ///// <param name="fromObj">From object.</param>
    ///// <param name="toObj">To object.</param>
    ///// <param name="index">The index.</param>
    private void ShowEggAinm(Transform fromObj, Transform toObj, ref int index)
    {
        // The egg shows no frame while flying: index stays 0 for the whole 0.3-second tween, which
        // sets _cachedIndex to 1 on completion, and the guard on _cachedIndex being -1 stops a
        // second tween from starting.
        if (index == 0 && _cachedIndex < 1)
        {
            if (_cachedIndex == -1)
            {
                _cachedIndex = 0;
                //避免鸡蛋飞行动画中 出现 从中间切入
                TweenFunc.Begin(gameObject, 0.3f, delegate (float factor, bool isFinished) {
                    transform.position = Vector3.Lerp(fromObj.position, toObj.position, factor);
                    if (isFinished)
                    {
                        _cachedIndex = 1;
                    }
                });
            }
            return;
        }
        //鸡蛋回来，调到鸡蛋动画第一帧切换去 _cachedIndex = index =1 
        //不加这一帧的话 就闪一下 二个鸡蛋一起闪。
        if (_cachedIndex == 1)
        {
            _cachedIndex = -1;
            index++;
        }
        // Example: after the flight ends, index 0 becomes 1 above, frame 1 is drawn here and index
        // moves to 2, so frame 0 is never shown.
        transform.position = toObj.position;
        sprite.spriteName = SpriteNames[index++];
    }

}
