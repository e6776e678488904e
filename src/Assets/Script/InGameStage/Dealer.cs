/*
 * Drives the dealer's side of a card-table screen: a chat/system board that clears itself,
 * per-round card dealing, a turn timer and highlight, ante and jackpot labels, and the all-in,
 * compare, win and jackpot-win animations. Most methods are single entry points called from
 * outside, and each runs its own tweens via TweenFunc or TweenPosition. Each one reports its end
 * through an optional VoidDelegate, so callers can chain steps. Awake publishes the instance
 * through the static onlyOne, and OnDestroy clears it. DispatchCard recurses once per card round,
 * and ShowWinner_getJackpot nests tweens to play its stages in sequence.
 */
using UnityEngine;

/// <summary>
/// Dealer UI (broadcat msg, chips, shuffle card, dispatch card, etc..)
/// </summary>
public class Dealer : MonoBehaviour {
    /// <summary>
    /// broadcast message font size
    /// </summary>
    private const int BROADCAST_MSG_FONT_SIZE = 20;

    /// <summary>
    /// Cached in Start from GameApplication.sInGameScreen; the shown methods do not read it.
    /// </summary>
    private InGameScreen _inGameScreen;
    private Transform _cachedTrans;

    // References:

    //Broadcast content
    public UILabel broadcaster;
    public UILabel bAnteLabel;    // base ante
    public UILabel mAnteLabel;    // max ante
    public UILabel potLimitLabel; // pot limit
    public UILabel tableName;
    //system board
    public TicketDigits anteCounter;
    public UILabel chipsCount;
    public UILabel flyChips;
    public UISprite chipsBG;
    public UILabel jackpotLabel;
    //dispatch card
    public Transform[] bezierAnchors;
    //all in notifier
    public Transform allinObj;
    public Transform iconAll;
    public Transform iconIn;
    //system board
    public UILabel boardContent;
    public UILabel msgPerson;
    public ShuffleAnim shuffleAnim;
    public GameObject spot;
    public GameTicker ticker;

    /// <summary>
    /// Static handle to the live instance, set in Awake and cleared to null in OnDestroy; code
    /// holding it must handle the null after the dealer is destroyed.
    /// </summary>
    public static Dealer onlyOne;
    public CompAnim compareAnim;
    public GameStartCountDown gameCountDown;

    public Transform winAnim;
    public Transform winPokerType;
    public Transform winJackPot;

    /// <summary>
    /// Groups the hint popup's object, its text label and the tween ShowActionHint creates at
    /// runtime; the tween is hidden in the inspector because it is only assigned by code.
    /// </summary>
    [System.Serializable]
    public class ActionHint
    {
        public GameObject gameObject;
        public UILabel content;

        [HideInInspector]
        public UITweener showTween;
    }

    public ActionHint actionHint;

    //record
    public PokerRecorder pokerRecorder;

    /// <summary>
    /// Total time for dealing all three cards; DispatchCard gives each round a third of it, so the
    /// default 3.0 allows 1.0 per round before the player-count adjustment.
    /// </summary>
    public float sendingTotleTime = 3.0f;
    /// <summary>
    /// Delay between successive players' cards in one round, turned into a fraction of the round's
    /// tween time in DispatchCard.
    /// </summary>
    public float sendingInterval = 0.15f;

    /// <summary>
    /// Resting local positions of the "All" and "In" icons; ShowAllinNotifier slides the icons to
    /// these and puts them back here when it ends, because the next call measures its off-screen
    /// start from the icons' current positions.
    /// </summary>
    private Vector3 orginPos_All = new Vector3(-60, 0, 0);
    private Vector3 orginPos_In = new Vector3(100, 0, 0);
    /// <summary>
    /// Starting scale of the all-in notifier, squashed on x only so it opens out sideways.
    /// </summary>
    private Vector3 startScale = new Vector3(0.3f, 1, 1);


    void Awake()
    {
        onlyOne = this;
    }

    void Start()
    {
        _inGameScreen = GameApplication.sInGameScreen;
        _cachedTrans = transform;

        InitSysBoard();
    }

    void OnDestroy()
    {
        onlyOne = null;
    }

    /// <summary>
    /// Inits the system board.
    /// </summary>
    private void InitSysBoard()
    {
        // Both labels are cleared, which leaves the board blank until the next UpdateBoard.
        msgPerson.text = string.Empty;
        boardContent.text = string.Empty;
    }

