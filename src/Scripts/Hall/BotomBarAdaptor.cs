/*
 * Stretches a bottom bar to the screen's aspect ratio, measured against a 960x640 reference. Start
 * records the grid cell width and each button sprite width, applies UpdateUI once, then subscribes
 * to screen resizes. On each resize, OnScreenChanged restores the recorded sizes when the device
 * is in landscape, then rescales. OnDestroy removes the subscription.
 */
using UnityEngine;

public class BotomBarAdaptor : MonoBehaviour
{
    public Transform background;
    public UIGrid btnContainer;
    public OptButton[] buttons;
    /// <summary>
    /// Reference sizes captured in Start for restoring on resize. A button with no UISprite records
    /// 0 and is skipped when sizes are restored.
    /// </summary>
    private float refCellWidth;
    private int[] refBtnWidths;
    public const float refWidth = 960;
    public const float refHeight = 640;

	// Use this for initialization
	void Start ()
	{
	    refCellWidth = btnContainer.cellWidth;
        refBtnWidths = new int[buttons.Length];
        for (int i = 0; i < buttons.Length; i++)
        {
            UISprite sp = buttons[i].GetComponent<UISprite>();
            refBtnWidths[i] = sp != null ? sp.width : 0;
        }
        UpdateUI();
        UICamera.onScreenResize += OnScreenChanged;
	}

    private void UpdateUI()
    {
        // This is the aspect ratio divided by 1.5. For example, 1920x1080 gives 1920/(960*1.6875),
        // about 1.185, and 1024x768 gives about 0.889.
        float scale = Screen.width/(refWidth*(Screen.height/refHeight));
        Vector3 scaleVec = Vector3.one;
        scaleVec = background.localScale;
        scaleVec.x = scale;
        if (scale < 1)
        {
            scaleVec.y = scale;
            scaleVec.z = scale;
        }
        background.localScale = scaleVec;

        // Wider screens widen the grid spacing and grow each sprite by at most 10 px: width 100 at
        // scale 1.185 gains 10, not 18.5. Narrower or equal screens scale the whole grid uniformly
        // instead.
        if (scale > 1)
        {
            btnContainer.cellWidth = btnContainer.cellWidth * scale;
            btnContainer.Reposition();

            foreach (var btn in buttons)
            {
                UISprite sp = btn.GetComponent<UISprite>();
                if (sp!=null)
                {
                    float x = sp.width * scale - sp.width;
                    x = Mathf.Min(Mathf.Abs(x), 10)*(x>0?1:-1);

                    sp.width = Mathf.FloorToInt(x + sp.width);
                }
            }
        }
        else
        {
            btnContainer.Reposition();
            btnContainer.transform.localScale = new Vector3(scale, scale, scale);
        }
    }

    private void OnScreenChanged()
    {
        if (Screen.orientation == ScreenOrientation.LandscapeLeft ||
            Screen.orientation == ScreenOrientation.LandscapeRight)
        {
            background.localScale = Vector3.one;
            btnContainer.transform.localScale = Vector3.one;
            btnContainer.cellWidth = refCellWidth;
            for (int i = 0; i < buttons.Length; i++)
            {
                UISprite sp = buttons[i].GetComponent<UISprite>();
                if (sp != null)
                    sp.width = refBtnWidths[i];
            }
        }
        UpdateUI();
    }

    void OnDestroy()
    {
        UICamera.onScreenResize -= OnScreenChanged;
    }
}
