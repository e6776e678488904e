/*
 * Plays a full-screen comparison overlay: copies of the challenger's and opponents' avatars pop
 * out of their in-game widgets, fly into a VS layout, the winner's card effect knocks the loser
 * off screen, and the overlay fades out. StartCompAnim drives everything as a chain of callbacks,
 * from PreShowCompAvatar to ShowCompBegain, a short wait, ShowDefeatAnim and ShowCompFinish. Each
 * stage starts only when the tween before it reports completion. The stages share the source and
 * destination position arrays filled by Awake and StartCompAnim, and Reset hides the overlay again
 * at the end.
 */
using UnityEngine;

public class CompAnim : MonoBehaviour
{
    //compAnim
    public Transform vsIcon;
    public UITexture fromPlayer;
    public UILabel fromPlayerName;
    public UIGrid toPlayer;
    public UILabel toPlayerName;

    public CardEffect defeatEffect;

    public Transform vsBg;

    public MovingRays movingRays;

    public GameObject background;

    /// <summary>
    /// Passed to every player widget's ShowInComparing as the length of its comparing state.
    /// </summary>
    private float COMP_TOTAL_DURATION { get { return 2.7f; } }
    private const float COMP_SHOW_SCREEN = 0.5f;

    /// <summary>
    /// Duration given to the fly-in tween in ShowCompBegain; the same value is also used inside its
    /// factor maths to split avatar movement from the VS icon.
    /// </summary>
    private const float COMP_ANIM_STEP1_TIME = 0.7f;
    /// <summary>
    /// Gap, scheduled through FrameDelayCall.AddTime, between the end of the fly-in and the start
    /// of the defeat effect.
    /// </summary>
    private const float COMP_ANIM_COMP_WAIT = 0.5f;
    private const float COMP_ANIM_STEP_2_TIME = 1.5f;
    private const float COMP_ANIM_STEP_3_TIME = 0.5f;

    /// <summary>
    /// Src values are the real widgets' world positions, captured on each run; Dest values are
    /// where the overlay's own avatars sit in its layout.
    /// </summary>
    private Vector3 fromSrcPos, fromDestPos;
    private Vector3[] toSrcPos, toDestPos;
    /// <summary>
    /// One entry per child of the toPlayer grid; only the first toPlayersCount are used in a given
    /// run.
    /// </summary>
    private Transform[] toPlayers;
    private int toPlayersCount;

    private Material vsShowMaterial;
    private Material vsGoneMaterial;

    /// <summary>
    /// Nicknames grow from a fifth of their size to full size in ShowCompName.
    /// </summary>
    private Vector3 Name_Start_Scale = new Vector3(0.2f, 0.2f, 0.2f);
    private Vector3 Name_End_Scale = Vector3.one;

    void Awake()
    {
        // Read once, so the challenger's destination is wherever fromPlayer was placed in the
        // scene.
        fromDestPos = fromPlayer.transform.position;
        // The grid's child count fixes the array sizes and so caps how many opponents one
        // comparison can show.
        int count = toPlayer.transform.childCount;
        toPlayers = new Transform[count];
        toDestPos = new Vector3[count];
        toSrcPos = new Vector3[count];
        for (int i = 0; i < count; i++)
        {
            Transform playerTf = toPlayer.transform.GetChild(i);
            toPlayers[i] = playerTf;
        }

        // Reset puts the show material back after ShowCompFinish swaps in the gone material.
        vsShowMaterial = Resources.Load("Shader/Shine_Comp_VS") as Material;
        vsGoneMaterial = Resources.Load("Shader/CompVsGone_MAT") as Material;
    }