    /// <summary>
    /// Updates the board.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="msg">Message.</param>
    /// <param name="fromUser">From user.</param>
    public void UpdateBoard(int type, string msg, string fromUser)
    {
        // Cancels any pending restore so only one timer is live; each new message gets a full 20
        // seconds instead of being cut short by an earlier message's timer.
        CancelInvoke("RestoreBoardMsg");
        // Server messages show no sender, user messages show "name:" before the text; any other
        // type leaves the board unchanged but still restarts the 20-second clear timer.
        if (type == (int)SpeakerChat.TYPE.SERVER)
        {
            msgPerson.text = string.Empty;
            boardContent.text = msg;
        }
        else if (type == (int)SpeakerChat.TYPE.USER)
        {
            msgPerson.text = fromUser + ":";
            boardContent.text = msg;
        }

        Invoke("RestoreBoardMsg", 20f);
    }

    public void RestoreBoardMsg()
    {
        // Also cancels the timer, so calling this directly does not leave a second clear pending.
        CancelInvoke("RestoreBoardMsg");
        InitSysBoard();
    }

    /// <summary>
    /// do shuffle card
    /// </summary>
    /// <param name="onFinished"></param>
    public void DoShuffle(VoidDelegate onFinished = null)
    {
        shuffleAnim.StartShuffle(onFinished);
    }

    /// <summary>
    ///dispatch card
    /// </summary>
    /// <param name="players"></param>
    /// <param name="onFinished"></param>
    public void DispatchCard(InGamePlayerWidget[] players, VoidDelegate onFinished)
    {
        // A null or empty array logs an error and returns without calling onFinished, so a caller
        // waiting on the callback never gets it.
        if (players == null || players.Length <= 0)
        {
            Log.Error("No Player to Dispatch Card.");
            return;
        }

        Log.RichDebug("DispatchCard:" + players.Length);

        // Starts at round 0; the private overload runs rounds 0, 1 and 2 in turn, and only after
        // the last one does the deck collapse and the caller's callback run.
        DispatchCard(0, players, () =>
        {
            shuffleAnim.Collapsing();
            if (onFinished != null)
            {
                onFinished();
            }
        });
    }

