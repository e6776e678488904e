/*
 * Base behaviour for NGUI pop-up frames that opens and closes them with a chosen animation. The
 * static ShowFrame loads a prefab through Res, finds its UIFrame, stores the root object, style
 * and prefab id, then plays the opening tween and calls OnActive when it ends. Closing fires
 * onDismiss, plays the matching closing tween, then runs OnClose, deactivates the root, hands it
 * to Res.Dump with its prefab id, and unregisters the back-key listener added in Start. The fade
 * style shares _fadeInPos between opening and closing, so a frame closes back toward the point it
 * opened from.
 */
using UnityEngine;

public class UIFrame : MonoBehaviour
{

    /// <summary>
    /// 声明的现实风格
    /// </summary>
    protected ShowStyle showStyle = ShowStyle.STYLE_NONE;

    /// <summary>
    /// UI的面板
    /// </summary>
    public UIPanel framePanel = null;

    /// <summary>
    /// 整个Frame
    /// </summary>
    [HideInInspector]
    public GameObject frameObj = null;

    /// <summary>
    /// 关闭后回调
    /// </summary>
    public SimpleDelegate onDismiss = null;

    /// <summary>
    /// 预设
    /// </summary>
    private Res.Prefabs _prefabs = Res.Prefabs.PREFABS_NONE;

    /// <summary>
    /// 淡入时的位置
    /// </summary>
    private Vector3 _fadeInPos;

    /// <summary>
    /// 初始化
    /// </summary>
    protected void Start() 
    {
        // framePanel may be set in the inspector; only when it is empty is the UIPanel on this
        // same object used, and OnActive and the fade close animation both read it.
        if (framePanel == null)
        {
            framePanel = GetComponent<UIPanel>();
        }
        // The matching unregister happens only at the end of a close, after any closing animation
        // has finished.
        MonoApplication.RegisteOnBackKeyListener(CloseFrame);
    }

    /// <summary>
    /// 关闭页面
    /// </summary>
    public void Close() 
    {
        CloseFrame(false);
    }

    /// <summary>
    /// 立刻关闭页面
    /// </summary>
    public void CloseImmediately() 
    {
        CloseFrame(true);
    }

    /// <summary>
    /// 关闭页面
    /// </summary>
    /// <param name="immediately">是否立刻关闭</param>
    protected bool CloseFrame(bool immediately = false)
    {
        // onDismiss fires at the start of closing, before the animation and before OnClose, on
        // both the immediate and the animated path.
        if (onDismiss != null)
        {
            onDismiss();
        }
        // The immediate path runs the same teardown as the animated path's finish callback, just
        // without waiting for a tween.
        if (immediately == true)
        {
            OnClose();
            frameObj.SetActive(false);
            global::Res.Dump(_prefabs, frameObj);
            MonoApplication.UnregisteOnBackKeyListener(CloseFrame);
        }
        else
        {
            // Teardown is deferred until ShowCloseAnim calls back; with STYLE_NONE that happens
            // synchronously inside this call.
            ShowCloseAnim(() =>
            {
                OnClose();
                this.frameObj.SetActive(false);
                global::Res.Dump(_prefabs, frameObj);
                MonoApplication.UnregisteOnBackKeyListener(CloseFrame);
            });
        }
        // Always returns false, whether the close is immediate or animated.
        return false;
    }

    /// <summary>
    /// Parameterless overload that performs an animated close.
    /// </summary>
    protected bool CloseFrame()
    {
        return CloseFrame(false);
    }

