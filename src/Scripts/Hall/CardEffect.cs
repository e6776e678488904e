/*
 * Plays a sprite-frame effect that travels or lands between two transforms. ShowEffect collects
 * the atlas sprites whose names start with the category prefix, sorts them, orients the object and
 * picks a per-category play function. Update then calls that function once per 1/framesPerSecond
 * of real time; each call either advances _index or starts a tween that carries the object from
 * source to target. When _index reaches the frame count, the object returns to the source
 * position, stays active only if loop is set, and calls onFinished.
 */
using UnityEngine;
using System.Collections.Generic;
using System;



public class CardEffect : MonoBehaviour
{
    public enum Category
    {
        CAT_FIRE,
        CAT_ICE,
        CAT_BOMB,
        CAT_THUNDER,
        CAT_METEOROLITE,
    }

    private const string EFFECT_ICE_PREFIX = "effect_ice_";
    private const string EFFECT_FIRE_PREFIX = "effect_fire_";
    private const string EFFECT_THUNDER_PREFIX = "effect_thunder_";
    private const string EFFECT_METEOROLITE_PREFIX = "effect_meteorite_";
    private const string EFFECT_BOMB_PREFIX = "effect_bomb_";

    private float _delta = 0;
    private int _index = 0;
    private bool _needAnim = false;

    private UISprite _sprite;
    private Transform _cachedFrom;
    private Transform _cachedToObj;
    /// <summary>
    /// Captured in Awake only when keepScale is already set in the inspector. RestoreScale writes
    /// it back after frame changes.
    /// </summary>
    private Vector3 _cachedScale;

    public int framesPerSecond;
    public bool loop = false;
    public bool keepScale = false;
    public VoidDelegate onFinished = null;

    private List<string> _spriteNames = new List<string>();

    public bool IsInUse
    {
        get { return _needAnim; }
    }

    void Awake()
    {
        if (keepScale)
            _cachedScale = transform.localScale;
    }

    void Update()
    {
        if (_needAnim)
        {
            _delta += RealTime.deltaTime;
            float period = 1.0f/framesPerSecond;
            if (_delta >= period)
            {
                _delta -= period;


                if (_playFunc != null)
                    _playFunc(_cachedFrom, _cachedToObj);


                // The play call that shows the last frame also pushes _index to the frame count,
                // so the reset runs in that same tick. With loop false the object is deactivated
                // and IsInUse turns false.
                if (_index >= _spriteNames.Count)
                {
                    _delta = 0;
                    _index = 0;
                    _needAnim = loop;
                    gameObject.SetActive(loop);
                    transform.position = _cachedFrom.position;

                    if (onFinished != null)
                        onFinished();
                }

                if (keepScale)
                    RestoreScale();
            }
        }
    }

    private PlayFunc _playFunc = null;

    private delegate void PlayFunc(Transform fromObj, Transform toObj);