    /// <summary>
    /// Deals one round (card slot index) to every player, then calls itself with index + 1 when its
    /// tween ends; an index outside 0..2 ends the chain by calling onFinished, so three cards go to
    /// each player.
    /// </summary>
    private void DispatchCard(int index, InGamePlayerWidget[] players, VoidDelegate onFinished)
    {
        if (index < 0 || index > 2)
        {
            if (onFinished != null)
            {
                onFinished();
            }
            return;
        }

        int count = players.Length;

        // Each of the three rounds gets a third of the total time.
        float sendingTime = sendingTotleTime / 3;//每个人的动画时间

        // Round duration shaped as a downward parabola in the player count, peaking at count 5.
        // With sendingTime 1.0: 5 players give 1.0 and 2 players give 1 - 9/25 = 0.64.
        float finalTotleTime = ((-1f) * (sendingTime / 25f) * (count - 5) * (count - 5) + sendingTime);

        // The per-player stagger as a share of the round. With 5 players and a 1.0 round: 0.15 /
        // 1.0 = 0.15.
        float intervalPer = sendingInterval / finalTotleTime;//发牌间隔百分比

        // Share of the round each card spends flying, chosen so the last card lands exactly at the
        // end. With 5 players: 1 - 4 * 0.15 = 0.4, so card 4 starts at 0.6 and reaches 1 at factor
        // 1.0.
        float percent = 1f - (count - 1) * intervalPer;

        // Bit set of per-player progress, starting with no bits set: bit c marks card c as
        // delivered and bit 16 + c marks its sound as played.
        int finishFlag = int.Parse("".PadLeft(count, '0'));

        float delta = 0;

        // Takes one card per player from the shuffle pile up front and remembers where each
        // started, as the start point of its curve.
        Transform[] cachedCards = new Transform[count];
        Vector3[] startPos = new Vector3[count];
        for (int c = 0; c < count; ++c)
        {
            cachedCards[c] = shuffleAnim.PopCards().transform;
            startPos[c] = cachedCards[c].position;
        }

        TweenFunc.Begin(gameObject, finalTotleTime, (factor, isFinished) =>
        {
            // delta adds up the elapsed frame time; nothing in the shown code reads it.
            delta += RealTime.deltaTime;

            for (int c = 0; c < count; ++c)
            {
                // Local progress of card c: the overall factor is held back by c staggers and
                // stretched by percent. With 5 players at factor 0.75, card 2 has (0.75 - 0.30) /
                // 0.4 = 1.125 and lands, while card 4 has 0.15 / 0.4 = 0.375.
                float f = Mathf.Max(factor - c * intervalPer, 0) / percent;

                int flag = 1 << c;
                int tempF = 1 << (16 + c);

                // The deal sound plays once per card, on the first frame it starts moving, and is
                // delayed a further 0.03 s per player index so the sounds spread out.
                if (f > 0 && (finishFlag & tempF) <= 0)
                {
                    FrameDelayCall.AddTime(() => { InGameAudioHelper.PlayDispatchCardAudio(); }, 0.03f * c);

                    finishFlag |= tempF;
                }

                // Skips cards that have already landed and been destroyed, because the loop still
                // visits them on every later frame.
                if ((finishFlag & flag) > 0)
                {
                    continue;
                }

                InGamePlayerWidget widget = players[c];

                Vector3 tarPos = widget.cardsSet.normalCards.cardsArray[index].transform.position;

                // The local user's first card flies to the player widget itself instead of to the
                // first card slot.
                if (widget.IsLocalUser && index == 0)
                {
                    tarPos = widget.transform.position;
                }

                Transform card = cachedCards[c];

                card.gameObject.SetActive(true);

                Transform Anchor = null;

                // The seat index maps the player's table seat to a local seat, which picks one of
                // the curve anchors. Without the notifier there is no anchor, and the card only
                // rotates and does not move.
                if (GameApplication.sInGameNotifier != null)
                {
                    Anchor = bezierAnchors[GameApplication.sInGameNotifier.GetPlayerLocalSeat(widget.Player.seat)];
                }
                if (Anchor != null)
                {
                    // Quadratic Bezier: the start point at f 0, pulled toward the seat's anchor,
                    // ending on the target at f 1. At f 0.5 the card sits at 0.25 start + 0.5
                    // anchor + 0.25 target.
                    card.position = (1 - f) * (1 - f) * startPos[c] + 2 * f * (1 - f) * Anchor.position +
                        f * f * tarPos;
                }

                card.localRotation = Quaternion.Lerp(card.localRotation, Quaternion.Euler(0, 0, 0), f);

                // Once its curve is done, the card is handed to the widget as card index, then
                // destroyed, and its delivered bit is set so later frames skip it.
                if (f >= 1)
                {
                    widget.OnAcceptCard(index);

                    card.gameObject.SetActive(false);
                    DestroyImmediate(card.gameObject);

                    finishFlag |= flag;
                }
            }

            // Starts the next round only when this round's tween ends; by then the stagger math
            // has brought every card to f 1.
            if (isFinished)
            {
                DispatchCard(index + 1, players, onFinished);
            }
        });
    }

    #region Extern Api

    /// <summary>
    /// Moves the turn ticker under the current player's transform at zero offset, starts its
    /// countdown and grows the spotlight. On timeout the highlight is cleared first, and then
    /// onTimeOut runs.
    /// </summary>
    public void HighLightAndWaitCurTurn(Transform curPlayer, float waitTime, VoidDelegate onTimeOut)
    {
        ticker.transform.parent = curPlayer;
        ticker.transform.localPosition = Vector3.zero;

        // Scales the wait by the factor GameApplication returns for it.
        waitTime *= GameApplication.GetServerTimeScale(waitTime);

        if (ticker != null)
        {
            ticker.StartTicker(waitTime, () =>
            {
                ClearHighlight();

                if (onTimeOut != null)
                {
                    onTimeOut();
                }
            });
        }

        TweenScale.Begin(spot, 0.5f, Vector3.one);

        ticker.gameObject.SetActive(true);
    }

    public void ClearHighlight()
    {
        // Undoes HighLightAndWaitCurTurn: the spotlight shrinks to a tenth, and the ticker goes
        // back under the dealer, hidden and reset. It can be called early, before the ticker times
        // out.
        Debug.LogError("_____清除灯光——————————：");

        TweenScale.Begin(spot, 0.5f, new Vector3(0.1f, 0.1f, 0.1f));

        ticker.transform.parent = transform;
        ticker.transform.localPosition = Vector3.zero;

        ticker.gameObject.SetActive(false);

        if (ticker != null)
        {
            ticker.Reset();
        }
    }

