/*
 * Shows one decimal digit as a vertical strip of child labels that scrolls up or down to a
 * requested digit. Awake stacks the children by name, Start finds the enclosing panel's center in
 * local space, and ScrollTo picks the shorter way round the 0–9 cycle, then steps one digit at a
 * time through ScrollBy or ScrollBack, each step a tween in ScrollToNext or ScrollToPre. After
 * every step WrapContent moves any label that has left the span around the center to the other end
 * of the strip and rewrites its text, so the strip can cycle endlessly. While a scroll runs, new
 * targets are queued and only the newest is played afterward.
 */
using System;
using UnityEngine;

public class RollingDigit : MonoBehaviour
{
    /// <summary>
    /// Vertical spacing between labels; also the distance each step moves them and, times the label
    /// count, the height of the wrap span.
    /// </summary>
    public float itemSize;

    private UIPanel mPanel;
    /// <summary>
    /// Center of the parent panel in this object's local space; WrapContent measures each label's
    /// distance from its y.
    /// </summary>
    private Vector3 mCenter;

    public float scrollTime = 0.3f;

    private int cursor;

    [HideInInspector]
    public int weight = 1;
    /// <summary>
    /// Digit currently shown, kept in 0–9 by ScrollToNext and ScrollToPre.
    /// </summary>
    private int mCurDigit = 0;

    /// <summary>
    /// Set from the start of InternalScroll until its last step finishes; ScrollTo queues instead
    /// of starting while it is set.
    /// </summary>
    private bool mIsScrolling = false;

    public BetterList<Transform> digitLabels = new BetterList<Transform>();
    private BetterList<int> mScrollCmd = new BetterList<int>();

    void Awake()
    {
        ResetChildPosition();
    }

    void Start()
    {
        mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
        
        // Corners 0 and 2 are taken as opposite corners, so once converted to local space their
        // midpoint is the panel center.
        Vector3[] corners = mPanel.worldCorners;
        for (int i = 0; i < 4; i++)
        {
            Vector3 v = corners[i];
            v = transform.InverseTransformPoint(v);
            corners[i] = v;
        }
        mCenter = Vector3.Lerp(corners[0], corners[2], 0.5f);
        
         
    }
   
    /// <summary>
    /// Rebuilds digitLabels from the current children in name order and stacks them downward: child
    /// i sits at y = -i * itemSize, e.g. with itemSize 40 the third child is at -80.
    /// </summary>
    void ResetChildPosition()
    {
        digitLabels.Clear();
        for (int i = 0; i < transform.childCount; i++)
        {
            digitLabels.Add(transform.GetChild(i));
        }
        digitLabels.Sort(UIGrid.SortByName);
        for (int i = 0; i < digitLabels.size; i++)
        {
            digitLabels[i].localPosition = new Vector3(0, -i * itemSize, 0);
        }
    }

    public void Test()
    {
        // The int overload of Random.Range excludes its upper bound, so this picks 0 through 8.
        ScrollTo(UnityEngine.Random.Range(0, 9));
    }

    public void ScrollTo(int index)
    {

        if (mIsScrolling)
        {
            mScrollCmd.Add(index);
            return;
        }
        InternalScroll(index);
        
        mScrollCmd.Clear();
        
    }

    public void InternalScroll(int index)
    {
        mIsScrolling = true;
        
        // Forward counts upward with wrap past 9, backward counts downward with wrap past 0; e.g.
        // from 8 to 2 forward is 2 + 10 - 8 = 4 and backward is 8 - 2 = 6, so it scrolls forward 4
        // steps.
        int forwardSteps = index >= mCurDigit ? index - mCurDigit : index + 10 - mCurDigit;
        int backwardSteps = index >= mCurDigit ? mCurDigit + 10 - index : mCurDigit - index;
        // A target equal to the current digit gives zero forward steps, so nothing animates and
        // the flag is cleared at once.
        if(forwardSteps <= 0 || backwardSteps <= 0)
        {
            mIsScrolling = false;
            return;
        }
        // Ties go forward, e.g. a distance of 5 either way.
        if (forwardSteps <= backwardSteps)
        {
            ScrollBy(forwardSteps, scrollTime, delegate()
            {
                mIsScrolling = false;
                
                // Chaining here, after the flag is cleared, starts the next scroll from the digit
                // just reached.
                if(mScrollCmd.size > 0){
                    InternalScroll(mScrollCmd[mScrollCmd.size - 1]);
                    mScrollCmd.Clear();
                }
            });
        }
        else {
            ScrollBack(backwardSteps, scrollTime, delegate (){
                mIsScrolling = false;
                if(mScrollCmd.size > 0){
                    InternalScroll(mScrollCmd[mScrollCmd.size - 1]);
                    mScrollCmd.Clear();
                }
                
            });
        }
        
    }
    /// <summary>
    /// Plays step forward moves one after another, each started from the previous one's finish
    /// callback, and calls onFinish after the last, or at once when step is 0.
    /// </summary>
    private void ScrollBy(int step, float time, VoidDelegate onFinish)
    {
        if (step <= 0)
        {
            if(onFinish != null)
            {
                onFinish();
            }
            return;
        }

        if (time < 0f)
            time = 0f;

        // Remaining time is split evenly over the remaining steps and rounded to the "F" format's
        // default decimals; subtracting the rounded value lets the last step absorb rounding, e.g.
        // 0.3 over 3 steps gives 0.1, 0.1, then 0.1.
        float singleStepTime = float.Parse((time / step).ToString("F"));
        ScrollToNext(singleStepTime, 
            delegate ()
            {
                ScrollBy(step - 1, time - singleStepTime, onFinish);
            });
    }

