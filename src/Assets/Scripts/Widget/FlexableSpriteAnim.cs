/*
 * Plays a frame animation over every atlas sprite whose name starts with SpritePreix. Setting the
 * prefix rebuilds the sorted name list, and StartAnim positions the object and arms playback.
 * Update then calls the supplied PlayFunc at framesPerSecond. The callback receives the frame
 * index by reference and must advance it. Once the index reaches the list count, playback either
 * loops or hides the object and returns it to the start transform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FlexableSpriteAnim : MonoBehaviour
{
    public UISprite sprite;
    public int framesPerSecond;
    public bool loop = false;
    public bool keepScale = false;

    private List<string> _spriteNames = new List<string>();
    private string _spritePrefix = string.Empty;
    private float _delta = 0f;
    private int _index = 0;
    private bool _needAnim = false;
    private Transform _cachedFrom = null;
    private Transform _cachedToObj = null;
    private Vector3 _cachedScale = Vector3.zero;
    private PlayFunc _playFunc;

    public List<string> SpriteNames
    {
        get { return _spriteNames; }
    }

    public string SpritePreix
    {
        get { return _spritePrefix; }
        set
        {
            // An empty current prefix always triggers a rebuild. Setting the same non-empty prefix
            // again is skipped.
            if (string.IsNullOrEmpty(_spritePrefix) || !_spritePrefix.Equals(value))
            {
                _spritePrefix = value;
                _needAnim = false;
                _index = 0;
                BuildSpriteList();
            }
        }
    }

    void Start()
    {
        if (keepScale)
        {
            _cachedScale = transform.localScale;
        }
    }

    void Update()
    {
        if (_needAnim)
        {
            // RealTime.deltaTime is used, so playback keeps running while Time.timeScale is zero.
            _delta += RealTime.deltaTime;

            // For example, 12 fps gives about 0.083 seconds per frame. Only one frame advances per
            // Update even after a long pause. With framesPerSecond 0 the rate is infinite and
            // playback never advances.
            float rate = 1.0f / framesPerSecond;
            if (_delta >= rate)
            {
                _delta -= rate;
                if (_playFunc != null)
                {
                    _playFunc(_cachedFrom, _cachedToObj, ref _index);
                    // MakePixelPerfect resizes the sprite to its new frame, which can change the
                    // scale. That is why RestoreScale runs afterwards when keepScale is set.
                    sprite.MakePixelPerfect();
                }

                if (_index >= _spriteNames.Count)
                {
                    _delta = 0f;
                    _index = 0;
                    _needAnim = loop;
                    gameObject.SetActive(loop);
                    // _cachedFrom must have been set by StartAnim before this point.
                    transform.position = _cachedFrom.position;
                }

                if (keepScale)
                {
                    RestoreScale();
                }
            }
        }
    }

    /// <summary>
    /// 开始动画
    /// </summary>
    /// <param name="fromObj"></param>
    /// <param name="toObj"></param>
    public void StartAnim(Transform fromObj, Transform toObj, PlayFunc func)
    {
        // The object is moved to fromObj even when there are no sprites, but playback is only
        // armed if the list is non-empty.
        transform.position = fromObj.position;
        if (_spriteNames.Count > 0)
        {
            Reset();
            gameObject.SetActive(true);
            _needAnim = true;
        }

        _cachedFrom = fromObj;
        _cachedToObj = toObj;
        _playFunc = func;
    }

    /// <summary>
    /// Builds the sprite list.
    /// </summary>
    private void BuildSpriteList()
    {
        if (sprite == null)
        {
            sprite = GetComponent<UISprite>();
        }

        _spriteNames.Clear();
        if (sprite != null && sprite.atlas != null)
        {
            List<UISpriteData> tmpSpriteDatas = sprite.atlas.spriteList;
            for (int i = 0, j = tmpSpriteDatas.Count; i < j; ++i)
            {
                UISpriteData spriteData = tmpSpriteDatas[i];
                if (string.IsNullOrEmpty(_spritePrefix) || spriteData.name.StartsWith(_spritePrefix))
                {
                    _spriteNames.Add(spriteData.name);
                }
            }
            // Names are sorted as strings, so "run10" comes before "run2" unless the numbers are
            // zero-padded.
            _spriteNames.Sort();
        }
    }

    /// <summary>
    /// Reset this instance.
    /// </summary>
    public void Reset()
    {
        if (_spriteNames.Count > 0)
        {
            sprite.spriteName = _spriteNames[0];
            sprite.MakePixelPerfect();
            if (keepScale)
            {
                RestoreScale();
            }
        }
        _delta = 0f;
        _index = 0;
    }

    /// <summary>
    /// Restores the scale.
    /// </summary>
    private void RestoreScale() 
    {
        // _cachedScale is captured only in Start when keepScale is true, and it is zero otherwise.
        transform.localScale = _cachedScale;
    }

    public delegate void PlayFunc(Transform fromObj, Transform toObj, ref int index);
}