    public void ShowEffect(Category category, Transform fromObj, Transform toObj)
    {
        gameObject.SetActive(true);
        transform.position = fromObj.position;
        transform.localRotation = Common.Constants.Quaternion_zero;
        // Starts true so that only the meteorolite case, which does not clear it, keeps restoring
        // the cached scale.
        keepScale = true;

        // Must run before the _needAnim test and before _sprite is used below, because it looks up
        // the UISprite and fills the frame list. With no matching sprites, _needAnim is not set
        // here.
        BuildSpriteList(category);
       
        if (_spriteNames.Count > 0)
        {
            
            _needAnim = true;
        }

        _cachedFrom = fromObj;
        _cachedToObj = toObj;


        //计算两点之间的角度
        Vector3 u = Vector3.Normalize(new Vector3(1, 1, 0));
        Vector3 v = Vector3.Normalize(toObj.position - fromObj.position);
        // Each case sets the play function that Update will call. The rotations pass
        // GameUtils.Angle a reference direction and the unit vector from source to target. Ice
        // uses the (1,1) diagonal about z, bomb uses the x axis about y, and meteorolite uses the
        // x axis turned 40 degrees about z.
        switch (category)
        {
            case Category.CAT_ICE:
                transform.localRotation = Quaternion.Euler(0, 0, GameUtils.Angle(u, v));
                keepScale = false;
                _playFunc = ShowIceEffect;
                break;
            case Category.CAT_FIRE:
                keepScale = false;
                _playFunc = ShowFireEffect;
                break;
            case Category.CAT_THUNDER:
                keepScale = false;
                transform.position = toObj.position;
                GameUtils.MoveBy(transform, Vector3.up, 100);
                _playFunc = ShowThunderEffect;
                break;
            case Category.CAT_BOMB:
                u = new Vector3(1, 0, 0);
                transform.localRotation = Quaternion.Euler(0, GameUtils.Angle(u, v), 0);
                keepScale = false;
                _playFunc = ShowBombEffect;
                break;
            case Category.CAT_METEOROLITE:
                u = (Quaternion.Euler(0, 0, 40)*new Vector3(1, 0, 0));
                transform.localRotation = Quaternion.Euler(0, 0, GameUtils.Angle(u, v));
                _playFunc = ShowMeteoroliteEffect;
                break;
            default:
                break;
        }

        if (_needAnim)
        {
            // Frame 0 shows immediately; the first Update tick then calls the play function with
            // _index still 0.
            _sprite.spriteName = _spriteNames[0];
            _sprite.MakePixelPerfect();
            if (keepScale)
                RestoreScale();
        }
    }

    private void BuildSpriteList(Category category)
    {
        if (_sprite == null)
            _sprite = GetComponent<UISprite>();

        _spriteNames.Clear();

        string prefix = string.Empty;
        switch (category)
        {
            case Category.CAT_ICE:
                prefix = EFFECT_ICE_PREFIX;
                break;
            case Category.CAT_THUNDER:
                prefix = EFFECT_THUNDER_PREFIX;
                break;
            case Category.CAT_FIRE:
                prefix = EFFECT_FIRE_PREFIX;
                break;
            case Category.CAT_METEOROLITE:
                prefix = EFFECT_METEOROLITE_PREFIX;
                break;
            case Category.CAT_BOMB:
                prefix = EFFECT_BOMB_PREFIX;
                break;
            default:
                break;
        }

        if (_sprite != null && _sprite.atlas != null)
        {
            List<UISpriteData> list = _sprite.atlas.spriteList;
            for (int i = 0, n = list.Count; i < n; ++i)
            {
                UISpriteData sd = list[i];
                // An unmatched category leaves the prefix empty, and then every sprite in the
                // atlas is taken.
                if (string.IsNullOrEmpty(prefix) || sd.name.StartsWith(prefix))
                {
                    _spriteNames.Add(sd.name);
                }
            }
            // Frame order comes from the default string sort, so names must sort in frame order as
            // strings; for example, effect_ice_10 sorts before effect_ice_2.
            _spriteNames.Sort();
        }
    }


    //生成特效
    private void ShowIceEffect(Transform fromObj, Transform toObj)
    {
        // Ticks at _index 0 to 4 show one frame each. At 5, frame 5 shows and a 0.3 s tween flies
        // the object to the target; it switches to frame 6 at the halfway point and moves _index
        // to 7 when done. Ticks while _index is 6 do nothing, and afterwards frames 7 onward play
        // one per tick. At least seven sprites are needed.
        if (_index < 5)
        {
            //这里实现5帧的动画
            _sprite.spriteName = _spriteNames[_index++];
            _sprite.MakePixelPerfect();
        }
        else if (_index == 5)
        {
            _sprite.spriteName = _spriteNames[_index++];
            _sprite.MakePixelPerfect();

            TweenFunc.Begin(gameObject, 0.3f, (factor, isFinished) =>
            {
                transform.position = Vector3.Lerp(fromObj.position, toObj.position, factor);
                if (factor >= 0.5f)
                {
                    _sprite.spriteName = _spriteNames[_index];
                }
                if (isFinished)
                {
                    _index++;
                    _sprite.MakePixelPerfect();
                }
            });
        }
        else if(_index != 6)
        {
            _sprite.spriteName = _spriteNames[_index++];
            _sprite.MakePixelPerfect();
        }
    }