    public void StartCompAnim(InGamePlayerWidget fromP, InGamePlayerWidget[] toPs,
        bool result, VoidDelegate onFinished)
    {
        gameObject.SetActive(true);

        fromPlayer.mainTexture = fromP.playerInfoWidget.playerPic.mainTexture;
        fromSrcPos = fromP.transform.position;

        // toPs.Length must not exceed the grid's child count, or the indexing below throws
        // IndexOutOfRangeException.
        toPlayersCount = toPs.Length;
        for (int i = 0; i < toPlayersCount; i++)
        {
            Transform playerTf = toPlayers[i];
            toSrcPos[i] = toPs[i].transform.position;
            playerTf.GetComponent<UITexture>().mainTexture = toPs[i].playerInfoWidget.playerPic.mainTexture;
            playerTf.gameObject.SetActive(true);
        }
        // Only the used children are active when the grid repositions, so the layout is spaced for
        // exactly this many opponents.
        toPlayer.gameObject.SetActive(true);

        toPlayer.Reposition();
        for (int i = 0; i < toPlayersCount; i++)
        {
            Transform playerTf = toPlayers[i];
            // Positions after layout become fly-in targets; the children are then hidden until
            // PreShowCompAvatar shows them at their source positions.
            toDestPos[i] = playerTf.position;
            playerTf.gameObject.SetActive(false);
        }

        // The rest of the sequence runs only after both avatar tweens finish: rays, background,
        // names, then the fly-in, wait, defeat effect and fade-out.
        PreShowCompAvatar(fromP, toPs, () =>
        {
            movingRays.StartEmitRays();

            background.SetActive(true);
            fromP.ShowInComparing(COMP_TOTAL_DURATION);
            for (int i = 0; i < toPlayersCount; i++)
                toPs[i].ShowInComparing(COMP_TOTAL_DURATION);

            ShowCompName(fromP, toPs);

            ShowCompBegain(()=>
            {
                FrameDelayCall.AddTime(() =>
                {
                    ShowDefeatAnim(result, GetDefeatAnimCategory(fromP, toPs, result), () =>
                    {
                        ShowCompFinish(result, () =>
                        {
                            if (onFinished != null)
                                onFinished();

					        // Rays keep emitting until the whole chain ends, including during the
					        // caller's onFinished.
					        movingRays.StopEmit();
                        });
                    });
                }, COMP_ANIM_COMP_WAIT);
            });
        });

        // Starts immediately, while the first avatar tween is still running.
        InGameAudioHelper.PlayCompAudio();
    }

    public void StartCompAnim(InGamePlayerWidget fromP, InGamePlayerWidget toP,
        bool result,
        VoidDelegate onFinished)
    {
        // Wraps the single opponent in an array; one opponent also makes ShowCompName show its
        // nickname.
        StartCompAnim(fromP, new InGamePlayerWidget[] { toP }, result, onFinished);
    }

    /// <summary>
    /// Two chained 0.25-second tweens. The first shrinks the real widgets' pictures to half size.
    /// The second grows the overlay copies from half to full size at the same screen positions, so
    /// the copies seem to rise out of the widgets.
    /// </summary>
    private void PreShowCompAvatar(InGamePlayerWidget fromP, InGamePlayerWidget[] toPs,
        VoidDelegate onFinish)
    {
         Vector3 scale = new Vector3(0.5f, 0.5f, 0.5f);
         TweenFunc.Begin(gameObject, 0.25f, delegate(float factor, bool isFinished)
         {
             fromP.playerInfoWidget.playerPic.transform.localScale = Vector3.Lerp(Vector3.one, scale, factor);
             foreach (var player in toPs)
             {
                 player.playerInfoWidget.playerPic.transform.localScale = Vector3.Lerp(Vector3.one, scale, factor);
             }

             if (isFinished)
             {
                 TweenFunc.Begin(gameObject, 0.25f, delegate(float fac, bool finished)
                 {
                     fromPlayer.transform.localScale = Vector3.Lerp(scale, Vector3.one, fac);
                     // Set on every callback, so the copies stay at the source positions until
                     // ShowCompBegain moves them.
                     fromPlayer.transform.position = fromSrcPos;
                     fromPlayer.gameObject.SetActive(true);

                     for (int i = 0; i < toPlayersCount; i++)
                     {
                         toPlayers[i].position = toSrcPos[i];
                         toPlayers[i].gameObject.SetActive(true);
                         toPlayers[i].localScale = Vector3.Lerp(scale, Vector3.one, fac);
                     }

                     if (finished)
                     {
                         // Restores the real pictures, which otherwise stay at half size after the
                         // overlay closes.
                         fromP.playerInfoWidget.playerPic.transform.localScale = Vector3.one;
                         foreach (var player in toPs)
                         {
                             player.playerInfoWidget.playerPic.transform.localScale = Vector3.one;
                         }

                         if (onFinish != null)
                             onFinish();
                     }
                 });
             }
         });
    }

    /// <summary>
    /// The opponent's nickname is only filled and shown for a single opponent; with several, only
    /// the challenger's name appears.
    /// </summary>
    private void ShowCompName(InGamePlayerWidget fromP, InGamePlayerWidget[] toPs)
    {
        fromPlayerName.text = fromP.Player.nickname;
        fromPlayerName.gameObject.SetActive(true);

        if(toPs.Length == 1)
        {
            toPlayerName.text = toPs[0].Player.nickname;
            toPlayerName.gameObject.SetActive(true);
        }

        TweenFunc.Begin(fromPlayerName.gameObject, 0.2f, delegate (float factor, bool isFinished)
        {
            Vector3 scale = Vector3.Lerp(Name_Start_Scale, Name_End_Scale, factor);
            fromPlayerName.transform.localScale = scale;
            // Scaled even when it stays hidden, so it already has its full size the next time it
            // is shown.
            toPlayerName.transform.localScale = scale;
        });
    }

