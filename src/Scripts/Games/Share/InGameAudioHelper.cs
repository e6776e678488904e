/*
 * Static shortcuts that play in-game sound effects by name through the application's audio
 * controller. The controller is looked up on every call rather than stored.
 */
using UnityEngine;

public class InGameAudioHelper
{
    static AudioManager audioManager
    {
        get
        {
            return GameApplication.AudioController;
        }
    }

    public static void PlayDispatchCardAudio()
    {
        audioManager.PlayAudioEffect("Dispatch_Card");
    }

    public static void PlayBetAudio()
    {
        audioManager.PlayAudioEffect("bet_jettons");
    }

    public static void PlayCallAudio(bool isMale)
    {
    }

    public static void PlayRaseCallAudio(bool isMale)
    {
    }

    public static void PlayCheckAudio(bool isMale)
    {
    }

    public static void PlayCompAudio(bool isMale)
    {
    }

    public static void PlayFoldAudio(bool isMale)
    {
    }

    public static void PlayAllInAudio()
    {
        audioManager.PlayAudioEffect("All-In");
    }

    public static void PlayOnMyTurnAudio()
    {
        audioManager.PlayAudioEffect("My_Turn");
    }

    public static void PlayGetMoneyAudio()
    {
        audioManager.PlayAudioEffect("Get_All_Money");
    }

    public static void PlayWinAudio()
    {
        audioManager.PlayAudioEffect("win_audio");
    }

    public static void PlayCompAudio()
    {
        // The clip is loaded from Resources on each call and passed as a clip, not as a name. The
        // cast gives null if the asset is missing or is not an AudioClip.
        AudioClip bgMusic = Resources.Load("Audio/Comp_Bg") as AudioClip;
        audioManager.PlayAudioEffect(bgMusic);
    }

    public static void PlayCompEffectAudio()
    {
        audioManager.PlayAudioEffect("comp_effect_bg");
    }
}