    /// <summary>
    /// Labels use the "#,###" custom format, so 1234567 shows with group separators as 1,234,567,
    /// and a value of 0 formats to an empty label.
    /// </summary>
    public void SetupTableInfo(long baseAnte, long maxAnte, long potMaxAnte)
    {
        bAnteLabel.text = baseAnte.ToString("#,###");
        // The max ante is shown doubled, so a maxAnte of 500 displays as 1,000.
        mAnteLabel.text = (maxAnte * 2).ToString("#,###");
        potLimitLabel.text = potMaxAnte.ToString("#,###");
    }

    public void SetupJackpotPoolValue(long jackpoolValue)
    {
        // A zero pool hides the label; any other value, negative included, shows it formatted.
        if (jackpoolValue != 0)
        {
            jackpotLabel.gameObject.SetActive(true);

            jackpotLabel.text = jackpoolValue.ToString("#,###");
        }
        else
        {
            jackpotLabel.gameObject.SetActive(false);
        }
    }

    public void StartGameCountDown(int leftTime)
    {
        gameCountDown.StartCountDown(leftTime);
    }

    #endregion

    public void BroadcastGameMessage(string msg)
    {
        // Shows the message at the fixed font size and disables any tween on the label so it stays
        // visible. The hide is scheduled with a delay of 1 via FrameDelayCall, and repeated calls
        // each schedule their own hide.
        broadcaster.gameObject.SetActive(true);
        broadcaster.fontSize = BROADCAST_MSG_FONT_SIZE;
        broadcaster.text = msg;

        UITweener tween = broadcaster.GetComponent<UITweener>();
        if (tween != null)
        {
            tween.enabled = false;
        }

        FrameDelayCall.AddTime(() =>
        {
            broadcaster.gameObject.SetActive(false);
        }, 1);
    }

    public void NewUpdateTableAntes(long ante, float delay = 0)
    {
        // Applies after the given delay and sizes the badge to the digit count. For ante 1234 (4
        // characters) the background width is 44 + 3 * 10 = 74 and the counter's parent moves to x
        // = 40 - 3 * 5 = 25. A minus sign counts as a character.
        FrameDelayCall.AddTime(() =>
        {
            chipsCount.text = ante.ToString();
            SetTableantesState(true);
            chipsBG.width = 44 + (ante.ToString().Length - 1) * 10;
            Vector3 pos = anteCounter.transform.parent.localPosition;
            pos.x = 40 - (ante.ToString().Length - 1) * 5;
            anteCounter.transform.parent.localPosition = pos;
        }, delay);
    }

    public void SetTableantesState(bool state)
    {
        anteCounter.transform.parent.gameObject.SetActive(state);
    }

    //for animations
    public void TotalChipsFly(InGamePlayerWidget winPlayer)
    {
        Debug.LogError("__________fly______________");
        // A copy of the pot label starts where the pot count is, and its target is the winner's
        // gold label moved into the local space of chipsCount's parent, which is the space
        // TweenPosition animates in. When it arrives the copy is blanked and hidden.
        flyChips.transform.localPosition = chipsCount.transform.localPosition;
        flyChips.gameObject.SetActive(true);
        flyChips.text = chipsCount.text;

        Vector3 tarPos = chipsCount.transform.parent.worldToLocalMatrix
            .MultiplyPoint(winPlayer.playerInfoWidget.playerGolds.transform.position);

        TweenPosition.Begin(flyChips.gameObject, 0.3f, tarPos).SetOnFinished(() =>
        {
            flyChips.text = string.Empty;
            flyChips.gameObject.SetActive(false);
        });
    }

