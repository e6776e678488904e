/*
 * Plays animation clips and a click sound for a UI widget. Start registers each assigned clip on
 * an Animation component under the clip's name and then plays onStart. The hover and click
 * handlers pass their clip to PlayEffectAnim, which starts it by that name.
 */
using UnityEngine;

public class ButtonEffect : MonoBehaviour
{
    public AnimationClip onStart;
    public AnimationClip onHover;
    public AnimationClip onClick;
    public AnimationClip onHoverOut;
    public AudioClip onClickAudio;

    private Animation anim;
    void Start()
    {
        anim = GetComponent<Animation>();
        // A component is added only in play mode, so outside it anim can stay null; PlayEffectAnim
        // checks for that.
        if (anim == null && Application.isPlaying)
        {
            anim = gameObject.AddComponent<Animation>();
        }
        AddClip(onStart);
        AddClip(onHover);
        AddClip(onHoverOut);
        AddClip(onClick);
        if (onStart != null)
        {
            PlayEffectAnim(onStart);
        }
    }

    void AddClip(AnimationClip clip)
    {
        if (clip == null)
        {
            return;
        }
        anim.AddClip(clip, clip.name);
    }

    void OnHover(bool isOver)
    {
        if (isOver)
        {
            PlayEffectAnim(onHover);
        }
        else
        {
            PlayEffectAnim(onHoverOut);
        }
    }

    void PlayEffectAnim(AnimationClip animationClip)
    {
        if (anim == null || animationClip == null)
        {
            return;
        }
        // Skips the call when the requested clip is already playing, so a repeated hover does not
        // restart it from its first frame.
        if (anim.isPlaying && anim.clip == animationClip)
            return;
        anim.clip = animationClip;
        anim.Play(animationClip.name);
    }

    void OnClick()
    {
        if (onClickAudio != null)
        {
            GameApplication.AudioController.PlayAudioEffect(onClickAudio, 1f);
        }
        if (onClick != null)
        {
            PlayEffectAnim(onClick);
        }
    }
}
