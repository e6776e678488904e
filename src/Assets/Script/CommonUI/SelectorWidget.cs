/*
 * Runs a tab bar whose child SelectorItem objects each own a content object. Start collects the
 * children, sorts and renumbers them 0..n-1, lays them out in a row or column and shows only the
 * initially selected content. A selection arrives from an item's click, a swipe or other code
 * through OnItemSelect, which switches highlights immediately, or OnItemSelectWithMask, which
 * first slides a mask sprite between tabs; both then animate the old content out and the new one
 * in according to switchStyle and run onTabSwitched. The shared counter _isSwitching is raised by
 * each running animation and makes both select methods ignore requests until it returns to zero.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class SelectorWidget : UIWidgetContainer
{


    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }
    /// <summary>
    /// Chooses how SwitchOut and SwitchIn animate the old and new content; Custom replaces both
    /// with customSwitch.
    /// </summary>
    public enum SwitchStyle
    {
        None, // switch without any animation.
        Translation_Linear,// translate position use: LinearTween.
        Translation_Bound, // translate position use: BoundTween.
        Rotation,
        Tumble,
        Custom,
    }
    public Arrangement arrangement;
    public SwitchStyle switchStyle;

    /// <summary>
    /// Last out tween; SwitchIn's Rotation case waits on it when it is not null.
    /// </summary>
    private UITweener _switchIn;
    private UITweener _switchOut;

    // item padding.
    public float padding;

    /// <summary>
    /// Cell size used by ResetPosition; each SelectorItem also sizes its BoxCollider from it.
    /// </summary>
    public Vector2 itemSize;
    /// <summary>
    /// Can be set in the inspector to choose the initial tab; Start matches it to children by
    /// index.
    /// </summary>
    public SelectorItem selectedItem;
    /// <summary>
    /// Size of the selection mask, which is created as width + 5 by height + 5.
    /// </summary>
    public int width;
    public int height;
    /// <summary>
    /// Setting this makes the next Update call ResetPosition once and clear the flag.
    /// </summary>
    public bool repositionNow;

    /// <summary>
    /// Depth of the selection mask sprite.
    /// </summary>
    public int mDepth;
    /// <summary>
    /// Point in this widget's local space where ResetPosition places every item's content.
    /// </summary>
    public Vector3 itemContentPos;

    [HideInInspector]
    public UISprite target;
    [HideInInspector]
    public UIAtlas atlas;

    /// <summary>
    /// Sprite names items use for the selected and unselected states; the mask also shows
    /// selectedSprite. An empty unselectedSprite makes items hide their sprite.
    /// </summary>
    [HideInInspector]
    public string selectedSprite;
    [HideInInspector]
    public string unselectedSprite;
    /// <summary>
    /// Run instead of the content animations when switchStyle is Custom, so it must be set for that
    /// style.
    /// </summary>
    [HideInInspector]
    public EventDelegate customSwitch;

    /// <summary>
    /// Swipe handling is hooked up in Start only when this is on, and OnSwipItem checks it again.
    /// </summary>
    public bool enableSwip;
    public Arrangement swipDirection = Arrangement.Horizontal;


    /// <summary>
    /// Invoked after each accepted selection, while the content animations may still be running.
    /// </summary>
    public List<EventDelegate> onTabSwitched;

    private Transform _transform;
    private GameObject _selectionMask;
    private UITweener _maskTweener;

    /// <summary>
    /// Count of running switch animations and pending selections; each increment in this class is
    /// paired with a decrement in a finish callback or right after the guarded step.
    /// </summary>
    private int _isSwitching;
    public int IsSwitching
    {
        get { return _isSwitching; }
        set { _isSwitching = value; }
    }

    /// <summary>
    /// Items in index order; after Start, each item's position in this list equals its index.
    /// </summary>
    private BetterList<SelectorItem> _children = new BetterList<SelectorItem>();

    public BetterList<SelectorItem> Selections
    {
        get { return _children; }
    }


    /// <summary>
    /// The mask is built here, so width, height, mDepth, atlas and selectedSprite must already hold
    /// their serialized values.
    /// </summary>
    void Awake()
    {
        _transform = transform;
        CreateSelectionMask();
    }

    void Start()
    {
        // Children without a SelectorItem are skipped. Only the item whose authored index matches
        // selectedItem starts selected with its content active; the rest are unselected with
        // content hidden.
        foreach (Transform child in _transform)
        {
            SelectorItem childItem = child.GetComponent<SelectorItem>();
            if (childItem == null)
            {
                continue;
            }
            
            if (childItem != null)
            {
                if (selectedItem != null && childItem.index == selectedItem.index)
                {
                   childItem.SetSelected();
                }
                else
                {
                    childItem.SetUnSelected();
                }
                
                if (childItem.content != null)
                {
                    childItem.content.SetActive(selectedItem != null && childItem.index == selectedItem.index);
                }
            }
            _children.Add(childItem);
        }
        // Sorting by authored index and then renumbering lets OnItemSelect use an index directly
        // as a list position, e.g. authored indices 2, 5, 9 become 0, 1, 2.
        _children.Sort(SortByIndex);
        AdjustItemIndexs();
        ResetPosition();
        if(selectedItem!= null)
        {
            OnItemSelect(selectedItem.index);
        }
        if (enableSwip)
        {
            // onSwipe is a static event, so the handler outlives this object unless OnDestroy
            // removes it.
            SimpleTouchDetector.onSwipe += OnSwipItem;
        }
    }

    void Update()
    {
        if (repositionNow)
        {
            ResetPosition();
            repositionNow = false;
        }
    }

    /// <summary>
    /// Builds a hidden sprite child under this widget for OnItemSelectWithMask to slide between
    /// tabs; outside play mode nothing is built and _selectionMask stays null.
    /// </summary>
    void CreateSelectionMask()
    {
        if (Application.isPlaying)
        {
            _selectionMask = new GameObject("Selection Mask");
            GameUtils.InitTransform(_selectionMask.transform, _transform);
            _selectionMask.layer = gameObject.layer;
            UISprite sprite = _selectionMask.AddComponent<UISprite>();

            sprite.SetDimensions(width + 5, height + 5);
            sprite.depth = mDepth;
            sprite.atlas = atlas;
            sprite.spriteName = selectedSprite;
            _selectionMask.SetActive(false);
        }
    }

    /// <summary>
    /// Animates the previous tab's content away and leaves it inactive. A null object clears
    /// _switchOut so that SwitchIn's Rotation case starts at once instead of waiting.
    /// </summary>
    private void SwitchOut(GameObject gObj)
    {
        if (gObj == null)
        {
            _switchOut = null;
            return;
        }
        // Tweens on an inactive object do not update, so it is activated before animating.
        if (!gObj.active)
        {
            gObj.SetActive(true);
        }
        switch (switchStyle)
        {
            case SwitchStyle.None: // switch without any animation.
                {
                    gObj.SetActive(false);
                    break;
                }

            case SwitchStyle.Translation_Linear:// translate position use: LinearTween.
                {
                    // Slides 800 units left, then deactivates and restores the start position so a
                    // later SwitchIn begins from the resting place.
                    Vector3 originPos = gObj.transform.localPosition;
                    Vector3 destPos = GameUtils.MoveBy(originPos, Vector3.left, 800f);

                    _isSwitching ++;
                    _switchOut = TweenFunc.Begin(gObj, Common.Constants.COMMON_TAB_SWITCH_DURATION,
                        delegate(float factor, bool isFinished)
                        {
                            gObj.transform.localPosition = Vector3.Lerp(originPos, destPos, factor);
                            if (isFinished)
                            {
                                _isSwitching --;
                                gObj.SetActive(false);
                                gObj.transform.localPosition = originPos;
                            }
                        }
                    );
                    break;
                }

            case SwitchStyle.Translation_Bound: // translate position use: BoundTween.
                {
                    // Same pattern over 1000 units, with Slerp and a fade from alpha 1 to 0.
                    Vector3 originPos = gObj.transform.localPosition;
                    Vector3 destPos = GameUtils.MoveBy(originPos, Vector3.left, 1000f);

                    _isSwitching ++;

                    _switchOut = TweenFunc.Begin(gObj, 0.5f,
                        delegate(float factor, bool isFinished)
                        {
                            gObj.transform.localPosition = Vector3.Slerp(originPos, destPos, factor);
                            GameUtils.SetAlpha(gObj, Mathf.Lerp(1.0f, 0.0f, factor));
                            if (isFinished)
                            {
                                _isSwitching--;
                                gObj.SetActive(false);
                                gObj.transform.localPosition = originPos;
                            }
                        
                        }
                    );
                    break;
                }

            case SwitchStyle.Rotation:
                {
                    // Turns the content a quarter turn (π/2) about the X axis, then deactivates
                    // it.
                    Quaternion destQuaternion = GameUtils.QuatFromAngleAxis(Mathf.PI / 2, GameUtils.X_AXIS);
                    _isSwitching ++;
                    _switchOut = TweenQuatRotation.Begin(gObj, 0.5f, destQuaternion);
                    // Clearing first means only the callback added here, plus any SwitchIn appends
                    // afterward, run when this tween ends.
                    _switchOut.onFinished.Clear();
                    _switchOut.SetOnFinished(
                            delegate()
                            {
                                gObj.SetActive(false);
                                _isSwitching --;
                            }
                    );
                    break;
                }

            case SwitchStyle.Tumble:
                {
                    Quaternion destQuaternion = GameUtils.QuatFromAngleAxis(Mathf.PI / 2, GameUtils.X_AXIS);
                    _isSwitching ++;
                    _switchOut = TweenQuatRotation.Begin(gObj, 0.5f, destQuaternion);
                    _switchOut.SetOnFinished(
                        delegate()
                        {
                            gObj.SetActive(false);
                            _isSwitching --;
                        }
                       );

                    // Rises 100 units while turning; when the rise ends the position is set back,
                    // e.g. from y 120 to 20, so the content rests where it started.
                    Vector3 newPos = gObj.transform.localPosition;
                    newPos.y += 100;
                    var newPosTweener = TweenPosition.Begin(gObj, 0.5f, newPos);
                    _isSwitching ++;
                    newPosTweener.SetOnFinished(
                        delegate()
                        {
                            _isSwitching --;
                            newPos.y -= 100;
                            gObj.transform.localPosition = newPos;
                        }
                        );
                    break;
                }
        }
    }

    /// <summary>
    /// Activates the new tab's content and animates it into its current local position, mirroring
    /// SwitchOut.
    /// </summary>
    private void SwitchIn(GameObject gObj)
    {
        if (gObj == null)
        {
            return;
        }
        switch (switchStyle)
        {
            case SwitchStyle.None: // switch without any animation.
                {
                    gObj.SetActive(true);
                    break;
                }

            case SwitchStyle.Translation_Linear:// translate position use: LinearTween.
                {
                    // Starts 800 units right of the resting position, so together with SwitchOut
                    // the contents move right to left.
                    Vector3 destPos = gObj.transform.localPosition;
                    Vector3 originPos = GameUtils.MoveBy(destPos, Vector3.right, 800f);
                    gObj.transform.localPosition = originPos;
                    gObj.SetActive(true);
                    _isSwitching ++;
                    _switchIn = TweenFunc.Begin(gObj, 0.5f,
                        delegate(float factor, bool isFinished)
                        {
                            gObj.transform.localPosition = Vector3.Lerp(originPos, destPos, factor);
                            if (isFinished)
                            {
                                _isSwitching --;
                            }
                        }
                    );
                    break;
                }

            case SwitchStyle.Translation_Bound: // translate position use: BoundTween.
                {
                    Vector3 destPos = gObj.transform.localPosition;
                    Vector3 originPos = GameUtils.MoveBy(destPos, Vector3.right, 1000f);
                    gObj.transform.localPosition = originPos;
                    gObj.SetActive(true);
                    _isSwitching ++;
                    _switchIn = TweenFunc.Begin(gObj, 0.5f,
                        delegate(float factor, bool isFinished)
                        {
                            gObj.transform.localPosition = Vector3.Slerp(originPos, destPos, factor);
                            GameUtils.SetAlpha(gObj, Mathf.Lerp(0.0f, 1.0f, factor));
                            if (isFinished)
                            {
                                _isSwitching --;
                            }
                        }
                    );
                    break;
                }

            case SwitchStyle.Rotation:
                {
                    // Starts a quarter turn back (-π/2 about X) and turns to angle 0; wrapped in a
                    // callback so it can run after the outgoing rotation ends.
                    EventDelegate.Callback rotateIn =
                        delegate ()
                        {
                            gObj.SetActive(true);
                            Quaternion originQuaternion = GameUtils.QuatFromAngleAxis(-Mathf.PI / 2, GameUtils.X_AXIS);
                            gObj.transform.localRotation = originQuaternion;
                            originQuaternion = GameUtils.QuatFromAngleAxis(0.0f, GameUtils.X_AXIS);
                            _switchIn = TweenQuatRotation.Begin(gObj, 0.5f, originQuaternion);
                            _isSwitching ++;
                            _switchIn.SetOnFinished(
                                delegate ()
                                {
                                    _isSwitching --;
                                }
                                );
                        };
                    if (_switchOut != null) _switchOut.AddOnFinished(rotateIn); else rotateIn();
                    break;
                }

            case SwitchStyle.Tumble:
                {
                    // Starts a quarter turn back and 100 units below, then over 1 second turns
                    // upright and rises to rest; each of the two tweens holds its own count in
                    // _isSwitching.
                    gObj.SetActive(true);
                    Quaternion originQuaternion = GameUtils.QuatFromAngleAxis(-Mathf.PI / 2, GameUtils.X_AXIS);
                    gObj.transform.localRotation = originQuaternion;

                    originQuaternion = GameUtils.QuatFromAngleAxis(0.0f, GameUtils.X_AXIS);
                    _switchIn = TweenQuatRotation.Begin(gObj, 1.0f, originQuaternion);
                    _isSwitching ++;
                    _switchIn.SetOnFinished(
                        delegate ()
                        {
                            _isSwitching --;
                        }
                        );

                    Vector3 newPos = gObj.transform.localPosition;
                    newPos.y -= 100;
                    gObj.transform.localPosition = newPos;
                    newPos.y += 100;
                    var newPosTweener = TweenPosition.Begin(gObj, 1.0f, newPos);
                    _isSwitching ++;
                    newPosTweener.SetOnFinished(
                        delegate ()
                        {
                            _isSwitching --;
                        }
                        );
                    break;
                }
        }
    }

    /// <summary>
    /// Ascending order by index; equal indices compare as 0.
    /// </summary>
    private int SortByIndex(SelectorItem a, SelectorItem b)
    {
        return a.index == b.index ? 0 : (a.index > b.index ? 1 : -1);
    }

    //if index in Array has changed, then you should adjust the index manually.
    private void AdjustItemIndexs()
    {
        for (int i = 0; i < _children.size; i++)
        {
            _children[i].index = i;
        }
    }
    /// <summary>
    /// Switches highlight states at once, then animates contents. Ignored when the index is already
    /// selected or any switch is running; index must be a valid list position.
    /// </summary>
    public void OnItemSelect(int index)
    {
        if (selectedItem != null && index == selectedItem.index)
        {
            return;
        }

        if (_isSwitching != 0)
        {
            return;
        }

        SelectorItem item = _children[index];
        if (item == null)
        {
            return;
        }
        
        if (selectedItem != null) selectedItem.SetUnSelected();
        // Raised around SetSelected so that an onSelectTab handler calling back into a select
        // method is refused while the state changes.
        _isSwitching++;
        SelectorItem previousItem = selectedItem;
        selectedItem = item;
        item.SetSelected();
        _isSwitching--;
        if (switchStyle == SwitchStyle.Custom)
        {
            customSwitch.Execute();
        }
        else
        {
            SwitchOut(previousItem != null ? previousItem.content : null);
            SwitchIn(item.content);
        }
        if (onTabSwitched != null)
        {
            EventDelegate.Execute(onTabSwitched);
        }
    }
    /// <summary>
    /// Needs a current selectedItem and sprites on both items. The old tab is unselected at once
    /// and the mask slides from its sprite to the new one over 0.3 s; only when the mask stops does
    /// selectedItem change and the new tab light up.
    /// </summary>
    public void OnItemSelectWithMask(int index)
    {
        if (index == selectedItem.index)
        {
            return;
        }

        if (_isSwitching != 0)
        {
            return;
        }

        SelectorItem item = _children[index];
        if (item == null)
        {
            return;
        }

        selectedItem.SetUnSelected();
        Vector3 startPos = selectedItem.sprite.transform.position;
        Vector3 endPos = item.sprite.transform.position;
        // Both positions are world-space and captured when the call starts.
        _maskTweener = TweenFunc.Begin(_selectionMask, 0.3f,
            delegate (float factor, bool isFinished)
            {
                _selectionMask.transform.position = Vector3.Lerp(startPos, endPos, factor);
            });
        _selectionMask.SetActive(true);
        // Held until the mask finishes, which blocks further selections during the slide.
        _isSwitching++;
        _maskTweener.SetOnFinished( //When select is finished.
               delegate ()
               {
                   _selectionMask.SetActive(false);
                   selectedItem = item;
                   item.SetSelected();
                   _isSwitching--;
               }
           );

        if (switchStyle == SwitchStyle.Custom)
        {
            customSwitch.Execute();
        }
        else
        {
            // The mask callback has not run yet, so selectedItem is still the old tab and this
            // animates the old content out.
            SwitchOut(selectedItem.content);
            SwitchIn(item.content);
        }
        // Listeners run before the mask finishes and still see the old selectedItem.
        if (onTabSwitched != null)
        {
            EventDelegate.Execute(onTabSwitched);
        }
    }

    /// <summary>
    /// Steps the selection cyclically on a swipe; the gesture is matched by object name, so any
    /// object named the same as this one triggers it.
    /// </summary>
    private void OnSwipItem(SimpleTouchDetector.SwipGesture gesture)
    {
        if (!enableSwip)
        {
            return;
        }
        try
        {
            if (!gesture.gameObject.name.Equals(this.gameObject.name))
            {
                return;
            }

            int index;
            if (swipDirection == Arrangement.Vertical)
            {
                // Up selects the next tab and down the previous, both wrapping: with 4 tabs, down
                // from 0 gives -1 + 4 = 3.
                if (gesture.direction == SimpleTouchDetector.SwipDirection.UP)
                {
                    OnItemSelect((selectedItem.index + 1) % _children.size);
                }
                else if (gesture.direction == SimpleTouchDetector.SwipDirection.DOWN)
                {
                    index = selectedItem.index - 1;
                    if (index < 0)
                    {
                        index += _children.size;
                    }
                    index %= _children.size;
                    OnItemSelect(index);
                }
            }
            else if(swipDirection == Arrangement.Horizontal)
            { 
                // Left selects the next tab and right the previous, with the same wrap.
                if (gesture.direction == SimpleTouchDetector.SwipDirection.LEFT)
                {
                    OnItemSelect((selectedItem.index + 1) % _children.size);
                }
                else if (gesture.direction == SimpleTouchDetector.SwipDirection.RIGHT)
                {
                    index = selectedItem.index - 1;
                    if (index < 0)
                    {
                        index += _children.size;
                    }
                    index %= _children.size;
                    OnItemSelect(index);
                }
            }

        }
        catch (Exception e)
        {
            // Failures such as no current selection or an empty list (integer modulo by zero) are
            // logged and swallowed.
            Log.Exception(e);
        }
    }

    /// <summary>
    /// Lays items out from the origin in a row to the right or a column downward, stepping by item
    /// size plus padding; e.g. horizontal with itemSize.x 100 and padding 10 puts item 2 at x 220.
    /// Each item keeps its z.
    /// </summary>
    public void ResetPosition()
    {
        // All contents share this one world point, so they overlap and only the active one shows.
        Vector3 worldPosition = transform.localToWorldMatrix.MultiplyPoint(itemContentPos);
        for (int i = 0; i < _children.size; i++)
        {
            SelectorItem item = _children[i];
            // Destroyed items are removed and i stepped back so the item that moves into slot i is
            // not skipped.
            if (item == null)
            {
                _children.RemoveAt(i);
                i--;
            }
            else
            {
                float z = item.transform.localPosition.z;

                Vector3 newPos = (arrangement == Arrangement.Vertical) ?
                    new Vector3(0, -1 * (i * itemSize.y + i * padding), z)
                    : new Vector3(i * itemSize.x + i * padding, 0, z);
                item.transform.localPosition = newPos;

                if (item.content != null)
                {
                    item.content.transform.position = worldPosition;
                }
            }
        }
    }

    void OnDestroy()
    {
        // Removing a handler that was never added does nothing, so this runs whether or not
        // swiping was enabled.
        SimpleTouchDetector.onSwipe -= OnSwipItem;
    }
}