    public void ShowAllinNotifier(VoidDelegate onFinish)
    {
        allinObj.gameObject.SetActive(true);

        // The alpha fade runs only when the object has a UIRect; otherwise only scale and icon
        // movement are animated.
        UIRect rect = allinObj.GetComponent<UIRect>();
        bool canAlphaAnim = (rect != null) ? true : false;


        float startAlpha = 0.0f;

        // The icons start 2000 units off to the left ("All") and right ("In") of where they are
        // now, and slide toward their resting positions.
        Vector3 startPos_All = GameUtils.MoveBy(iconAll.localPosition, Vector3.left, 2000);
        Vector3 startPos_In = GameUtils.MoveBy(iconIn.localPosition, Vector3.right, 2000);

        allinObj.localScale = startScale;

        if (canAlphaAnim)
        {
            rect.alpha = startAlpha;
        }

        // Tells the two ends of the tween apart: the first finish is the forward play, and the
        // second comes after Toggle plays it backwards.
        bool show = true;

        UITweener tweener = null;
        // tweener is assigned before the callback can run, so the delayed Toggle inside it refers
        // to this tween.
        tweener = TweenFunc.Begin(allinObj.gameObject, 0.5f, (factor, isFinished) =>
        {
            allinObj.localScale = Vector3.Lerp(startScale, Vector3.one, factor);
            if (canAlphaAnim)
            {
                rect.alpha = Mathf.Lerp(startAlpha, 1, factor);
            }

            iconAll.localPosition = Vector3.Lerp(startPos_All, orginPos_All, factor);
            iconIn.localPosition = Vector3.Lerp(startPos_In, orginPos_In, factor);

            if (isFinished)
            {
                // After the forward play the pose is snapped to its end, held for 0.5, then Toggle
                // reverses the tween so the icons slide back out and the notifier shrinks.
                if (show)
                {
                    show = false;
                    iconAll.localPosition = orginPos_All;
                    iconIn.localPosition = orginPos_In;
                    if (canAlphaAnim)
                    {
                        rect.alpha = 1;
                    }

                    FrameDelayCall.AddTime(
                        () => { tweener.Toggle(); }, 0.5f);
                }
                else
                {
                    // After the reverse play every value is reset to its resting state before
                    // hiding, so the next call starts from the same positions and scale; only then
                    // does onFinish run.
                    iconAll.localPosition = orginPos_All;
                    iconIn.localPosition = orginPos_In;
                    if (canAlphaAnim)
                    {
                        rect.alpha = 1;
                    }
                    allinObj.localScale = Vector3.one;
                    allinObj.gameObject.SetActive(false);

                    if (onFinish != null)
                    {
                        onFinish();
                    }
                }
            }
        });

        InGameAudioHelper.PlayAllInAudio();
    }

    /// <summary>
    /// Single-opponent comparison, handed on to the compare animation component along with the
    /// result and callback.
    /// </summary>
    public void ShowCompAnim(InGamePlayerWidget fromPlayer, InGamePlayerWidget toPlayer, bool result, VoidDelegate onFinished)
    {
        compareAnim.StartCompAnim(fromPlayer, toPlayer, result, onFinished);
    }

    /// <summary>
    /// Same as above, against several opponents at once.
    /// </summary>
    public void ShowCompAnim(InGamePlayerWidget fromPlayer, InGamePlayerWidget[] toPlayers, bool result, VoidDelegate onFinished)
    {
        compareAnim.StartCompAnim(fromPlayer, toPlayers, result, onFinished);
    }