    private void ScrollBack(int step, float time, VoidDelegate onFinish)
    {
        if (step <= 0)
        {
            if (onFinish != null)
            {
                onFinish();
            }
            return;
        }

        if (time < 0f)
            time = 0f;

        float singleStepTime = float.Parse((time / step).ToString("F"));
        ScrollToPre(singleStepTime,
            delegate ()
            {
                ScrollBack(step - 1, time - singleStepTime, onFinish);
            });
        
    }
    /// <summary>
    /// mCurDigit advances, wrapping 9 to 0, before the tween starts, then every label is moved up
    /// by itemSize.
    /// </summary>
    private void ScrollToNext(float time = 0.5f, VoidDelegate onFinish = null)
    {
        mCurDigit++;
        if (mCurDigit == 10)
        {
            mCurDigit = 0;
        }

        BetterList<Vector3> destPos = new BetterList<Vector3>();
        foreach (Transform item in digitLabels)
        {
            destPos.Add(GameUtils.MoveBy(item.localPosition, Vector3.up, itemSize));
        }
        TweenFunc.Begin(gameObject, time,
            delegate (float factor, bool isFinished)
            {
                for (int i = 0; i < digitLabels.size; i++)
                {
                    // Lerping from the current position rather than the start moves each label a
                    // share of the remaining gap per frame; it reaches destPos when factor is 1.
                    digitLabels[i].localPosition = Vector3.Lerp(digitLabels[i].localPosition, destPos[i], factor);
                }

                if (isFinished)
                {
                    WrapContent();
                    if (onFinish != null)
                    {
                        onFinish();
                    }
                }

            }
        );
    }

    /// <summary>
    /// Mirror of ScrollToNext: decrements with wrap 0 to 9 and moves labels down.
    /// </summary>
    private void ScrollToPre(float time = 0.5f, VoidDelegate onFinish = null)
    {
        mCurDigit--;
        if (mCurDigit < 0)
        {
            mCurDigit = 9;
        }

        BetterList<Vector3> destPos = new BetterList<Vector3>();
        foreach (Transform item in digitLabels)
        {
            destPos.Add(GameUtils.MoveBy(item.localPosition, Vector3.down, itemSize));
        };
        TweenFunc.Begin(gameObject, time,
            delegate (float factor, bool isFinished)
            {
                for (int i = 0; i < digitLabels.size; i++)
                {
                    digitLabels[i].localPosition = Vector3.Lerp(digitLabels[i].localPosition, destPos[i], factor);
                }
                if (isFinished)
                {
                    WrapContent();
                    if (onFinish != null)
                    {
                        onFinish();
                    }
                }
        }
        );
    }
    void WrapContent()
    {
        // Half the height of the whole strip; a label farther than this from the center is moved
        // by the full strip height to the opposite end.
        float extents = itemSize * digitLabels.size * 0.5f;

        for (int i = 0; i < digitLabels.size; ++i)
        {
            Transform t = digitLabels[i];
            float distance = t.localPosition.y - mCenter.y;

            // Fell below the span: moved to the top and its digit lowered.
            if (distance < -extents)
            {
                t.localPosition += new Vector3(0f, extents * 2f, 0f);
                distance = t.localPosition.y - mCenter.y;

                UpdateDigit(i, false);
            }
            else if (distance > extents)
            {
                // Rose above the span, as forward scrolling does: moved to the bottom and its
                // digit raised.
                t.localPosition -= new Vector3(0f, extents * 2f, 0f);
                distance = t.localPosition.y - mCenter.y;

                UpdateDigit(i, true);
            }
        }
    }
    /// <summary>
    /// Label text must parse as an integer. Increase adds 3 modulo 10, e.g. 8 becomes 1; decrease
    /// subtracts 3 and adds 10 if negative, e.g. 1 becomes 8.
    /// </summary>
    void UpdateDigit(int index, bool increase)
    {
        UILabel label = digitLabels[index].GetComponent<UILabel>();
        int curValue = int.Parse(label.text);
        if (increase)
        {
            label.text = ((curValue + 3)%10) + "";
        }
        else {
            curValue -= 3;
            curValue = curValue >= 0 ? curValue : curValue + 10;
            label.text = curValue.ToString();
        }
    }

    /// <summary>
    /// Returns to digit 0 with the children restacked and labeled 0, 1, 2, ... in name order.
    /// </summary>
    public void Reset(){
        mCurDigit = 0;
        weight = 0;
        ResetChildPosition();
        for (int i = 0; i < digitLabels.size; i++)
            digitLabels[i].GetComponent<UILabel>().text = i.ToString();
    }
}
