/*
 * Scrolls this object on a loop from startPostion to endPosition and, on every tween update,
 * checks the text of its "content" child label. While that text is empty, NoticeBox flips a
 * SpriteBox to a y scale of -1 and briefly shows a tip label. When text returns, the tip is
 * removed, the box is scaled back to one and the object restarts at startPostion. TwScale and
 * TwScaleBack persist between calls, and each is cleared by the other branch's finish callback so
 * each tween starts only once.
 */
using UnityEngine;

public class AutoScrollingWidget : MonoBehaviour
{
    public enum Movement{
        Horizontal,
        Vertical
  	}
    
    public Movement movement;
	public Vector3 startPostion;
	public Vector3 endPosition;

    /// <summary>
    /// Seconds for one pass; with Loop style the lerp restarts from startPostion after each
    /// 10-second pass.
    /// </summary>
    private float singleRoundTime = 10;
    private GameObject NoticeLabelTip;
    private GameObject spriteBox;
    private TweenScale TwScale;
    private TweenScale TwScaleBack;

	// Use this for initialization
	void Start () {
        UILabel label = transform.FindChild("content").GetComponent<UILabel>();
        // The callback runs on every tween step, so NoticeBox is polled each frame with the
        // current label text rather than on text changes.
        UITweener tw = TweenFunc.Begin(gameObject, singleRoundTime, delegate(float factor, bool isFinished)
        {
            transform.localPosition = Vector3.Lerp(startPostion, endPosition, factor);
            NoticeBox(label.text);

            if (isFinished)
            {
                transform.localPosition = startPostion;
            }
        }
        );
        tw.style = UITweener.Style.Loop;
    }

    private void NoticeBox(string msg)
    {
        if (spriteBox == null)
        {
            // SpriteBox is looked up once, as a child of this object's grandparent, and cached.
            spriteBox = transform.parent.parent.transform.FindChild("SpriteBox").gameObject;
        }
        
        if (string.IsNullOrEmpty(msg))
        {
            if (TwScale == null)
            {
                TwScale = TweenScale.Begin(spriteBox, 1, new Vector3(1, -1, 1));
            }

            // The finish callback is attached while the box's y scale is still at or above 1,
            // which is before the flip tween has moved it.
            if (spriteBox.transform.localScale.y >= 1f)
            {
                TwScale.SetOnFinished(() => {
                    if (NoticeLabelTip == null)
                    {
                        NoticeLabelTip = GameObject.Instantiate(Resources.Load("Prefabs/TipLabel")) as GameObject;
                        NoticeLabelTip.transform.parent = transform.parent;
                        NoticeLabelTip.transform.localScale = new Vector3(1, 1, 1);
                        NoticeLabelTip.transform.localPosition = new Vector3(0, 0, 0);
                        NoticeLabelTip.GetComponent<UILabel>().text = Localization.Get("noticy_tips");
                    }

                    TweenAlpha twalphaNoticeLabel = NoticeLabelTip.AddComponent<TweenAlpha>();
                    twalphaNoticeLabel.style = UITweener.Style.Once;
                    twalphaNoticeLabel.from = 0f;
                    twalphaNoticeLabel.to = 1f;
                    twalphaNoticeLabel.duration = 1;

                    // The tip fades in over 1 second, starts fading out 5 seconds later, and is
                    // destroyed 1.1 seconds after that fade ends.
                    FrameDelayCall.AddTime(() =>
                    {
                        if (NoticeLabelTip != null)
                        {
                            TweenAlpha.Begin(NoticeLabelTip, 1f, 0f).SetOnFinished(() =>
                            {
                                GameObject.Destroy(NoticeLabelTip, 1.1f);
                                GameObject.Destroy(TwScale, 1.1f);
                                TwScaleBack = null;   
                            });
                        }

                    }, 5f);
                });
            }
        }
        else
        {
            if (NoticeLabelTip != null)
            {
                GameObject.Destroy(NoticeLabelTip);
            }

            // A y scale below 1 means the box is flipped or mid-flip. Clearing TwScale on finish
            // lets the next empty message start a fresh flip.
            if (spriteBox.transform.localScale.y < 1f)
            {
                if (TwScaleBack == null)
                {
                    TwScaleBack = TweenScale.Begin(spriteBox, 1, new Vector3(1, 1, 1));
                }

                TwScaleBack.SetOnFinished(() => { GameObject.Destroy(TwScaleBack, 1.1f); TwScale = null; transform.localPosition = startPostion; });
            }
        }
    }
}