    private void ShowThunderEffect(Transform fromObj, Transform toObj)
    {
        _sprite.spriteName = _spriteNames[_index++];
        _sprite.MakePixelPerfect();

        keepScale = false;
    }

    private void ShowFireEffect(Transform fromObj, Transform toObj)
    {
        Vector3 u = Vector3.Normalize(new Vector3(1, 1, 0));
        Vector3 v = Vector3.Normalize(toObj.position - fromObj.position);
        transform.localRotation = Quaternion.Euler(0, 0, GameUtils.Angle(u, v));

        // Frame 0 shows and a 0.3 s tween flies the object to the target. While _index is 1, ticks
        // only re-aim the rotation; the tween's end sets _index to 2, and from there frames play
        // one per tick.
        if (_index == 0)
        {
            _sprite.spriteName = _spriteNames[_index++];
            _sprite.MakePixelPerfect();

            TweenFunc.Begin(gameObject, 0.3f, (factor, isFinished) =>
            {
                transform.position = Vector3.Lerp(fromObj.position, toObj.position, factor);
                if (isFinished)
                {
                    _index++;
                    _sprite.MakePixelPerfect();
                }
            });
        }
        else if (_index != 1)
        {
            _sprite.spriteName = _spriteNames[_index++];
            _sprite.MakePixelPerfect();
        }
    }

    //产生一个火球特效
    private void ShowMeteoroliteEffect(Transform fromObj, Transform toObj)
    {

        // The tween maps progress to frames 0 to 4: factor 0.25 gives 1, 0.5 gives 2, and 1 gives
        // 4. Ticks while _index is 0 start no second tween as long as an enabled UITweener is on
        // the object. Ticks at 1 to 3 do nothing, and from 4 the remaining frames play one per
        // tick.
        if (_index == 0)
        {
            UITweener tweener = gameObject.GetComponent<UITweener>();
            if (tweener == null || !tweener.enabled)
            {
                TweenFunc.Begin(gameObject, 0.3f, (factor, isFinished) =>
                {
                    transform.position = Vector3.Lerp(fromObj.position, toObj.position, factor);
                    int i = (int)Mathf.Lerp(0, 4, factor);
                    if (_index != i)
                    {
                        _index = i;
                        _sprite.spriteName = _spriteNames[_index];
                        _sprite.MakePixelPerfect();
                        if (keepScale)
                            RestoreScale();
                    }
                });
            }
        }
        else if (_index > 3) //这里一定要跟纹理的排序一样
        {
            _sprite.spriteName = _spriteNames[_index++];
            _sprite.MakePixelPerfect();
        }
    }

    //炸弹的起始位置是(1, 0, 0), _index == 0是保持不变， _index = 1时图片被替换
    private void ShowBombEffect(Transform fromObj, Transform toObj)
    {
        // Same scheme over 0.4 s along a spherical path. Progress maps to frames 0 to 3 (factor
        // 0.5 gives 1), and ticks resume the one-frame-per-tick sequence at 3.
        if (_index == 0)
        {
            UITweener tweener = gameObject.GetComponent<UITweener>();
            if (tweener == null || !tweener.enabled)
            {
                TweenFunc.Begin(gameObject, 0.4f, (factor, isFinished) =>
                {
                    transform.position = Vector3.Slerp(fromObj.position, toObj.position, factor);
                    int i = (int)Mathf.Lerp(0, 3, factor);
                    if (_index != i)
                    {
                        _index = i;
                        _sprite.spriteName = _spriteNames[_index];
                        _sprite.MakePixelPerfect();
                        if (keepScale)
                            RestoreScale();
                    }
                });
            }
        }
        else if(_index > 2)
        {
            _sprite.spriteName = _spriteNames[_index++];
            _sprite.MakePixelPerfect();
        }
    }

    private void RestoreScale()
    {
        transform.localScale = _cachedScale;
    }
}