    /// <summary>
    /// Avatars fly from their sources to the layout on curved slerp paths, the VS background grows,
    /// and the VS icon drops from a huge scale to normal and then fades in.
    /// </summary>
    private void ShowCompBegain(VoidDelegate onFinish)
    {
        vsIcon.gameObject.SetActive(true);
        UIRect vsRect = vsIcon.GetComponent<UIRect>();
        bool isIphone4 = false;
        bool doVsAnim = !isIphone4;
        // Starts invisible; the tween below raises the alpha only at the very end.
        vsRect.alpha = (doVsAnim ? 0f : 1f);

        TweenFunc.Begin(gameObject, COMP_ANIM_STEP1_TIME, delegate(float factor, bool isFinished)
        {
            // The avatars arrive when factor reaches 0.7 (0.7 / 0.7 = 1) and stay clamped at their
            // targets after that.
            float newFactor = Mathf.Min(factor / COMP_ANIM_STEP1_TIME, 1f);

            if (!isIphone4)
            {
                fromPlayer.transform.position = Vector3.Slerp(fromSrcPos,
                    fromDestPos, newFactor);
            }
            else
            {
                fromPlayer.transform.position = Vector3.Lerp(fromSrcPos,
                    fromDestPos, newFactor);
            }

            for (int i = 0; i < toPlayersCount; i++)
            {
                if (!isIphone4)
                {
                    toPlayers[i].position = Vector3.Slerp(toSrcPos[i], toDestPos[i], newFactor);
                }
                else
                {
                    toPlayers[i].position = Vector3.Lerp(toSrcPos[i], toDestPos[i], newFactor);
                }
            }

            // The background reaches full size when factor reaches 0.3, e.g. factor 0.15 gives
            // half scale.
            newFactor = Mathf.Min(factor / 0.3f, 1f);
            vsBg.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, newFactor);

            // Zero until factor passes 0.7; at factor 0.85, newFactor is 0.5 and the icon scale
            // lerps from 100 to 50.5. The alpha stays 0 until newFactor passes 0.95, and 0.98
            // gives an alpha of 0.6.
            newFactor = Mathf.Max(0f, factor - COMP_ANIM_STEP1_TIME) / 0.3f;
            if (doVsAnim)
            {
                vsIcon.localScale = Vector3.Lerp(new Vector3(100f, 100f, 0f), Vector3.one, newFactor);
                vsRect.alpha = Mathf.Max(0f, newFactor - 0.95f) / 0.05f;
            }

            if (isFinished)
            {
                fromPlayer.gameObject.SetActive(true);
                toPlayer.gameObject.SetActive(true);
                if (onFinish != null)
                    onFinish();
            }
        });
    }

    /// <summary>
    /// The winner's legacy animation plays, and the card effect runs from winner to loser. When the
    /// effect finishes, the loser spins off screen and is then hidden and put back in place.
    /// </summary>
    private void ShowDefeatAnim(bool result, CardEffect.Category defeatAnimCat, VoidDelegate onFinish)
    {
        Transform winP, loseP;
        if (result)
        {
            winP = fromPlayer.transform;
            // When the challenger wins, the whole opponent grid is the loser and moves as one.
            loseP = toPlayer.transform;
        }
        else
        {
            loseP = fromPlayer.transform;
            winP = toPlayer.transform;
        }

        winP.animation.Play();
        // The ice effect starts at once; every other category starts after a 0.3 delay.
        if (defeatAnimCat == CardEffect.Category.CAT_ICE)
        {
            defeatEffect.ShowEffect(defeatAnimCat, winP, loseP);
            InGameAudioHelper.PlayCompEffectAudio();
        }
        else
        {
            FrameDelayCall.AddTime(() =>
            {
                defeatEffect.ShowEffect(defeatAnimCat, winP, loseP);
                InGameAudioHelper.PlayCompEffectAudio();
            }, 0.3f);
        }

        defeatEffect.onFinished = () =>
        {
            // Normalised to about (0.707, 0.707, 0) or (-0.707, 0.707, 0), so a winning challenger
            // sends the loser up and right, and a losing one up and left.
            Vector3 pieceRotateDir = (result ? new Vector3(1, 1, 0) : new Vector3(-1, 1, 0));
            pieceRotateDir = Vector3.Normalize(pieceRotateDir);
            // GameUtils.MoveBy computes the destination with a distance of 1000 along that
            // direction.
            Vector3 destPos = GameUtils.MoveBy(loseP.localPosition, pieceRotateDir, 1000f);
            Vector3 srcPos = loseP.localPosition;

            float rotation = 0f;
            TweenFunc.Begin(loseP.gameObject, 0.5f, delegate(float factor, bool isFinished)
            {
                loseP.localPosition = Vector3.Lerp(srcPos, destPos, factor);

                // Adds 30 degrees on every tween callback, so the spin speed depends on how often
                // the callback runs.
                rotation += 30f;
                loseP.localRotation = Quaternion.Euler(0f, 0f, rotation);
                if (isFinished)
                {
                    defeatEffect.gameObject.SetActive(false);
                    loseP.gameObject.SetActive(false);
                    // Restores local position and rotation so the next comparison starts from the
                    // original pose.
                    loseP.localPosition = srcPos;
                    loseP.localRotation = Common.Constants.Quaternion_zero;

                    if (onFinish != null)
                        onFinish();
                }
            });
        };
    }

    /// <summary>
    /// The effect type comes from the winner; when the challenger loses, toPs[0] is used, so toPs
    /// must not be empty.
    /// </summary>
    private CardEffect.Category GetDefeatAnimCategory(InGamePlayerWidget fromP, InGamePlayerWidget[] toPs, bool result)
    {
        int category = 0;
        if (result)
            category = fromP.Player.CompEffectType;
        else
            category = toPs[0].Player.CompEffectType;

        return (CardEffect.Category)category;
    }

    /// <summary>
    /// Over 0.5 seconds, fades the overlay's alpha to 0, slides the winner's avatars back to their
    /// source positions and lowers the music volume to 0. It then resets everything and restores
    /// the volume.
    /// </summary>
    private void ShowCompFinish(bool result, VoidDelegate onFinished)
    {
        // Uses this object's UIRect, or the first one found among its children if it has none.
        UIRect rect = GetComponent<UIRect>();
        if (!rect)
            rect = GetComponentInChildren<UIRect>();

        bool isIphone4 = false;
        bool doAlphaAnim = true;
        if (isIphone4)
            doAlphaAnim = false;
			
		// Saved so the volume can be put back once the fade ends.
		float originCompMosic = GameConfigs.GameSetting.MusicVolumn;
		
        vsIcon.GetComponent<UITexture>().material = vsGoneMaterial;
        // Gives the shader the time at which the gone material was applied.
        vsIcon.GetComponent<UITexture>().material.SetFloat("_BeginTime", Time.time);
        TweenFunc.Begin(rect.gameObject, 0.5f, delegate(float factor, bool isFinished)
        {
            if (isFinished)
            {
                // Reset deactivates the overlay first. Alpha is then restored to 1 so the next run
                // starts fully visible.
                Reset();
                rect.alpha = 1;
                if (onFinished != null)
                    onFinished();

				GameConfigs.GameSetting.MusicVolumn = originCompMosic;
				GameApplication.AudioController.PlayInGameBgAudio();
            }
            else
            {
                if (doAlphaAnim)
                    rect.alpha = Mathf.Lerp(1f, 0f, factor);

                if (result)
                {
                    if (!isIphone4)
                    {
                        fromPlayer.transform.position = Vector3.Slerp(fromDestPos, fromSrcPos, factor);
                    }
                    else
                    {
                        fromPlayer.transform.position = Vector3.Lerp(fromDestPos, fromSrcPos, factor);
                    }
                }
                else
                {
                    for (int i = 0; i < toPlayersCount; i++)
                    {
                        if (!isIphone4)
                        {
                            toPlayers[i].position = Vector3.Slerp(toDestPos[i], toSrcPos[i], factor);
                        }
                        else
                        {
                            toPlayers[i].position = Vector3.Lerp(toDestPos[i], toSrcPos[i], factor);
                        }
                    }
                }
				
				// Falls to 0 with factor, e.g. half the saved volume at factor 0.5.
				GameConfigs.GameSetting.MusicVolumn = Mathf.Lerp(originCompMosic, 0, factor);

            }

        });
    }

    /// <summary>
    /// Hides every overlay part and puts the show material back on the VS icon, undoing the
    /// material swap in ShowCompFinish.
    /// </summary>
    private void Reset()
    {
        gameObject.SetActive(false);
        fromPlayer.gameObject.SetActive(false);
        fromPlayerName.gameObject.SetActive(false);
        foreach (Transform player in toPlayers)
            player.gameObject.SetActive(false);
        toPlayerName.gameObject.SetActive(false);
        vsIcon.gameObject.SetActive(false);
        vsIcon.GetComponent<UITexture>().material = vsShowMaterial;
        background.SetActive(false);
    }
}