    public void ShowWinner(InGamePlayerWidget winner, long num, VoidDelegate onFinished = null)
    {
        Assertor.Assert(winAnim != null);

        Debug.LogError("winner___:" + winner.transform.position +
         "_____winner.nickname:" + winner.Player.nickname +
         "___pos:" + winner.Player.seat);

        Debug.LogError("________gameOVER_33__:" + System.DateTime.Now + "    " + System.DateTime.Now.Millisecond);
        winAnim.position = winner.transform.position;
        winAnim.gameObject.SetActive(true);

        // A poker-type banner appears only when the hand has a type. Its texture name is the type
        // number padded to two digits, so type 3 loads "win_poker_type_03", with "_simple"
        // appended for the ZH_CN language.
        var type = winner.cardsSet.PokerType;
        if (type != CardsWidget.PokerTypes.TYPE_NONE)
        {
            UITexture pokerType = winPokerType.GetComponent<UITexture>();
            Vector3 srcScale = new Vector3(0.2f, 0.2f, 0.2f);

            string str = "win_poker_type_" + ((int)type).ToString().PadLeft(2, '0');
            if (Common.Language.ZH_CN.Equals(Localization.language))
            {
                str += "_simple";
            }

                pokerType.mainTexture = Resources.Load("Texture/win_pokers/" + str) as Texture;
            pokerType.SetDimensions(pokerType.mainTexture.width, pokerType.mainTexture.height);

            Vector3 destPos = winPokerType.position;
            pokerType.alpha = 0;
            winPokerType.gameObject.SetActive(true);
            // The banner pops out of the winner's position to its placed position over 0.5, fading
            // in and growing from 0.2 to full scale.
            TweenFunc.Begin(winPokerType.gameObject, 0.5f, (factor, isFinished) =>
            {
                pokerType.alpha = Mathf.Lerp(0, 1.0f, factor);
                winPokerType.localScale = Vector3.Lerp(srcScale, Vector3.one, factor);
                winPokerType.position = Vector3.Lerp(winner.transform.position, destPos, factor);
            });
        }

        Transform light = winAnim.FindChild("Inner_light");
        Transform light2 = winAnim.FindChild("Outer_light");

        Transform winNum = winAnim.FindChild("Win_Num");

        UILabel numLabel = winNum.GetComponent<UILabel>();
        numLabel.text = "+" + num;

        Vector3 originPos = winNum.localPosition;
        // The win amount rises 200 units from its resting spot while it fades out over the main
        // tween.
        Vector3 targetPos = GameUtils.MoveBy(originPos, Vector3.up, 200);

        //先动画变大点
        TweenFunc.Begin(light.gameObject, 2.5f, (factor, isFinished) =>
        {
            if (isFinished)
            {
                // On finish, the number's position and alpha are put back for the next win, the
                // banner shrinks for 0.3 and hides, and onFinished runs at once without waiting
                // for that shrink.
                winAnim.gameObject.SetActive(false);
                winNum.localPosition = originPos;
                numLabel.alpha = 1;

                if (type != CardsWidget.PokerTypes.TYPE_NONE)
                {
                    TweenFunc.Begin(winPokerType.gameObject, 0.3f, (f, finished) =>
                    {
                        if (finished)
                        {
                            winPokerType.gameObject.SetActive(false);
                        }
                        else
                        {
                            winPokerType.localScale = Vector3.Lerp(Vector3.one, new Vector3(0.1f, 0.1f, 1), f);
                        }
                    });
                }
                if (onFinished != null)
                {
                    onFinished.Invoke();
                }
            }
            else
            {
                float parCos = 0.25f; // 均匀变化的半周期角度范围            
                // Pulse scale for the inner light: cos(2π·f + π)·0.25 + 0.75 gives 0.5 at f 0, 1.0
                // at f 0.5 and 0.5 again at f 1. The outer light follows at para/5 + 0.9, ranging
                // 1.0 to 1.1, and both turn through 180 degrees.
                float para = Mathf.Cos(factor * 1 * (2) * Mathf.PI + Mathf.PI) * parCos + (0.5f - (-1) * parCos);
                light.localScale = new Vector3(para, para, 1.0f);
                float parForOut = para / 5 + 0.9f;
                light2.localScale = new Vector3(parForOut, parForOut, 1.0f);
                float deg = 180.0f * factor;
                light.localRotation = Quaternion.Euler(0, 0, deg);
                light2.localRotation = Quaternion.Euler(0, 0, deg);


                winNum.localPosition = Vector3.Lerp(originPos, targetPos, factor);
                numLabel.alpha = Mathf.Lerp(1, 0, factor);
            }
        });

        InGameAudioHelper.PlayWinAudio();
    }