    /// <summary>
    /// 关闭动画
    /// </summary>
    private void ShowCloseAnim(EventDelegate.Callback onFinish)
    {
        UITweener tweener = null;
        // Each case reverses the matching opening animation in ShowFrame; onFinish runs when the
        // tween ends, or at once for STYLE_NONE.
        switch (showStyle)
        {
            case ShowStyle.STYLE_DROP_DOWN_UP:
                // Drop style slides up to y = 960 over a fixed 0.5 s rather than the shared frame
                // duration.
                tweener = TweenPosition.Begin(gameObject, 0.5f, new Vector3(0, 960, 0));
                tweener.SetOnFinished(onFinish);
                break;
            case ShowStyle.STYLE_FADE_IN_OUT:
                // Fade style moves from the centre back to _fadeInPos, shrinks to 0.1 scale and
                // fades the panel from 1 to 0; at factor 0.5 the alpha is 0.5 and the frame is
                // halfway to that point.
                Vector3 beginScale = transform.localScale;
                Vector3 endScale = new Vector3(0.1f, 0.1f, 0.1f);
                tweener = TweenFunc.Begin(this.gameObject, Common.Constants.COMMON_FRAME_ANIM_DURATION, (factor, isFinished) =>
                {
                    this.transform.localPosition = Vector3.Lerp(Vector3.zero, _fadeInPos, factor);
                    this.transform.localScale = Vector3.Lerp(beginScale, endScale, factor);
                    this.framePanel.alpha = Mathf.Lerp(1f, 0f, factor);
                    if (isFinished && onFinish != null)
                        onFinish();
                });
                tweener.method = UITweener.Method.EaseInOut;
                break;
            case ShowStyle.STYLE_FLY_IN_OUT:
                // Fly style slides back out to x = -1136, the same point the opening animation
                // starts from.
                tweener = TweenPosition.Begin(gameObject, Common.Constants.COMMON_FRAME_ANIM_DURATION, new Vector3(-1136, 0, 0));
                tweener.method = UITweener.Method.EaseInOut;
                tweener.SetOnFinished(onFinish);
                break;
            case ShowStyle.STYLE_NONE:
                if (onFinish != null)
                    onFinish();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="parent"></param>
    public virtual void Init(Transform parent) { }
    
    /// <summary>
    /// 开始
    /// </summary>
    public virtual void OnActive() 
    {
        // ShowFrame calls this once the opening tween ends, so the panel is redrawn and the
        // ScreenAdaptor, if present, resized at the final pose.
        this.framePanel.SetDirty();
        //Update the UI Adaptor
        ScreenAdaptor _desktopAdaptor = GetComponent< ScreenAdaptor >();
        if(_desktopAdaptor!=null) _desktopAdaptor.UpdateSize();
    }

    /// <summary>
    /// 关闭
    /// </summary>
    public virtual void OnClose() { }

    /// <summary>
    /// 加载页面对象
    /// </summary>
    /// <param name="fragmentPrefab">页面的Prefab</param>
    /// <param name="parent">页面所在的父节点</param>
    /// <param name="style">页面显示动画的效果</param>
    /// <returns>返回页面的框架</returns>
    public static UIFrame ShowFrame(Res.Prefabs fragmentPrefab, Transform parent, ShowStyle style = ShowStyle.STYLE_FADE_IN_OUT)
    {
        // Returns null at once if Res cannot produce an object for the prefab id.
        GameObject obj = global::Res.LoadGameObject(fragmentPrefab, true);
        if (null == obj) return null;
        // The new object takes the parent's layer so it renders with the rest of that UI.
        obj.layer = parent.gameObject.layer;
        // The UIFrame is looked up on the root first, then among its children; if neither has one,
        // an error is logged and null returned.
        UIFrame frame = obj.GetComponent<UIFrame>();
        if (frame == null)
        {
            frame = obj.transform.GetComponentInChildren<UIFrame>();
            if (frame == null)
            {
                global::Log.Error("Can not Load frame for:" + fragmentPrefab);
                return null;
            }
            
        }
        // frameObj is the loaded root, which differs from the frame's own object when the UIFrame
        // sits on a child; closing deactivates and dumps this root.
        frame.frameObj = obj;
        // Init runs before showStyle and _prefabs are assigned and before GameUtils.InitTransform
        // places the object under parent.
        frame.Init(parent);
        frame.showStyle = style;
        frame._prefabs = fragmentPrefab;
        GameUtils.InitTransform(obj.transform, parent);
        // With STYLE_NONE the frame is returned without calling OnActive, whereas the protected
        // overload does call OnActive for STYLE_NONE.
        if (style == ShowStyle.STYLE_NONE)
        {
            return frame;
        }
        else
        {
            return ShowFrame(frame);
        }
    }

    /// <summary>
    /// 显示帧
    /// </summary>
    /// <param name="frame"></param>
    /// <returns></returns>
    protected static UIFrame ShowFrame(UIFrame frame)
    {
        // Sets the start pose and starts the tween; the frame returned is still animating, and
        // OnActive runs only when the tween finishes.
        Transform transfrom = frame.transform;
        UITweener tweener = null;
        switch (frame.showStyle)
        {
            #region
            case ShowStyle.STYLE_DROP_DOWN_UP:
                {
                    float _offset = 30f;
                    Vector3 tmpV = transfrom.localPosition;
                    tweener = TweenFunc.Begin(frame.gameObject, 1, (factor, isFinished) =>
                    {
                        // A damped wobble: the cosine shifted by pi/2 equals minus the sine, so
                        // step = -30 * sin(7 * pi * factor) * (1 - factor); at factor 1/14 step is
                        // about -27.9, and at factor 0 and 1 it is 0.
                        float step = _offset * Mathf.Cos(factor * 10f * 3.1415926535f * 0.7f + 3.1415926535f / 2f) * (1 - factor);
                        // Adding then subtracting the step keeps tmpV at the base position, so the
                        // offsets never accumulate between frames.
                        tmpV.y += step;
                        transfrom.localPosition = tmpV;
                        tmpV.y -= step;
                        if (isFinished)
                            frame.OnActive();
                    });
                } break;
            case ShowStyle.STYLE_FADE_IN_OUT:
                {
                    Camera Camera = UICamera.currentCamera;
                    // Converts the last touch from screen to viewport to world space through the
                    // current UI camera, then into this frame's local space as the start point.
                    Vector3 VP_UI = Camera.ScreenToViewportPoint(new Vector3(UICamera.lastTouchPosition.x, UICamera.lastTouchPosition.y));
                    Vector3 W_UI = Camera.ViewportToWorldPoint(VP_UI);
                    Vector3 L_UI = (Vector3)(transfrom.worldToLocalMatrix * (Vector4)W_UI);
                    Vector3 beginP = L_UI;
                    transfrom.localPosition = beginP;
                    // Stored so the fade close animation shrinks back toward the same point.
                    frame._fadeInPos = beginP;
                    UIRect frameRect = frame.GetComponent<UIRect>();
                    if (frameRect == null)
                    {
                        frameRect = frame.GetComponentInChildren<UIRect>();
                    }
                    if (frameRect != null)
                    {
                        // Hidden before the first tween update; the tween then lerps alpha from
                        // 0.3 to 1.
                        frameRect.alpha = 0;
                    }
                    Vector3 beginS = new Vector3(0.2f, 0.2f, 0.2f);
                    Vector3 endS = transfrom.localScale;
                    ScreenAdaptor _desktopAdaptor = frame.GetComponent< ScreenAdaptor >();
                    if (_desktopAdaptor != null)
                    {
                        _desktopAdaptor.UpdateSize();
                        // The end scale is read again after UpdateSize, so the tween grows to
                        // whatever scale the adaptor sets rather than the prefab's original.
                        endS = transfrom.localScale;
                        
                    }
                    transfrom.localScale = beginS;
                    tweener = TweenFunc.Begin(frame.gameObject, Common.Constants.COMMON_FRAME_ANIM_DURATION, (factor, isFinished) =>
                    {
                        transfrom.localScale = Vector3.Lerp(beginS, endS, factor);
                        transfrom.localPosition = Vector3.Lerp(beginP, Vector3.zero, factor);
                        if (frameRect != null)
                        {
                            frameRect.alpha = Mathf.Lerp(0.3f, 1, factor);
                        }
                        if (isFinished)
                        {
                            // Once fully grown, grids and selector widgets are laid out again at
                            // the final scale and position before OnActive runs.
                            UIGrid[] grids = transfrom.GetComponentsInChildren<UIGrid>();
                            if (grids != null)
                            {
                                foreach (UIGrid grid in grids)
                                {
                                    grid.Reposition();
                                }
                            }
                            SelectorWidget[] selectors = transfrom.GetComponentsInChildren<SelectorWidget>();
                            if (selectors != null)
                            {
                                foreach (SelectorWidget selector in selectors)
                                {
                                    selector.ResetPosition();
                                }
                            }
                            frame.OnActive();
                        }
                    });
                    tweener.method = UITweener.Method.EaseInOut;
                } break;
            case ShowStyle.STYLE_FLY_IN_OUT:
                {
                    // Starts off to the left at x = -1136 and eases to the parent's origin.
                    Vector3 beginP = new Vector3(-1136f, 0, 0);
                    transfrom.localPosition = beginP;
                    tweener = TweenPosition.Begin(frame.gameObject, Common.Constants.COMMON_FRAME_ANIM_DURATION, Vector3.zero);
                    tweener.method = UITweener.Method.EaseInOut;
                    tweener.SetOnFinished(frame.OnActive);
                } break;
            case ShowStyle.STYLE_NONE:
                frame.OnActive();
                break;
            default:
                // Unknown styles get no animation and activate at once.
                frame.OnActive();
                break;
            #endregion
        }
        return frame;
    }

    /// <summary>
    /// 现实类型
    /// </summary>
    public enum ShowStyle
    {
        /// <summary>
        /// 没有动画
        /// </summary>
        STYLE_NONE=0,

        /// <summary>
        /// 从上往下落
        /// </summary>
        STYLE_DROP_DOWN_UP=1,

        /// <summary>
        /// 淡入淡出
        /// </summary>
        STYLE_FADE_IN_OUT=2,

        /// <summary>
        /// 飞入飞出
        /// </summary>
        STYLE_FLY_IN_OUT=3
    }

    /// <summary>
    /// 通用的UIFrame的回调
    /// </summary>
    public delegate void SimpleDelegate();
}
