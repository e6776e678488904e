/*
 * Runs a non-looping VS sprite animation that replays after a short delay once it ends. Hovering
 * pauses it, clicking raises OnChosse, and StopVsAnim fades the button out.
 */
using UnityEngine;

public class CompVsBtn : MonoBehaviour
{
    public UISprite sprite;
    public UISpriteAnimation anim;

    public VoidDelegate OnChosse;
    // Use this for initialization
    void Start()
    {
        anim.loop = false;
        anim.onFinished = (gObj) =>
        {
            // Resets the animation after a count of 5 passed to FrameDelayCall.Add, giving a pause
            // between plays.
            FrameDelayCall.Add(() =>
            {
                anim.Reset();
            }, 5);
        };

    }

    void OnHover(bool isOver)
    {
        if (isOver)
            anim.Pause();
        else
            anim.Resume();
    }

    public void StopVsAnim()
    {
        TweenAlpha.Begin(gameObject, 0.5f, 0f).SetOnFinished(() =>
        {
            gameObject.SetActive(false);
            // Sprite alpha is set back to 1 after hiding, so StartVsAnim shows it visible again.
            sprite.alpha = 1f;
        });
    }

    public void StartVsAnim()
    {
        anim.Reset();
        gameObject.SetActive(true);
    }

    void OnClick()
    {
        if (OnChosse != null)
            OnChosse();
    }
}
