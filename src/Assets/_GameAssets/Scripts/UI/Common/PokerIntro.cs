/*
 * Slides the children of a container in from one x position to another, one after the other. Start
 * records each child's start and end positions, keeping y and z, and places them at the start.
 * Show runs one tween over the whole duration and derives each child's staggered progress from its
 * factor; Close reverses it and hides the container after the same duration.
 */
using UnityEngine;

public class PokerIntro : MonoBehaviour
{

    public float duration = 2.0f;
    public float showInterval = 0.2f;

    public float fromX = -200;
    public float toX = 100;

    private BetterList<Transform> pokerTypes;
    public Transform pokersContainer;

    private Vector3[] fromPos;
    private Vector3[] toPos;

    private UITweener mShowTween;

    private void Start()
    {
        pokerTypes = new BetterList<Transform>();
        foreach (Transform child in pokersContainer.transform)
        {
            pokerTypes.Add(child);
        }
        // Each child keeps its own y and z; only x is replaced by fromX and toX.
        if(pokerTypes!=null && pokerTypes.size > 0)
        {
            int size = pokerTypes.size;
            fromPos = new Vector3[size];
            toPos = new Vector3[size];
            //逆序取值
            for (int i = size - 1; i >= 0; i--)
            {
                Vector3 pos = pokerTypes[i].localPosition;
                pos.x = fromX;
                fromPos[i] = pos;

                pos = pokerTypes[i].localPosition;
                pos.x = toX;
                toPos[i] = pos;
            }
        }
        Reset();
    }

    public void Show()
    {
        pokersContainer.gameObject.SetActive(true);

        int count = pokerTypes.size;
        if (count <= 0) return;

        // Both values are fractions of the tween. With duration 2, interval 0.2 and 5 children:
        // interval 0.1 and singleDuration 0.6, so the last child moves over factor 0 to 0.6 and
        // the first over 0.4 to 1.0.
        float interval = showInterval / duration;
        float singleDuration = (duration - (count - 1) * showInterval) / duration;

        mShowTween = TweenFunc.Begin(gameObject, duration, delegate (float factor, bool isFinished) {
            float subFactor = 0.0f;
            for (int i = count - 1; i >= 0; i--)
            {
                subFactor = Mathf.Clamp01((factor - (count - 1 - i) * interval) / singleDuration);
                pokerTypes[i].localPosition = Vector3.Lerp(fromPos[i], toPos[i], subFactor);
            }
        });
    }

    public void Close()
    {
        // Needs Show to have run first so mShowTween exists; the container is hidden only after
        // the reverse has had the full duration.
        mShowTween.Toggle();
        FrameDelayCall.AddTime(delegate {
            pokersContainer.gameObject.SetActive(false);
        },duration);
    }

    private void Reset()
    {
        int count = pokerTypes.size;
        for (int i = 0; i < count; i++)
        {
            pokerTypes[i].localPosition = fromPos[i];
        }
    }
}
