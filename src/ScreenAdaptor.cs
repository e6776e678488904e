/*
 * Rescales this transform so that content laid out for a design width keeps its proportions on
 * screens of another aspect ratio. The design height comes from the UI root's active height.
 * UpdateSize runs once in Start and again on each UICamera resize event, and OnDestroy removes
 * that subscription. Only FIT_XY, KEEP_SCALE and SHRINK change the scale.
 */
using UnityEngine;

public class ScreenAdaptor : MonoBehaviour
{
    public enum ImageStyle
    {
        FIT_XY,
        FIT_VERTICAL,
        FIT_HHORIZENTAL,
        NORMAL,
        KEEP_SCALE,
        SHRINK
    }
    
    public int manualWidth;
    public ImageStyle style;
    private bool orintationChanged;
    private Vector3 originScale = Vector3.one;
    
    private int manualHeight
    {
        get
        {
            // Read on every access, so a changed UI root height is used at the next UpdateSize.
            return GameUtils.GetUIRoot().activeHeight;
        }
    }
    
    void Start()
    {
        Log.RichDebug( "ScreenAdaptor => Start() : [ orientation:" + Screen.orientation + ", width: " + Screen.width + ", height:" + Screen.height + "]" );
        UpdateSize();
        // Monitor orientation change
        UICamera.onScreenResize += OnScreenChanged;
    }
    
    public void  UpdateSize()
    {
        originScale = transform.localScale;
        Vector3 curScale = transform.localScale;
        switch( style )
        {
            case ImageStyle.FIT_XY:
                // The factor is the screen width over the design width scaled to the current
                // height. For a 1280x720 design on a 2400x1080 screen, the design width scales to
                // 1280*1.5=1920, giving 2400/1920=1.25. The factor is assigned rather than
                // multiplied into the current scale, so repeated resizes do not compound.
                curScale.x = Screen.width / (float)(manualWidth * ((float)Screen.height / (float)manualHeight));
                transform.localScale = curScale;
                break;
            case ImageStyle.KEEP_SCALE:
                curScale.x = Screen.width / (float)(manualWidth * ((float)Screen.height / (float)manualHeight));
                curScale.y = curScale.x;
                curScale.z = curScale.x;
                transform.localScale = new Vector3( curScale.x, curScale.y, curScale.z );
                break;
            case ImageStyle.SHRINK:
                curScale.x = Screen.width / (float)(manualWidth * ((float)Screen.height / (float)manualHeight));
                // Clamping means SHRINK only ever reduces: 1.25 becomes 1, while 0.8 stays 0.8.
                curScale.x = Mathf.Clamp01(curScale.x);
                curScale.y = curScale.x;
                curScale.z = curScale.x;
                transform.localScale = curScale;
                break;
            case ImageStyle.FIT_HHORIZENTAL:
                break;
            case ImageStyle.FIT_VERTICAL:
                break;
            case ImageStyle.NORMAL:
                break;
            default:
                break;
        }
    }
    
    // On orientation change
    void OnScreenChanged()
    {
        orintationChanged = true;
        UpdateSize();
    }

    void OnDestroy()
    {
        // Without this, the static event would keep invoking a destroyed component.
        UICamera.onScreenResize -= OnScreenChanged;
    }
}