    public void ShowWinner_getJackpot(InGamePlayerWidget winner, long num, long jackpot_num, VoidDelegate onFinished = null)
    {
        Assertor.Assert(winAnim != null);

        Debug.LogError("winner___:" + winner.transform.position +
    "_____winner.nickname:" + winner.Player.nickname +
    "___pos:" + winner.Player.seat);

        Debug.LogError("________gameOVER_33__:" + System.DateTime.Now + "    " + System.DateTime.Now.Millisecond);
        winAnim.position = winner.transform.position;
        winAnim.gameObject.SetActive(true);
        winJackPot.gameObject.SetActive(true);

        // Cleared here and set back to true when the jackpot number first appears, 0.5 later.
        JackpotPercentAnimation.onlyOne.result = false;

        var type = winner.cardsSet.PokerType;
        UITexture pokerType = winPokerType.GetComponent<UITexture>();
        Vector3 srcScale = new Vector3(0.2f, 0.2f, 0.2f);
        // The jackpot win always shows the fixed "bingo" banner, whatever the hand type.
        pokerType.mainTexture = Resources.Load("Texture/win_pokers/" + "win_poker_type_bingo") as Texture;
        pokerType.SetDimensions(pokerType.mainTexture.width, pokerType.mainTexture.height);

        Vector3 destPos = winPokerType.position;
        pokerType.alpha = 0;
        winPokerType.gameObject.SetActive(true);
        TweenFunc.Begin(winPokerType.gameObject, 0.5f, (factor, isFinished) =>
        {
            pokerType.alpha = Mathf.Lerp(0, 1.0f, factor);
            winPokerType.localScale = Vector3.Lerp(srcScale, Vector3.one, factor);
            winPokerType.position = Vector3.Lerp(winner.transform.position, destPos, factor);
        });

        Transform jackpotNum = winJackPot.FindChild("Jackpot_num");
        Transform JackpotMiddlePos = winJackPot.FindChild("JackpotMiddlePos");

        UILabel jackpotnumLabel = jackpotNum.GetComponent<UILabel>();

        Vector3 jackpot_orginPos = jackpotNum.position;
        Vector3 jackpot_middlePos = JackpotMiddlePos.position;
        Vector3 jackpot_targetPos = winner.playerInfoWidget.playerGolds.transform.position;
        Vector3 jackpot_orginScale = new Vector3(0.2f, 0.2f, 0);
        Vector3 jackpot_targetScale = new Vector3(1f * 1.5f, 1f * 1.5f, 0);
        // Share of the pool won, taken before the pool is reduced: 500 won from a 2000 pool gives
        // 0.25.
        double jott_percent = (double)jackpot_num / (double)InGameScreen.jackPotValue;

        Debug.LogError("___________________$:Zhongjiang : " + jackpot_num);
        Debug.LogError("___________________$:Jackpool : " + InGameScreen.jackPotValue);
        Debug.LogError("________________#:jott_percent : " + jott_percent);
        Debug.LogError("________________@: jackpot_targetPos" + winner.transform.position);
        // Chained tweens of 0.5 each: wait, then the jackpot number grows from 0.2 to 1.5 while
        // moving to the middle marker, holds, then shrinks into the winner's gold label. The pool
        // is reduced when the number appears, and the pool label is refreshed only at the very
        // end.
        TweenFunc.Begin(winJackPot.gameObject, 0.5f, (factor, isFinished) =>
         {
             if (isFinished)
             {
                 JackpotPercentAnimation.onlyOne.result = true;
                 JackpotPercentAnimation.onlyOne.setupPercent(jott_percent);
                 InGameScreen.jackPotValue -= jackpot_num;
                 Debug.LogError("_________Later JackPool : " + InGameScreen.jackPotValue);
                 jackpotnumLabel.text = "+" + jackpot_num;
                 TweenFunc.Begin(jackpotNum.gameObject, 0.5f, (f, finished) =>
                 {
                     jackpotNum.localScale = Vector3.Lerp(jackpot_orginScale, jackpot_targetScale, f);
                     jackpotNum.position = Vector3.Lerp(jackpot_orginPos, jackpot_middlePos, f);
                     if (finished)
                     {
                         // This middle tween changes nothing; it only keeps the number at the
                         // middle marker for 0.5 before the final move.
                         TweenFunc.Begin(jackpotNum.gameObject, 0.5f, (f1, finished1) =>
                         {
                             if (finished1)
                             {
                                 TweenFunc.Begin(jackpotNum.gameObject, 0.5f, (f2, finished2) =>
                                 {
                                     jackpotNum.position = Vector3.Lerp(jackpot_middlePos, jackpot_targetPos, f2);
                                     jackpotNum.localScale = Vector3.Lerp(jackpot_targetScale, jackpot_orginScale, f2);
                                     if (finished2)
                                     {
                                         SetupJackpotPoolValue(InGameScreen.jackPotValue);
                                         jackpotNum.position = jackpot_orginPos;
                                         // Sets the label to a single space so the number is blank
                                         // until the next jackpot.
                                         jackpotnumLabel.text = " ";
                                     }
                                 });
                             }
                         });
                     }
                 }
                );
             }
         });


        Transform light = winAnim.FindChild("Inner_light");
        Transform light2 = winAnim.FindChild("Outer_light");

        Transform border = winAnim.FindChild("border");


        Transform winNum = winAnim.FindChild("Win_Num");

        UILabel numLabel = winNum.GetComponent<UILabel>();
        numLabel.text = "+" + num;

        Vector3 originPos = winNum.localPosition;
        Vector3 targetPos = GameUtils.MoveBy(originPos, Vector3.up, 200);

        //先动画变大点
        TweenFunc.Begin(light.gameObject, 3, (factor, isFinished) =>
        {
            if (isFinished)
            {
                winAnim.gameObject.SetActive(false);
                winNum.localPosition = originPos;
                numLabel.alpha = 1;
                light.GetComponent<UISprite>().depth = -7;
                light2.GetComponent<UISprite>().depth = -7;
                border.GetComponent<UISprite>().depth = 0;
                winner.playerInfoWidget.playerPic.depth = 11;

                winner.playerInfoWidget.playerName.GetComponent<UILabel>().depth = 30;
                winner.playerInfoWidget.playerGolds.GetComponent<UILabel>().depth = 30;

                // Shrinks the banner, then hides it and the whole jackpot group; onFinished runs
                // right away instead of after this shrink.
                TweenFunc.Begin(winPokerType.gameObject, 0.3f, (f, finished) =>
                {
                    if (finished)
                    {
                        winPokerType.gameObject.SetActive(false);
                        winJackPot.gameObject.SetActive(false);
                    }
                    else
                    {
                        winPokerType.localScale = Vector3.Lerp(Vector3.one, new Vector3(0.1f, 0.1f, 1), f);
                    }
                });

                if (onFinished != null)
                {
                    onFinished.Invoke();
                }
            }
            else
            {
                // While the 3-second effect plays, the lights, border and winner's picture, name
                // and gold are raised to depths 32 to 34 so they draw above the rest of the table.
                // They are set again every frame and put back to their normal depths when the
                // effect finishes.
                light.GetComponent<UISprite>().depth = 32;
                light2.GetComponent<UISprite>().depth = 32;
                border.GetComponent<UISprite>().depth = 33;
                winner.playerInfoWidget.playerPic.depth = 34;

                winner.playerInfoWidget.playerName.GetComponent<UILabel>().depth = 34;
                winner.playerInfoWidget.playerGolds.GetComponent<UILabel>().depth = 34;

                float parCos = 0.25f; // 均匀变化的半周期角度范围 
                float para = Mathf.Cos(factor * 1 * (2) * Mathf.PI + Mathf.PI) * parCos + (0.5f - (-1) * parCos);
                light.localScale = new Vector3(para, para, 1.0f);
                float parForOut = para / 5 + 0.9f;
                light2.localScale = new Vector3(parForOut, parForOut, 1.0f);
                float deg = 180.0f * factor;
                light.localRotation = Quaternion.Euler(0, 0, deg);
                light2.localRotation = Quaternion.Euler(0, 0, deg);


                winNum.localPosition = Vector3.Lerp(originPos, targetPos, factor);
                numLabel.alpha = Mathf.Lerp(1, 0, factor);
            }
        });

        InGameAudioHelper.PlayWinAudio();
    }

