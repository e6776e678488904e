/*
 * Runs a whole-second countdown and then plays a short start animation. StartCountDown resets the
 * widgets, shows the object and arms the countdown. Update lowers mLeftTime each frame and redraws
 * the number and the progress rings. When the time reaches zero, OnCountEnd fades the number out,
 * swaps the background for the start hint, pops the hint in and out, and finally calls Reset,
 * which hides the object again.
 */
using UnityEngine;

public class GameStartCountDown : MonoBehaviour
{
    public UILabel countNum;
    
    public UISprite countProgress;

    public UISprite countProgress2;

    public UISprite startHint;

    public UISprite background;

    bool mStartCountDown;

    int mTotalTime;

    float mLeftTime;

    /// <summary>
    /// A leftTime of zero or less hides the object and starts nothing. Any other value restarts the
    /// countdown from scratch, even if one is already running.
    /// </summary>
    public void StartCountDown(int leftTime)
    {
        if (leftTime <= 0)
        {
            gameObject.SetActive(false);
            return;
        }
        // Reset deactivates the object, so the SetActive(true) that follows must come after it.
        Reset();
        gameObject.SetActive(true);
        mStartCountDown = true;
        mTotalTime = leftTime;
        mLeftTime = leftTime;
        ShowCountDownTime(mTotalTime);
        ShowCountProgress(mTotalTime);
    }

    void Update()
    {
        if (mStartCountDown && mTotalTime > 0)
        {
            // Real time is divided by the server time scale for this total, so the countdown does
            // not follow Unity's timeScale.
            mLeftTime -= RealTime.deltaTime / GameApplication.GetServerTimeScale(mTotalTime);
            if (mLeftTime > 0)
            {
                // Rounding up keeps the label on the current whole second: 2.3 seconds left shows
                // "3".
                ShowCountDownTime(Mathf.CeilToInt(mLeftTime));
                ShowCountProgress(mLeftTime);
            }
            else
            {
                ShowCountDownTime(0);
                ShowCountProgress(0);
                // Clearing the flag before OnCountEnd keeps later frames from starting the end
                // tween a second time.
                mStartCountDown = false;
                OnCountEnd();
            }
        }
    }

    void OnCountEnd()
    {

        // The 0.3 second fade of the number must finish before the hint tween is started from its
        // finish callback.
        TweenFunc.Begin(gameObject, 0.3f,
            delegate(float factor, bool isFinished)
            {
                float transAlpha = Mathf.Lerp(1f, 0f, factor);
                countNum.alpha = transAlpha;
                if (isFinished)
                {
                    background.gameObject.SetActive(false);
                    startHint.gameObject.SetActive(true);
                    TweenFunc.Begin(startHint.gameObject, 1.0f, delegate(float f, bool finished)
                    {
                        float clampV;
                        // Maps the tween factor f onto a grow, hold and shrink curve. For example,
                        // f = 0.1 gives 0.4, f = 0.5 gives 1, and f = 0.9 gives 0.4. The sine then
                        // eases the scale toward 1.
                        if (f <= 0.25f)
                            clampV = f / 0.25f;
                        else if (f <= 0.75f)
                            clampV = 1;
                        else
                            clampV = (1.0f - f) / 0.25f;
                        float scale = Mathf.Sin(clampV * Mathf.PI / 2);
                        startHint.transform.localScale = scale * Vector3.one;
                        if (finished)
                        {
                            // Reset hides the whole object once the hint has shrunk back to zero.
                            Reset();
                        }
                    });
                }
            });
        
    }

    void ShowCountDownTime(int leftTime)
    {
        countNum.text = leftTime.ToString();
    }

    void ShowCountProgress(float leftTime)
    {
        
        // The fill is the fraction of the current second that is left. For example, 3.4 gives 0.4,
        // so the front ring empties once per second.
        countProgress.fillAmount = leftTime - Mathf.FloorToInt(leftTime);
        // Colours come from mLeftTime, not from the parameter. At 3.4 seconds left, the ceiling 4
        // gives green on the front ring and 3 gives yellow behind it. That makes the emptying ring
        // reveal the next second's colour.
        countProgress.color = GetColorByTime(Mathf.CeilToInt(mLeftTime) % 6);
        countProgress2.color = GetColorByTime((Mathf.CeilToInt(mLeftTime) - 1) % 6);
    }
    
    void Reset()
    {
        mTotalTime = 0;
        mLeftTime = 0;
        gameObject.SetActive(false);
        countNum.text = "0";
        countProgress.fillAmount = 1;
        startHint.gameObject.SetActive(false);
        startHint.transform.localScale = Vector3.zero;
        countNum.alpha = 1;
        background.gameObject.SetActive(true);
    }

    /// <summary>
    /// Values 5 to 1 map to white, green, yellow, RGB (1, 100/255, 0) and red. Every other value,
    /// including 0 and the -1 produced by the modulo at zero, falls back to white.
    /// </summary>
    Color GetColorByTime(int leftTime)
    {
        Color color = Color.white;
        switch (leftTime)
        {
            case 5:
                color = Color.white;
                break;
            case 4:
                color = Color.green;
                break;
            case 3:
                color = Color.yellow;
                break;
            case 2:
                color = new Color(1.0f, 100.0f/255, 0);
                break;
            case 1:
                color = Color.red;
                break;
        }
        return color;
    }
}
