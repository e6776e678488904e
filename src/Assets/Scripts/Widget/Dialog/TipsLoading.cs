/*
 * A loading dialog that shows progress as a percentage while scrolling localized tips upward.
 * Update calls SwitchTips once every tipSwitchInterval seconds, and SwitchTips tweens every label
 * up by tipSize. When the tween finishes, WrapContent moves labels that have passed y = 0 back to
 * the bottom and gives them new text. Awake stores the instance in onlyOne and OnDestroy clears
 * it.
 */
using UnityEngine;

public class TipsLoading : ProgressDialog
{
    private const string TIP_PREFIX = "game_tips_";

    /// <summary>
    /// OnlyOne 保证唯一
    /// </summary>
    public static TipsLoading onlyOne;

    public UILabel[] tips;
    public UILabel degreeLabel;
    public int tipsCount = 5;
    public float tipSize = 40.0f;
    public float tipSwitchTime = 0.5f;
    public float tipSwitchInterval = 2.0f;

    private float mLastSwitchTime;
    private int mCurTipIndex = 0;

    private float _rate = 0;

    public float Rate
    {
        get
        {
            return _rate;
        }
        set
        {
            _rate = value;
            // P0 rounds to a whole percent, so 0.456 shows as 46.
            degreeLabel.text = _rate.ToString("P0");
        }
    }


    void Awake()
    {
        onlyOne = this; 
    }

    void OnDestroy() 
    { 
        onlyOne = null;
        DepthManager.DEL_FLOAT(gameObject);
    }


    public override void SetProgress(float rate)
    {
        this.Rate = rate;
    }

    public override float GetDegree()
    {
        return this.Rate;
    }

    void Update()
    {
        // realtimeSinceStartup keeps the tips cycling even when Time.timeScale is zero.
        if (Time.realtimeSinceStartup - mLastSwitchTime > tipSwitchInterval)
        {
            mLastSwitchTime = Time.realtimeSinceStartup;
            SwitchTips();
        }
    }

    void SwitchTips()
    {
        // Wraps back to 0, so with tipsCount 5 the index runs 1, 2, 3, 4, 0.
        mCurTipIndex = (mCurTipIndex + 1) % tipsCount;

        // Targets are fixed before the tween; each frame lerps from the current position and
        // reaches the target when factor is 1.
        BetterList<Vector3> destPos = new BetterList<Vector3>();
        foreach(UILabel tip in tips) 
        {
            destPos.Add(GameUtils.MoveBy(tip.transform.localPosition, Vector3.up, tipSize));
        }

        TweenFunc.Begin(this.gameObject, tipSwitchTime,
            delegate(float factor, bool isFinished)
            {
                for (int i = 0; i < tips.Length; ++i)
                {
                    tips[i].transform.localPosition = Vector3.Lerp(tips[i].transform.localPosition, destPos[i], factor);
                }

                if (isFinished)
                {
                    WrapContent();
                }

            });
    }

    void WrapContent()
    {
        float TileItemsHeight = this.tipSize * this.tips.Length;
        for (int i = 0; i < this.tips.Length; ++i)
        {
            Transform itemTransform = tips[i].transform;
            // A label above zero drops by the height of all labels, so 3 labels of size 40 drop
            // 120 and land below the rest.
            if (itemTransform.localPosition.y > 0)
            {
                itemTransform.localPosition -= new Vector3(0, TileItemsHeight, 0);
                UpdateTipContent(i);
            }
        }
    }

    void UpdateTipContent(int i)
    {
        // Reads the tip after the current index, so mCurTipIndex 4 with tipsCount 5 loads
        // game_tips_0.
        tips[i].text = Localization.Get(TIP_PREFIX + ((mCurTipIndex + 1) % tipsCount));
    }
}