    public void ShowActionHint(string hint)
    {
        actionHint.content.text = hint;

        // A local startScale, not the notifier's field of the same name.
        Vector3 startScale = new Vector3(0.2f, 0.2f, 0.2f);

        actionHint.gameObject.SetActive(true);

        actionHint.showTween = TweenFunc.Begin(actionHint.gameObject, 0.5f, (factor, isFinished) =>
        {
            // Overshoot curve: t = -12f² + 17f gives 0 at f 0, a peak of about 6.02 near f 0.71,
            // and 5 at f 1. Times 0.2 the hint grows to about 1.2 scale, then settles at 1.
            float t = -12 * factor * factor + 17 * factor;
            actionHint.gameObject.transform.localScale = t * startScale;
        });

        // After popping in, the hint stays for a delay of 3, then Toggle plays the pop in reverse.
        // SetOnFinished replaces the earlier handler, so the reverse end hides the hint instead of
        // scheduling another hold.
        actionHint.showTween.SetOnFinished(() =>
        {
            actionHint.gameObject.SetActive(active);
            actionHint.gameObject.transform.localScale = Vector3.one;

            FrameDelayCall.AddTime(() =>
            {
                actionHint.showTween.Toggle();
                actionHint.showTween.SetOnFinished(() =>
                {
                    actionHint.gameObject.SetActive(false);
                });
            }, 3);
        });
    }

    /// <summary>
    /// Passes the notifier's cached round cards, together with the winner, to the poker recorder.
    /// </summary>
    public void RecordLastRoundPokers(Player winner)
    {
        pokerRecorder.RecordPokerData(GameApplication.sInGameNotifier.PokerCache, winner);
    }
}
