/*
 * Runs the in-game table scene for a three-card betting game. It subscribes HandleEvent to the
 * server game events on the proxy and turns each event into seat-widget, dealer and chip
 * animations. It sends the local player's actions back as command strings: a four-digit action
 * code followed by an amount or a seat. Round progress is kept in _gState, a bitmask of State
 * flags: BetBaseAnte waits on it until dealing is DONE, OnGameOver and DelayCleanGameState move it
 * through the end of a round, and once STATE_LEAVED_GAME is set the handlers ignore further
 * events. On scene entry, Start schedules PreUpdate, which rebuilds a round already in progress
 * from the notifier's cached game info and replays its cached turn and action. Timed work goes
 * through FrameDelayCall and MonoBehaviour Invoke, and Clean unregisters everything and
 * disconnects before the scene is left.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// InGame Scene specific scripts. handle game logic
/// </summary>
public class InGameScreen : MonoBehaviour
{
    /// <summary>
    /// Seconds between a local turn starting with auto-call on and InvokeAutoCall sending a call.
    /// OnPlayerTurn schedules it, and any incoming player action, PlaceTableAction or
    /// PlaceCompAction cancels it first.
    /// </summary>
    private const float AUTO_CALL_TIME = 3f;

    /// <summary>
    /// Cap that PlaceTableAction applies to call and x2 raise amounts, doubled when the local
    /// player has checked cards. Start also hands it to dealer.SetupTableInfo when baseAnte is set.
    /// </summary>
    public static long blindMaxAnte;
    /// <summary>
    /// When non-zero, Start passes it with blindMaxAnte and potMaxAnte to dealer.SetupTableInfo 0.2
    /// s after the scene starts; zero skips that setup entirely.
    /// </summary>
    public static long baseAnte = 0;
    public static long potMaxAnte;
    /// <summary>
    /// Initial jackpot pool value that Start hands to the dealer.
    /// </summary>
    public static long jackPotValue = 0;
    /// <summary>
    /// Static, so it survives scene reloads. Start clears it after 0.1 s; Update then runs
    /// PreUpdate once and sets it back to true, which limits PreUpdate to a single run per scene
    /// entry.
    /// </summary>
    public static bool _isSceneReady = true;
    /// <summary>
    /// While true, PlaceTableAction rewrites every compare request into a show request before
    /// anything else runs.
    /// </summary>
    public static bool isShow = true;
    /// <summary>
    /// Set by ChangeTableClean and cleared again for each settled seat in OnGameOver.
    /// </summary>
    public static bool _isChangeTable = false;

    #region Game Events Define
    /// <summary>
    /// Tags passed when registering with the game proxy; HandleEvent switches on them to tell
    /// events apart, so each value must stay unique.
    /// </summary>
    private const int E_TAG_GET_ROOM_INFO = 1000;
    private const int E_TAG_GET_PLAYER_INFO = 1001;
    private const int E_TAG_DEAL = 1002;
    private const int E_TAG_PLAYER_MESSAGE = 1003;
    private const int E_TAG_GAME_STATE = 1004;
    private const int E_TAG_BASE_ANTE = 1005;
    private const int E_TAG_PLAYER_TURN = 1006;
    private const int E_TAG_PLAYER_ACTION = 1007;
    private const int E_TAG_GAME_RESULT = 1008;
    private const int E_TAG_EXPRESSION = 1009;
    private const int E_TAG_USE_PROP = 1010;
    private const int E_TAG_SEND_CHAT = 1011;
    private const int E_TAG_SEND_SPEAKER = 1012;
    private const int E_TAG_REC_SPEAKER = 1013;
    private const int E_TAG_REC_OTHERCOMPARE = 1014;

    #endregion

    #region Game Play Meta
    /// <summary>
    /// Bitmask of State flags for the current round. Combinations such as STATE_DEAL | DONE mark a
    /// phase as finished, and CheckGameStateAndDelayCallIfNeed tests both bits together.
    /// </summary>
    private int _gState = State.STATE_PREPARE;
    #endregion


    #region Views
    /// <summary>
    /// Indexed by local seat as returned by _gameNotifier.GetPlayerLocalSeat; PostUpdatePlayerInfo
    /// binds each entry to the notifier player at the same index.
    /// </summary>
    public InGamePlayerWidget[] playerWidgets = new InGamePlayerWidget[5];
    /// <summary>
    /// Three sprites per server seat: seat s uses indices 3s-3 to 3s-1, so seat 1 maps to 0..2 and
    /// seat 2 to 3..5.
    /// </summary>
    public UISprite[] other_cards;
    #endregion

    #region Indeed Widgets

    /// <summary>
    /// True while a sideshow comparison animation started by CompareCard is running; a game result
    /// that arrives meanwhile is settled 3.5 s later.
    /// </summary>
    private bool isCompOrOpening = false;
    /// <summary>
    /// True while the all-in notifier is on screen; a game result that arrives meanwhile is settled
    /// 2 s later. The notifier's completion callback clears it.
    /// </summary>
    private bool isPendingAllIn = false;

    public Dealer dealer;
    public GameObject requestCompare;
    public GameObject showCardBtn;

    public BoxCollider[] swipDetectors;
    #endregion

    #region Scene Meta
    /// <summary>
    /// Current base bet from the last turn's "base" field. ClampAnte never lets an outgoing amount
    /// fall below it, and raises are multiples of it.
    /// </summary>
    public long _refAnte = 0;
    /// <summary>
    /// Per-turn bet cap from "maxbet". ClampAnte doubles it when the local player has checked cards
    /// and ignores it once anyone has gone all-in.
    /// </summary>
    private long _maxAnte = 2000;

    /// <summary>
    /// All-in amount from the last turn's "maxallin"; an all-in action moves twice this for a
    /// player who has checked cards.
    /// </summary>
    private long maxAllin = 0;
    /// <summary>
    /// Set by the first all-in action of the round and cleared in CleanGameData. While set, every
    /// call re-shows the all-in notifier and ClampAnte drops its upper cap.
    /// </summary>
    private bool _hasAllIn = false;
    /// <summary>
    /// Auto-call toggle set by OnAutoCall; it is read when a local turn starts and when the toggle
    /// is switched on mid-turn.
    /// </summary>
    private bool _autoCall = false;

    /// <summary>
    /// Turn handlers deferred by a "sign" delay. OnPlayerTurn runs any still pending before it
    /// processes a newer turn, and each deferred call removes itself when it fires.
    /// </summary>
    private BetterList<FrameDelayCall.CallTimeObj> _delayHandleTurn = new BetterList<FrameDelayCall.CallTimeObj>();
    /// <summary>
    /// True only between the start of the local user's turn and the next sent action or turn
    /// timeout; swipe and double-tap compare check it before acting.
    /// </summary>
    private bool _canOperate = false;
    /// <summary>
    /// Delayed OnGameOver call, kept so DelayCleanGameState can cancel it if the round is cleaned
    /// before it fires.
    /// </summary>
    private FrameDelayCall.CallTimeObj _delayHandleGameOver = null;

    /// <summary>
    /// Real time at which a pause began; 0 means no pause is being tracked.
    /// </summary>
    private float _startPauseTime = 0;

    /// <summary>
    /// Flips on each OnApplicationPause call, so alternate calls are handled as pause and resume.
    /// </summary>
    private bool isPause = false;

    /// <summary>
    /// Reset to 0 at the start of every HandleEvent call and passed as the second argument of
    /// dealer.NewUpdateTableAntes after a player action.
    /// </summary>
    private float chipDelay = 0;

    /// <summary>
    /// Seconds OnGameOver waits before settling the round: 0.3 with no losers to animate, 3.5 when
    /// a comparison animation plays first.
    /// </summary>
    private float delayAnimal = 0;
    #endregion

    /// <summary>
    /// True while any of the shuffle, deal or in-game bits is set, whether or not DONE is also set.
    /// </summary>
    public bool IsGameStarted
    {
        get { return (_gState & State.STATE_SHUFFLE) > 0 || (_gState & State.STATE_DEAL) > 0 || (_gState & State.STATE_IN_GAME) > 0; }
    }

    /// <summary>
    /// Once STATE_LEAVED_GAME is set, CheckIfLeavedGame makes HandleEvent, OnStartGame, OnGameOver,
    /// OnPlayerTurn and PlaceTableAction return early.
    /// </summary>
    public bool IsLeavedGame
    {
        get { return (_gState & State.STATE_LEAVED_GAME) > 0; }
    }

    private long _maxAllin
    {
        get { return maxAllin; }
        set { maxAllin = value; }
    }

    public bool HasAllIn
    {
        get { return _hasAllIn; }
    }


    /// <summary>
    /// Reads and writes the shared GameApplication.sInGameNotifier, so assigning null in Clean
    /// clears it for every user of that static.
    /// </summary>
    private InGameNotifier _gameNotifier
    {
        get { return GameApplication.sInGameNotifier; }
        set { GameApplication.sInGameNotifier = value; }
    }

    #region Unity Messages

    /// <summary>
    /// Registers OnBackKey before Start runs; Clean removes the listener again.
    /// </summary>
    void Awake()
    {
        GameApplication.SetCurScene(Res.scenes.GAME_SCENE);
        MonoApplication.RegisteOnBackKeyListener(OnBackKey);
    }

    /// <summary>
    /// Publishes this screen as GameApplication.sInGameScreen, hides all seats, disables the action
    /// buttons and subscribes to server and touch events. It then schedules two delayed steps: at
    /// 0.1 s the flag that lets Update run PreUpdate, and at 0.2 s the table limits from baseAnte.
    /// </summary>
    void Start()
    {
        dealer.SetupJackpotPoolValue(jackPotValue);
        GameApplication.sInGameScreen = this;
        OptButton.DisableOptButtons();

        RegisterGameEvent();
        RegisterTouchEvent();

        // Clearing the flag after a short delay lets the first Update after it run PreUpdate,
        // which rebuilds the seats and any round in progress.
        FrameDelayCall.AddTime(delegate { _isSceneReady = false; }, 0.1f);

        foreach (InGamePlayerWidget player in playerWidgets)
        {
            if (player != null)
            {
                player.DismissPlayer();
            }
        }

        // Scheduled after the 0.1 s flag above; a zero baseAnte leaves the table info untouched.
        FrameDelayCall.AddTime(delegate {

            Debug.LogError("_____baseAnte________^_%$:" + baseAnte);
            if (baseAnte != 0)
            {
                dealer.SetupTableInfo(baseAnte, blindMaxAnte, potMaxAnte);
            }

        }, 0.2f);

        if (GameConfigs.GameSetting.MusicOn)
        {
            GameApplication.AudioController.PlayInGameBgAudio();
        }
    }

    /// <summary>
    /// Runs PreUpdate exactly once after Start clears _isSceneReady; setting the flag back prevents
    /// repeat runs on later frames.
    /// </summary>
    void Update()
    {
        if (!_isSceneReady)
        {
            PreUpdate();
            _isSceneReady = true;
        }
    }

    /// <summary>
    /// Handles calls as alternating pause and resume. On a resume after more than 5 s the whole
    /// scene is reloaded; after a shorter pause the turn timer is shortened by the time spent away.
    /// For example, 10 s left and a 3 s pause refreshes the timer to 7 s, while 2 s left and a 3 s
    /// pause clears the highlight instead.
    /// </summary>
    void OnApplicationPause()
    {
        Log.Error("Application Pause:" + isPause);
        if (!isPause)
        {
            _startPauseTime = Time.realtimeSinceStartup;
            isPause = true;
        }
        else
        {
            // A resume with no recorded start time is ignored and leaves isPause set.
            if (_startPauseTime <= 0)
            {
                return;
            }

            float delaySec = Time.realtimeSinceStartup - _startPauseTime;

            if (delaySec > 5f)
            {
                ReEnterGameScreen();
            }
            else
            {
                float newLeftTime = dealer.ticker.LeftTime - delaySec;
                if (newLeftTime > 0f)
                {
                    dealer.ticker.RefreshTime(newLeftTime);
                }
                else
                {
                    dealer.ClearHighlight();
                }
            }

            isPause = false;
            _startPauseTime = 0;
        }
    }
    #endregion

    /// <summary>
    /// Sets the three card sprites for a 1-based server seat; each sprite name is "gt_" plus the
    /// lowercased card code, so seat 2 writes indices 3, 4 and 5. A null array changes nothing, and
    /// a non-null one must hold at least three codes.
    /// </summary>
    public void showOtherCards(int seatpos, string[] cards)
    {
        if (cards != null)
        {
            other_cards[(seatpos * 3) - 3].spriteName = "gt_" + cards[0].ToLower();
            other_cards[(seatpos * 3) - 2].spriteName = "gt_" + cards[1].ToLower();
            other_cards[(seatpos * 3) - 1].spriteName = "gt_" + cards[2].ToLower();
        }
    }

    #region Event Handle
    /// <summary>
    /// Marks the game as left so late events are ignored, tears down subscriptions and the socket
    /// through Clean, and then loads the game scene again; OnApplicationPause calls it after a long
    /// pause.
    /// </summary>
    public void ReEnterGameScreen()
    {
        _gState = State.STATE_LEAVED_GAME;
        Clean();
        GameApplication.GoToSceneExt(Res.scenes.GAME_SCENE);
    }

    /// <summary>
    /// Cleans the finished round and asks the server for another table. ChangeTableClean runs
    /// DelayCleanGameState, so _gState ends as STATE_GAME_END | DONE rather than the STATE_IN_GAME
    /// set first.
    /// </summary>
    public void ChangeTable()
    {
        _gState = State.STATE_IN_GAME;
        ChangeTableClean();
        GameApplication.SendCmdToServer(CmdType.CMD_CHANGETABLE, string.Empty);
    }

    /// <summary>
    /// Routes each subscribed server event to HandleEvent under its own tag, and turns a socket
    /// disconnect into a forced LeaveGame without the confirmation dialog.
    /// </summary>
    private void RegisterGameEvent()
    {
        GameNativeProxy proxy = GameApplication.sGameProxy;

        proxy.RegisterGetPlayerInfosEvent(E_TAG_GET_PLAYER_INFO, HandleEvent);
        proxy.RegisterPlayerStateEvent(E_TAG_PLAYER_MESSAGE, HandleEvent);
        proxy.RegisterGameStateEvent(E_TAG_GAME_STATE, HandleEvent);
        proxy.RegisterBaseAnteEvent(E_TAG_BASE_ANTE, HandleEvent);
        proxy.RegisterPlayerTurnEvent(E_TAG_PLAYER_TURN, HandleEvent);
        proxy.RegisterPlayerActionEvent(E_TAG_PLAYER_ACTION, HandleEvent);
        proxy.RegisterGameResultEvent(E_TAG_GAME_RESULT, HandleEvent);
        proxy.RegisterExpressionEvent(E_TAG_EXPRESSION, HandleEvent);
        proxy.RegisterUserPropEvent(E_TAG_USE_PROP, HandleEvent);
        proxy.RegisterTableChatEvent(E_TAG_SEND_CHAT, HandleEvent);
        proxy.RegisterSendSpeakerMsg(E_TAG_SEND_SPEAKER, HandleEvent);
        proxy.RegisterReceiveSpeakerMsg(E_TAG_REC_SPEAKER, HandleEvent);
        proxy.RegisterOtherComPareEvent(E_TAG_REC_OTHERCOMPARE, HandleEvent);
        (proxy as SocketGameProxy).onGameDisconnected = delegate
        {
            LeaveGame(true);
        };
    }

    /// <summary>
    /// Mirrors RegisterGameEvent and also clears the disconnect callback. Clean depends on this,
    /// because it calls Disconnect only after unregistering.
    /// </summary>
    private void UnRegisterGameEvent()
    {
        GameNativeProxy proxy = GameApplication.sGameProxy;

        proxy.UnRegisterGetPlayerInfosEvent(HandleEvent);
        proxy.UnRegisterPlayerStateEvent(HandleEvent);
        proxy.UnRegisterGameStateEvent(HandleEvent);
        proxy.UnRegisterBaseAnteEvent(HandleEvent);
        proxy.UnRegisterPlayerTurnEvent(HandleEvent);
        proxy.UnRegisterPlayerActionEvent(HandleEvent);
        proxy.UnRegisterGameResultEvent(HandleEvent);
        proxy.UnRegisterExpressionEvent(HandleEvent);
        proxy.UnRegisterUserPropEvent(HandleEvent);
        proxy.UnRegisterTableChatEvent(HandleEvent);
        proxy.UnRegisterSendSpeakerMsg(HandleEvent);
        proxy.UnRegisterReceiveSpeakerMsg(HandleEvent);
        proxy.UnRegisterOtherComPareEvent(HandleEvent);
        (proxy as SocketGameProxy).onGameDisconnected = null;
    }



    /// <summary>
    /// Subscribes only when at least one gesture setting is on; removing before adding keeps
    /// repeated calls from attaching the handler twice.
    /// </summary>
    public void RegisterTouchEvent()
    {
        if (GameConfigs.GameSetting.GestureCall || GameConfigs.GameSetting.GestureFold || GameConfigs.GameSetting.GestureCheck)
        {
            SimpleTouchDetector.onSwipe -= OnSwipeAction;
            SimpleTouchDetector.onSwipe += OnSwipeAction;
        }
    }

    private void UnRegisterTouchEvent()
    {
        SimpleTouchDetector.onSwipe -= OnSwipeAction;
    }

    /// <summary>
    /// A swipe up (straight or diagonal) calls and a swipe down folds, each only if its gesture
    /// setting is on and only during the local turn. When neither the call nor the fold gesture is
    /// enabled, the handler unsubscribes itself on the first swipe it receives.
    /// </summary>
    private void OnSwipeAction(SimpleTouchDetector.SwipGesture gesture)
    {
        if (!_canOperate)
        {
            return;
        }

        bool flag = false;
        if (GameConfigs.GameSetting.GestureCall)
        {
            flag = true;
            if (gesture.direction == SimpleTouchDetector.SwipDirection.UP ||
                gesture.direction == SimpleTouchDetector.SwipDirection.UP_LEFT ||
                gesture.direction == SimpleTouchDetector.SwipDirection.UP_RIGHT)
            {
                PlaceTableAction(OptButton.Action.ACT_CALL);
            }
        }

        if (GameConfigs.GameSetting.GestureFold)
        {
            flag = true;
            if (gesture.direction == SimpleTouchDetector.SwipDirection.DOWN ||
                gesture.direction == SimpleTouchDetector.SwipDirection.DOWN_LEFT ||
                gesture.direction == SimpleTouchDetector.SwipDirection.DOWN_RIGHT)
            {
                Log.Error("Gesture Fold");
                PlaceTableAction(OptButton.Action.ACT_FOLD);
            }
        }

        if (!flag)
        {
            UnRegisterTouchEvent();
        }
    }

    /// <summary>
    /// Double-tap entry point that checks the check-card gesture setting before delegating.
    /// </summary>
    public void DoubleClickToCheckCard()
    {
        if (!GameConfigs.GameSetting.GestureCheck)
        {
            return;
        }

        MiddleDoubleClickToCheckCard();
    }

    /// <summary>
    /// Sends a check for the local seat unless its cards are already checked. It does not test
    /// _canOperate, so it also acts outside the local turn.
    /// </summary>
    public void MiddleDoubleClickToCheckCard()
    {
        InGamePlayerWidget player = playerWidgets[_gameNotifier.UserMeLocalSeat];
        if (!player.HasCheckedCard)
        {
            PlaceTableAction(OptButton.Action.ACT_CHECK);
        }
    }

    /// <summary>
    /// Starts a sideshow against the tapped seat only when the compare gesture is enabled, it is
    /// the local turn, the target is still alive and the compare button is currently active.
    /// </summary>
    public void DoubleClickToCompCard(InGamePlayerWidget player)
    {
        if (!GameConfigs.GameSetting.GestureComp)
        {
            return;
        }

        if (!_canOperate)
        {
            return;
        }

        if (player.IsAlive)
        {
            OptButton opt = OptButton.sOptButtons[OptButton.Action.ACT_COMPARE];
            if (opt.IsActive)
            {
                PlaceCompAction(player);
            }
        }
    }

    /// <summary>
    /// Single dispatcher for all registered server events. The layout of args differs per tag and
    /// is read by position, so any change in server message order must be mirrored here. Every
    /// event is dropped once the game has been left.
    /// </summary>
    private void HandleEvent(int tag, params object[] args)
    {
        chipDelay = 0;

        if (CheckIfLeavedGame())
        {
            return;
        }

        switch (tag)
        {
            case E_TAG_PLAYER_MESSAGE:
                PostUpdatePlayerInfo();
                break;

            case E_TAG_GET_PLAYER_INFO:
                break;

            case E_TAG_DEAL:
                break;

            case E_TAG_GAME_STATE:
                // Waiting-for-start shows a countdown from args[1]; deal marks the listed players
                // ready and starts the shuffle and deal animation.
                switch (_gameNotifier.ServerGameState)
                {
                    case GameState.GS_WAITFORSTART:
                        int time = 0;
                        try
                        {
                            // A missing or non-numeric countdown is logged and leaves time at 0,
                            // so no countdown is shown.
                            time = int.Parse(args[1].ToString());
                        }
                        catch (System.Exception e)
                        {
                            Log.Exception(e);
                        }
                        Log.Debug("Game CountDown Time:" + time);

                        if (time > 0)
                        {
                            dealer.StartGameCountDown(time);
                        }
                        _gState = State.STATE_PREPARE;
                        break;

                    case GameState.GS_DEAL:
                        // If the previous round ended but its cleanup has not reached DONE, the
                        // scheduled cleanup is cancelled and run now, so the new round starts from
                        // a clean table.
                        if ((_gState & State.STATE_GAME_END) > 0 && (_gState & State.DONE) <= 0)
                        {
                            base.CancelInvoke("DelayCleanGameState");
                            JettonPond.StopPouringIfNeed();
                            DelayCleanGameState();
                        }

                        // args[4] maps player identifiers to values, and only the keys are used. A
                        // null map makes the foreach throw, so the server must always send it with
                        // this event.
                        Dictionary<string, int> result = args[4] as Dictionary<string, int>;
                        foreach (string guid in result.Keys)
                        {
                            int localSeat = _gameNotifier.GetPlayerLocalSeat(guid);
                            if (localSeat >= 0 && localSeat < GameConfigs.MAX_PLAYER_COUNT)
                            {
                                InGamePlayerWidget player = playerWidgets[localSeat];
                                player.OnReadyToGame();
                            }
                        }
                        // Resetting to STATE_PREPARE is required because StartShuffle only runs
                        // when _gState is below STATE_SHUFFLE.
                        _gState = State.STATE_PREPARE;
                        OnStartGame();
                        break;

                    case GameState.GS_INVALID:
                        break;

                    default:
                        break;
                }
                break;

            case E_TAG_BASE_ANTE:
                if (args != null)
                {
                    // Maps each player's Uid to that player's base ante; BetBaseAnte looks up
                    // every playing seat in it.
                    Dictionary<string, long> data = args[0] as Dictionary<string, long>;
                    Assertor.Assert(data != null);
                    BetBaseAnte(data);
                }
                break;

            case E_TAG_PLAYER_TURN:
                // Clears the previous turn's highlight before OnPlayerTurn sets up the new one.
                dealer.ClearHighlight();
                if (args != null)
                {
                    Hashtable data = args[0] as Hashtable;
                    Assertor.Assert(data != null);
                    OnPlayerTurn(data);
                }
                break;

            case E_TAG_PLAYER_ACTION:
                Debug.LogError("____看牌__&:" + DateTime.Now + "    " + DateTime.Now.Millisecond);

                // Any incoming action cancels the auto-call still pending for this turn.
                CancelInvoke("InvokeAutoCall");

                if (args != null)
                {
                    Hashtable data = args[0] as Hashtable;
                    Assertor.Assert(data != null);

                    int type = GameUtils.GetJsonIntSafely(data, "type");
                    int seat = GameUtils.GetJsonIntSafely(data, "pos");
                    // A seat with no local mapping or no widget drops the event, including the
                    // ante refresh at the end.
                    int localSeat = _gameNotifier.GetPlayerLocalSeat(seat);
                    InGamePlayerWidget player = null;
                    if (localSeat >= 0)
                    {
                        player = playerWidgets[localSeat];
                    }
                    if (player == null)
                    {
                        break;
                    }

                    Assertor.Assert(player != null);
                    if (!player.IsPlaying)
                    {
                        Log.Error("The player is not in game, something should be wrong(State:" + player.State + ")");
                    }

                    Debug.LogError("__________isLocalUser____:" + player.IsLocalUser + "__________cationType:" + type);

                    // Each branch animates one action type; labels and amounts depend on whether
                    // the acting player has looked at their cards.
                    if (type == (int)OptButton.Action.ACT_FOLD)
                    {
                        if (player.IsLocalUser)
                        {
                            showCardBtn.SetActive(false);
                            ShowChipsManager.onlyOne.HideAddChips();
                        }

                        player.DoFold();
                        InGameAudioHelper.PlayFoldAudio(player.Player.IsMale);
                        player.ShowPlayerAction("PACKED");
                    }
                    else if (type == (int)OptButton.Action.ACT_CALL)
                    {
                        // The call amount comes from "bet"; the label is CHAAL once cards were
                        // seen and BLIND before.
                        CallChipsCOM(player, data);
                        InGameAudioHelper.PlayCallAudio(player.Player.IsMale);
                        if (player.HasCheckedCard)
                        {
                            player.ShowPlayerAction("CHAAL");
                        }
                        else
                        {
                            player.ShowPlayerAction("BLIND");
                        }
                    }
                    else if (type == (int)OptButton.Action.ACT_RAISE)
                    {
                        // "bet" must be a numeric string; otherwise long.Parse throws and the rest
                        // of this handler is skipped.
                        long ante = long.Parse(GameUtils.GetJsonStringSafely(data, "bet"));
                        player.DoRaiseAnte(ante);
                        InGameAudioHelper.PlayRaseCallAudio(player.Player.IsMale);
                        if (player.HasCheckedCard)
                        {
                            player.ShowPlayerAction("CHAAL");
                        }
                        else
                        {
                            player.ShowPlayerAction("BLIND");
                        }
                    }
                    else if (type == (int)OptButton.Action.ACT_CHECK)
                    {
                        InGameAudioHelper.PlayCheckAudio(player.Player.IsMale);
                        // When "cs" is present, its six-character card string is parsed and shown;
                        // without it the widget is told to check with null cards.
                        if (data.ContainsKey("cs"))
                        {
                            string cardsStr = GameUtils.GetJsonStringSafely(data, "cs");
                            player.CheckCards(ParseCardsArray(cardsStr));
                        }
                        else
                        {
                            player.CheckCards(null);
                        }

                        // Once the local user has seen their cards, the call button switches to
                        // its seen-card label and the chip panel is told the cards were seen.
                        if (player.IsLocalUser)
                        {
                            showCardBtn.SetActive(false);
                            OptButton.SetCallLabel(OptButton.Action.ACT_CALL, true);
                            ShowChipsManager.onlyOne.SetSeeCard();
                        }
                    }
                    else if (type == (int)OptButton.Action.ACT_COMPARE)
                    {
                        // The pot total is refreshed before the compare bet is animated, and again
                        // after the branch below.
                        if (data.Contains("coins"))
                        {
                            _gameNotifier.TotalAnte = GameUtils.GetJsonLongSafely(data, "coins");
                            dealer.NewUpdateTableAntes(_gameNotifier.TotalAnte, 0);
                        }
                        CallChipsCOM(player, data);
                        player.ShowPlayerAction("SIDESHOW");
                    }
                    else if (type == (int)OptButton.Action.ACT_ALL_IN)
                    {
                        // _hasAllIn stays set for the rest of the round; it removes ClampAnte's
                        // cap and makes later calls re-show the all-in notifier.
                        _hasAllIn = true;
                        isPendingAllIn = true;
                        dealer.ShowAllinNotifier(delegate {
                            isPendingAllIn = false;
                        });
                        // All-in moves twice the turn's maxallin for a player who has checked
                        // cards: maxallin 500 gives 1000 seen and 500 blind.
                        player.DoAll_In(player.HasCheckedCard ? _maxAllin * 2 : _maxAllin);
                    }
                    else if (type == (int)OptButton.Action.ACT_SHOW)
                    {
                        player.ShowPlayerAction("SHOW");
                        Debug.LogError("==============玩家动作 showcard ==================");
                        // Places the show bet from "bet". Any parse or lookup failure in this
                        // block is swallowed, so the SHOW label stays and the handler continues to
                        // the ante refresh.
                        try {
                            int pos = GameUtils.GetJsonIntSafely(data, "pos");
                            int rel = GameUtils.GetJsonIntSafely(data, "rel");
                            InGamePlayerWidget p = GetGamePlayerBySeat(pos);
                            var allShowPlayers = new InGamePlayerWidget[GetAlivePlayerCount() - 1];
                            int j = 0;
                            foreach (var w in playerWidgets)
                            {
                                if (w.IsAlive)
                                {
                                    if (w.Player.seat != pos)
                                    {
                                        allShowPlayers[j++] = w;
                                    }
                                }
                            }
                            long bet = long.Parse(GameUtils.GetJsonStringSafely(data, "bet"));
                            p.PlaceBet(bet);
                        }
                        catch (Exception)
                        {

                        }
                    }
                    else
                    {
                        Log.Error("Unhandled player action.");
                    }

                    // Each handled action ends by syncing the pot display with the server's
                    // running total whenever "coins" is sent.
                    if (data.ContainsKey("coins"))
                    {
                        _gameNotifier.TotalAnte = GameUtils.GetJsonLongSafely(data, "coins");
                    }
                    dealer.NewUpdateTableAntes(_gameNotifier.TotalAnte, chipDelay);
                }
                break;

            case E_TAG_GAME_RESULT:
                Debug.LogError("________E_TAG_GAME_RESULT" + isPendingAllIn + "    " + isCompOrOpening + "    "
                    + DateTime.Now + "    " + DateTime.Now.Millisecond);

                if (args != null)
                {
                    // args are the winner seat, the total ante and the per-player result tables.
                    // Settlement waits 2 s behind an all-in notifier or 3.5 s behind a comparison
                    // animation so those finish first, and the pending call is kept so cleanup can
                    // cancel it.
                    int winnerSeat = int.Parse(args[0].ToString());
                    long allAnte = long.Parse(args[1].ToString());
                    ArrayList playerInfos = args[2] as ArrayList;

                    if (isPendingAllIn)
                    {
                        _delayHandleGameOver = FrameDelayCall.AddTime(delegate
                        {
                            OnGameOver(winnerSeat, allAnte, playerInfos);
                        }, 2f);
                    }
                    else if (isCompOrOpening)
                    {
                        _delayHandleGameOver = FrameDelayCall.AddTime(delegate
                        {
                            OnGameOver(winnerSeat, allAnte, playerInfos);
                        }, 3.5f);
                    }
                    else
                    {
                        OnGameOver(winnerSeat, allAnte, playerInfos);
                    }
                }
                break;

            case E_TAG_EXPRESSION:
                // The first two args are read as ints. When the first is 0, the expression is
                // shown at the seat from args[1]: as an emoji when args[2] is 0 and as an
                // expression otherwise, with args[3] as its index. A non-zero first value only
                // shows a toast, and only when args[1] is the local user's seat.
                int euid = int.Parse(args[0].ToString());
                int eppos = int.Parse(args[1].ToString());
                if (euid == 0)
                {
                    int eterrage = int.Parse(args[2].ToString());
                    int ecategory = int.Parse(args[3].ToString());
                    Debug.Log(euid + "/" + eppos + "/" + eterrage + "/" + ecategory);
                    if (GetGamePlayerBySeat(eppos).gameObject != null)
                    {
                        Messager.ShowExpression(GetGamePlayerBySeat(eppos).transform, eterrage == 0 ? ExpressionItem.Category.Emoji : ExpressionItem.Category.Expression, ecategory);
                    }
                }
                else
                {
                    if (eppos == _gameNotifier.UserMe.seat)
                    {
                        Toast.Build().SetContent(Localization.Get("expression_toast")).Show(3f);
                    }
                }
                break;

            case E_TAG_USE_PROP:
                Debug.LogError("_________*玩家使用道具————————");
                // args hold a prop id, the first and second users' Uids, the charm and gold added
                // to the second user, and a gold amount passed to the first user's UserProp.
                int pid = int.Parse(args[0].ToString());
                string u1_id = args[1].ToString(); ;
                string u2_id = args[2].ToString();

                InGamePlayerWidget user1 = null;
                InGamePlayerWidget user2 = null;

                // Both users are found by comparing Uid strings across all seated widgets; either
                // one may be absent from this table.
                foreach (InGamePlayerWidget player in playerWidgets)
                {
                    if (player.Player == null)
                    {
                        continue;
                    }
                    if (player.Player.Uid.Equals(u1_id))
                    {
                        user1 = player;
                    }

                    if (player.Player.Uid.Equals(u2_id))
                    {
                        user2 = player;
                    }
                }

                if (user2 != null)
                {
                    Debug.LogError("____送道具给谁啊_________******____:" + user2.Player.seat + "_____" + user2.Player.Uid);
                }
                long propGold = long.Parse(args[5].ToString());

                if (user1 != null)
                {
                    user1.UserProp(pid, user2, propGold);
                }

                // The second user's widget gains the charm and gold, and when it is the local user
                // the same amounts are added to the global player info.
                if (user2 != null)
                {
                    int charm = int.Parse(args[3].ToString());
                    long gold = long.Parse(args[4].ToString());
                    user2.Player.Charms += charm;
                    user2.Player.Golds += gold;

                    if (user2.IsLocalUser)
                    {
                        PlayerManager.PlayerInfo.Charms += charm;
                        PlayerManager.PlayerInfo.Golds += gold;
                    }
                }
                break;
            case E_TAG_SEND_CHAT:
                // args hold a sender id and an index into Messager.PredefineMsgs. That entry is a
                // localization key, so chat carries only predefined messages.
                int csUId = int.Parse(args[0].ToString());
                int csMsgId = int.Parse(args[1].ToString());
                string msg = Localization.Get(Messager.PredefineMsgs[csMsgId]);
                Log.Error("Send Chat:" + csUId + "|" + csMsgId + "|" + msg);

                int sLocalSeat = _gameNotifier.GetPlayerLocalSeat(csUId);
                if (sLocalSeat >= 0 && sLocalSeat < GameConfigs.MAX_PLAYER_COUNT)
                {
                    InGamePlayerWidget player = playerWidgets[sLocalSeat];

                    if (player != null)
                    {
                        player.ShowChatMsg(msg);
                    }
                }
                break;

            case E_TAG_SEND_SPEAKER:
                if (args != null)
                {
                    // A first value of 0 means success: the local speaker count is replaced with
                    // the server's value and a cache-clear request is sent. Any other value shows
                    // a failure toast.
                    int ssSeat = int.Parse(args[0].ToString());
                    if (ssSeat == 0)
                    {
                        int newSpearkers = int.Parse(args[1].ToString());
                        PlayerManager.PlayerInfo.Speakers = newSpearkers;
                        GameUtils.ExecQuery(GameConfigs.GetClearCacheUrl("laba"),null,BGHttpRequest.RequestType.TEXT,false);
                    }
                    else
                    {
                        Toast.Build().SetContent("Send Seapker Message Failed.").Show(5f);
                    }
                }
                break;

            case E_TAG_REC_SPEAKER:
                Hashtable all = args[0] as Hashtable;
                if (all != null)
                {
                    // Server broadcasts go to the board as sent. User messages carry a URL-encoded
                    // nickname, which is decoded before display and before being added to the
                    // history. Both kinds are appended to SpeakerChat.cachedChatHistory.
                    int type = GameUtils.GetJsonIntSafely(all, "type");
                    string chatInfo = GameUtils.GetJsonStringSafely(all, "info");
                    if (type == (int)SpeakerChat.TYPE.SERVER)
                    {
                        dealer.UpdateBoard(type, chatInfo, string.Empty);
                        SpeakerChat.cachedChatHistory.Add(chatInfo);
                        Debug.LogError("SpeakerChat.cachedChatHistoryTyp=0==>" + SpeakerChat.cachedChatHistory.size);
                    }
                    else if (type == (int)SpeakerChat.TYPE.USER)
                    {
                        string currraNick = GameUtils.GetJsonStringSafely(all, "nn");

                        string nnName = StringTools.urlDecode(currraNick);

                        dealer.UpdateBoard(type, chatInfo, nnName);
                        SpeakerChat.cachedChatHistory.Add(nnName + ": " + chatInfo);


                    }
                }
                break;
            case E_TAG_REC_OTHERCOMPARE:
                Debug.Log("------------请求比牌-----------------------");
                if (args.Length == 0)
                {
                    return;
                }
                Hashtable otherCompareData = args[0] as Hashtable;
                // tpos is the asked seat and fpos the requesting seat; "time" is how long the
                // asked seat has to answer.
                int tpos = int.Parse(otherCompareData["tpos"].ToString());
                int fpos = int.Parse(otherCompareData["fpos"].ToString());
                float otherCompareTime = float.Parse(otherCompareData["time"].ToString());

                int localSeat1 = _gameNotifier.GetPlayerLocalSeat(tpos);
                int localSeat2 = _gameNotifier.GetPlayerLocalSeat(fpos);

                if (localSeat1 >= 0 && localSeat1 < GameConfigs.MAX_PLAYER_COUNT)
                {
                    InGamePlayerWidget player1 = playerWidgets[localSeat1];
                    InGamePlayerWidget player2 = playerWidgets[localSeat2];

                    Debug.LogError("___________*:" + player1.IsLocalUser + "___________%:" + player2.IsLocalUser);
                    // Only the asked player sees the request dialog naming the requester, and only
                    // when that player is the local user.
                    if (player1 != null && player1.IsLocalUser)
                    {
                        string currraNick = "";
                        if (player2 != null)
                        {
                            currraNick = player2.Player.nickname;
                        }

                        requestCompare.SetActive(true);
                        RequestCompare rc = requestCompare.GetComponent<RequestCompare>();
                        rc.SetDESC(currraNick);
                    }

                    // The asked seat is highlighted for the answer time; when the time runs out,
                    // the highlight and the dialog are removed.
                    dealer.HighLightAndWaitCurTurn(player1.transform, otherCompareTime, delegate {
                        dealer.ClearHighlight();
                        requestCompare.SetActive(false);
                    });

                    // The hint is shown once, as soon as any seated widget belongs to neither
                    // party.
                    for (int i = 0; i < playerWidgets.Length; i++) {
                        if (playerWidgets[i].Player == null) {
                            continue;
                        }
                        if (playerWidgets[i].Player.Username != player2.Player.Username
                            && playerWidgets[i].Player.Username != player1.Player.Username)
                        {

                            dealer.ShowActionHint("[00FF00]" + player2.Player.nickname + "[-] has send sideshow request to [00FF00]" + player1.Player.nickname + "[-]");
                            break;
                        }
                    }
                    
                }

                break;
            default:
                Log.Error("Undifine event, hava I registered this ?");
                break;
        }
    }

    /// <summary>
    /// Animates a call of "bet". After an all-in in this round, every call also shows the all-in
    /// notifier and sets isPendingAllIn, which delays the game result.
    /// </summary>
    private void CallChipsCOM(InGamePlayerWidget player, Hashtable data)
    {
        long ante = long.Parse(GameUtils.GetJsonStringSafely(data, "bet"));
        player.DoCallAnte(ante);
        if (_hasAllIn)
        {
            isPendingAllIn = true;
            dealer.ShowAllinNotifier(delegate {
                isPendingAllIn = false;
            });
        }
    }

    /// <summary>
    /// Builds a display string from "bet", with Chaal for a player who has seen cards and Blind
    /// otherwise.
    /// </summary>
    private string GetCallChipStr(InGamePlayerWidget player, Hashtable data)
    {
        string bet = GameUtils.GetJsonStringSafely(data, "bet");
        string cString;
        if (player.HasCheckedCard)
        {
            cString = "Chaal $ " + bet;
        }
        else
        {
            cString = "Blind $ " + bet;
        }

        return cString;
    }

    /// <summary>
    /// Applies a sideshow answer. A type of 0 or less is a refusal and only shows a hint. Otherwise
    /// "rel" picks the loser (positive means the asked player loses), an optional "rbet" is placed
    /// for the requester, and isCompOrOpening stays true until the comparison animation ends.
    /// </summary>
    public void CompareCard(Hashtable data)
    {

        if (!data.ContainsKey("type"))
        {
            return;
        }
        int type = GameUtils.GetJsonIntSafely(data, "type");
        int fpos = GameUtils.GetJsonIntSafely(data, "fpos");
        int tpos = GameUtils.GetJsonIntSafely(data, "tpos");

        InGamePlayerWidget fromPlayer = GetGamePlayerBySeat(fpos);
        InGamePlayerWidget toPlayer = GetGamePlayerBySeat(tpos);

        if (type <= 0)
        {
            Debug.LogError("============不同意比牌=============");
            // The refusal hint is shown once for each seated widget that is neither party, so with
            // two bystanders it appears twice.
            for (int i = 0; i < playerWidgets.Length; i++)
            {
                if (playerWidgets[i].Player == null)
                {
                    continue;
                }
                if (playerWidgets[i].Player.Username != toPlayer.Player.Username
                    && playerWidgets[i].Player.Username != fromPlayer.Player.Username)
                {

                    dealer.ShowActionHint("[00FF00]" + toPlayer.Player.nickname + "[-] refused [00FF00]" + fromPlayer.Player.nickname + "[-]");
                }
            }

            return;
        }

        Debug.LogError("============可以比牌=============");
        int result = GameUtils.GetJsonIntSafely(data, "rel");

        Debug.LogError("==================sideshow发起方＝＝＝＝＝＝：" + fromPlayer.Player.nickname + "    " + fromPlayer.Player.seat);
        if (data.ContainsKey("rbet"))
        {
            long rBet = long.Parse(GameUtils.GetJsonStringSafely(data, "rbet"));
            fromPlayer.PlaceBet(rBet);
        }

        Debug.LogError("==================sideshow接受放＝＝＝＝＝＝：" + toPlayer.Player.nickname + "    " + toPlayer.Player.seat);
        Debug.LogError("_______%:" + toPlayer.Player.nickname);
        isCompOrOpening = true;

        // The loser is marked only after the animation, and isCompOrOpening is cleared in the same
        // callback so a waiting game result can then settle.
        dealer.ShowCompAnim(fromPlayer, toPlayer, result > 0, delegate
        {
            if (result > 0)
            {
                toPlayer.OnCompLose();
            }
            else
            {
                fromPlayer.OnCompLose();
            }
            isCompOrOpening = false;
        });
        InGameAudioHelper.PlayCompAudio(fromPlayer.Player.IsMale);

    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Rebuilds the table from _gameNotifier.cachedGameInfo when the scene is entered, possibly
    /// mid-round. Server player states are mapped onto widget states, each non-idle seat gets three
    /// cards, and existing bets and visible cards are restored. The cached turn and then the cached
    /// action are replayed. The range checks rely on the order of the GameState values.
    /// </summary>
    private void PreUpdate()
    {
        FrameDelayCall.Add(delegate
        {
            Debug.Log("playerWidgets [0].IsPlaying==>" + playerWidgets[0].IsPlaying);
        }, 5);
        PostUpdatePlayerInfo();
        // Between waiting-for-start and the end state a round is in progress, and it must be
        // restored rather than started.
        if (_gameNotifier.ServerGameState > GameState.GS_WAITFORSTART && _gameNotifier.ServerGameState < GameState.GS_END)
        {
            foreach (InGamePlayerWidget player in playerWidgets)
            {
                if (player.IsShowing)
                {
                    PlayerState serverState = (PlayerState)player.Player.serverState;

                    if (_gameNotifier.ServerGameState == GameState.GS_DEAL ||
                        _gameNotifier.ServerGameState == GameState.GS_CALL)
                    {

                        // Only the deal and call states restore widget states. A new joiner stays
                        // idle, and each other listed state marks the player ready and sets the
                        // matching flags.
                        if (serverState == PlayerState.PA_NEWJOIN)
                        {
                            player.State = InGamePlayerWidget.PlayerState.STATE_IDEL;
                        }
                        else if (serverState == PlayerState.PA_PLAY)
                        {
                            player.OnReadyToGame();
                            player.State = InGamePlayerWidget.PlayerState.STATE_PLAYING;
                        }
                        else if (serverState == PlayerState.PA_THAN)
                        {
                            player.OnReadyToGame();
                            player.State |= InGamePlayerWidget.PlayerState.STATE_CHAAL | InGamePlayerWidget.PlayerState.STATE_BLIND;
                        }
                        else if (serverState == PlayerState.PA_ALLIN)
                        {
                            player.OnReadyToGame();
                            player.State = InGamePlayerWidget.PlayerState.STATE_PLAYING | InGamePlayerWidget.PlayerState.STATE_ALL_IN;
                        }
                        else if (serverState == PlayerState.PA_FOLD)
                        {
                            player.OnReadyToGame();
                            player.State |= InGamePlayerWidget.PlayerState.STATE_FOLD;
                        }
                        Debug.Log("player:" + player.State + "|" + player.Player.serverState);
                    }
                }
            }

            int leftTime = GameUtils.GetJsonIntSafely(_gameNotifier.cachedGameInfo, "leftTime");
            // With at least 3 s of the deal left, the normal shuffle and deal animation plays and
            // the rest of the restore is skipped; otherwise dealing is treated as finished at
            // once.
            if (_gameNotifier.ServerGameState == GameState.GS_DEAL)
            {
                if (leftTime >= 3)
                {
                    dealer.BroadcastGameMessage(Localization.Get("start_game_hint"));
                    OnStartGame();
                    return;
                }
                else
                {
                    _gState = State.STATE_DEAL | State.DONE;
                }
            }
            else
            {
                _gState = State.STATE_DEAL | State.DONE;
            }
            // Without the deal animation, the auto-call button is enabled here, matching what
            // OnStartGame's deal callback does.
            OptButton.EnableOptButton(OptButton.Action.ACT_AUTO_CALL); // Prepared to operate

            foreach (InGamePlayerWidget player in playerWidgets)
            {
                Debug.Log("&*^*^*(^==>" + player.IsIdel);
                // Non-idle seats receive all three cards at once, without the deal animation.
                if (!player.IsIdel)
                {
                    player.OnAcceptCard(0);
                    player.OnAcceptCard(1);
                    player.OnAcceptCard(2);

                    if (player.IsAlive)
                    {
                        Log.Error("Already Bet Ante:" + player.BettedNum);
                        if (player.BettedNum > 0)
                        {
                            // The recorded bet is zeroed and then placed again: 300 already bet
                            // becomes 0, and then PlaceBet(300) runs.
                            long ante = player.BettedNum;
                            player.BettedNum = 0;
                            player.PlaceBet(ante);
                        }
                    }
                    if (!string.IsNullOrEmpty(player.Player.CardsSet))
                    {
                        player.CheckCards(ParseCardsArray(player.Player.CardsSet));
                    }
                }
            }
            // The pot total comes from the cached "totalAnte" rather than from the restored bets.
            _gameNotifier.TotalAnte = GameUtils.GetJsonLongSafely(_gameNotifier.cachedGameInfo, "totalAnte");
            dealer.NewUpdateTableAntes(_gameNotifier.TotalAnte, 0);

            if (_gameNotifier.ServerGameState < GameState.GS_END)
            {
                // IN_GAME is added on top of the deal bits, so IsGameStarted stays true.
                _gState |= State.STATE_IN_GAME;
                if (_gameNotifier.cachedGameInfo.ContainsKey((int)GameMessage.PLAYER_TURN))
                {
                    // The cached turn is replayed: for the local user after 0.5 s, for anyone else
                    // immediately.
                    object[] actionArgs = _gameNotifier.cachedGameInfo[(int)GameMessage.PLAYER_TURN] as object[];
                    if (actionArgs != null)
                    {
                        Hashtable data = actionArgs[0] as Hashtable;
                        if (data != null)
                        {
                            int turn = GameUtils.GetJsonIntSafely(data, "turn");
                            if (_gameNotifier.GetPlayerLocalSeat(turn) == _gameNotifier.UserMeLocalSeat)
                            {
                                FrameDelayCall.AddTime(delegate
                                {
                                    OnPlayerTurn(data);
                                }, 0.5f);
                            }
                            else
                            {
                                OnPlayerTurn(data);
                            }
                        }
                    }
                }

                // The cached last action is replayed through HandleEvent after the turn, as if it
                // had just arrived.
                if (_gameNotifier.cachedGameInfo.ContainsKey((int)GameMessage.PLAYER_ACTION))
                {
                    HandleEvent(E_TAG_PLAYER_ACTION, _gameNotifier.cachedGameInfo[(int)GameMessage.PLAYER_ACTION] as object[]);
                }
            }
        }
        else if (_gameNotifier.ServerGameState == GameState.GS_WAITFORSTART)
        {
            // A waiting room only restarts the countdown from the cached left time.
            int time = GameUtils.GetJsonIntSafely(_gameNotifier.cachedGameInfo, "leftTime");
            if (time > 0)
            {
                dealer.StartGameCountDown(time);
            }
        }
    }

    /// <summary>
    /// Binds each widget to the notifier player at the same index, dismissing empty seats and
    /// showing newly filled ones. Directions are assigned in index order starting at BOTTOM_CENTER,
    /// so local seat 0 gets the bottom center.
    /// </summary>
    public void PostUpdatePlayerInfo()
    {
        Log.Debug("PostUpdate Player Info.");

        InGamePlayerWidget.PDirection dir = InGamePlayerWidget.PDirection.BOTTOM_CENTER;
        for (int i = 0; i < GameConfigs.MAX_PLAYER_COUNT; ++i)
        {
            InGameNotifier.InGamePlayerInfo player = _gameNotifier.GamePlayers[i];
            InGamePlayerWidget playerWidget = playerWidgets[i];
            playerWidget.Direction = dir++;
            if (playerWidget == null)
            {
                Log.Error("Can not Attach Player Widget, Something should be wrong.");
            }
            else
            {
                if (player == null)
                {
                    playerWidget.Player = null;
                    playerWidget.DismissPlayer();
                }
                else
                {
                    playerWidget.Player = player;
                    if (!playerWidget.IsShowing)
                    {
                        playerWidget.ShowPlayer(0);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs the opening sequence: shuffle, then deal starting at the next banker seat. STATE_DEAL |
    /// DONE is set only after dealing, which releases any BetBaseAnte waiting on it and enables the
    /// auto-call button. The game record starts as soon as dealing begins.
    /// </summary>
    private void OnStartGame()
    {
        Log.Debug("Game Start(State: " + _gState + ")");
        if (CheckIfLeavedGame())
        {
            return;
        }
        dealer.SetTableantesState(false);

        StartShuffle(delegate
        {
            DealCardToPlayer(_gameNotifier.LocalNextBankerSeat, delegate
            {
                _gState = State.STATE_DEAL | State.DONE;
                OptButton.EnableOptButton(OptButton.Action.ACT_AUTO_CALL); // Prepared to operate
            });
            _gameNotifier.StartGameRecord();
        });
    }

    /// <summary>
    /// Logs the event and returns true once the STATE_LEAVED_GAME bit is set.
    /// </summary>
    private bool CheckIfLeavedGame()
    {
        if (IsLeavedGame)
        {
            Log.Error("Is Already Leaved Game");
            return true;
        }
        return false;
    }

    /// <summary>
    /// Settles a round. PROCESSING is 0, so the DONE bit is cleared and a following deal event
    /// knows cleanup is still pending. Losers are the alive seats other than the winner; if there
    /// are any, a 3.5 s comparison animation plays first. Chips fly to the winner 0.3 s before
    /// settlement; then each seat's experience, cards and jackpot are read from playerInfos and
    /// applied, and cleanup runs 3.5 s after that.
    /// </summary>
    private void OnGameOver(int winnerSeat, long allAnte, ArrayList playerInfos)
    {
        Debug.LogError("1________gameOVER___:" + DateTime.Now + "    " + DateTime.Now.Millisecond);
        Log.Debug("Game Over");
        showCardBtn.SetActive(false);
        // The shared check-card flag is reset even when the game has already been left.
        InGamePlayerWidget.isCheckCard = false;
        if (CheckIfLeavedGame())
        {
            return;
        }
        _gState = State.STATE_GAME_END | State.PROCESSING;

        dealer.ClearHighlight();

        bool is_showJackPot = false;
        long getlottyValue = 0;

        InGamePlayerWidget winner = GetGamePlayerBySeat(winnerSeat);
        // The array is sized from the alive count minus the winner, so the winner must be one of
        // the alive seats or it is one slot short.
        InGamePlayerWidget[] toPlayers = new InGamePlayerWidget[GetAlivePlayerCount() - 1];
        int ii = 0;

        foreach (var player in playerWidgets)
        {
            if (player.IsAlive)
            {
                if (player.Player.seat != winnerSeat)
                {
                    toPlayers[ii++] = player;
                }
            }
        }

        delayAnimal = 0.3f;
        if (toPlayers.Length > 0)
        {
            delayAnimal = 3.5f;
            dealer.ShowCompAnim(winner, toPlayers, true, delegate
            {
                foreach (InGamePlayerWidget player in toPlayers)
                {
                    if (player != null)
                    {
                        player.OnCompLose();
                    }
                }
                Debug.LogError("1_1_______gameOVER___:" + DateTime.Now + "    " + DateTime.Now.Millisecond);

            });
        }

        // Chips fly at delayAnimal minus 0.3: immediately with no losers, at 3.2 s after a
        // comparison.
        FrameDelayCall.AddTime(delegate {
            
            dealer.TotalChipsFly(winner);

        }, delayAnimal-0.3f);

        FrameDelayCall.AddTime(delegate
        {

            Debug.LogError("_____________赢的玩家座位号__@:" + winnerSeat + "________&:" + winner.Player.nickname);

            foreach (InGamePlayerWidget player in playerWidgets)
            {
                if (player != null && !player.IsIdel )
                {
                    bool needOpenCards = false;
                    int expScore = 0;
                    string playCards = string.Empty;
                    // Each seat's row is found by matching "pos" to its server seat; a row that
                    // carries cards makes the seat reveal them after the comparison.
                    foreach (object info in playerInfos)
                    {
                        if (info == null)
                        {
                            continue;
                        }

                        Hashtable all = info as Hashtable;
                        if (all == null)
                        {
                            continue;
                        }
                        int seat = GameUtils.GetJsonIntSafely(all, "pos");
                        if (seat == player.Player.seat)
                        {
                            expScore = GameUtils.GetJsonIntSafely(all, "exp");
                            playCards = GameUtils.GetJsonStringSafely(all, "cs");
                            // Any row with a non-zero "lott" switches the winner display to the
                            // jackpot form; if several rows have one, the last one read is shown.
                            if (GameUtils.GetJsonLongSafely(all, "lott") != 0)
                            {
                                getlottyValue = GameUtils.GetJsonLongSafely(all, "lott");
                                is_showJackPot = true;
                            }
                            needOpenCards = !string.IsNullOrEmpty(playCards);
                            break;
                        }
                    }
                    if (player == winner)
                    {
                        Debug.LogError("_________________********_________赢得玩家是__:" + player.Player.nickname + "   " + player.Player.seat);

                    }
                    else
                    {
                        Debug.LogError("_________________********_________输的玩家是__:" + player.Player.nickname + "   " + player.Player.seat);
                    }
                    // Each non-idle seat receives its round result and experience score.
                    player.OnGameRoundEnd(player == winner, expScore);
                    _isChangeTable = false;
                    if (needOpenCards)
                    {
                        player.ShowCardsAfterComp(ParseCardsArray(playCards));
                    }
                }
            }

            Debug.LogError("2________gameOVER___:" + DateTime.Now + "    " + DateTime.Now.Millisecond);

            if (!is_showJackPot)
            {
                dealer.ShowWinner(winner, _gameNotifier.TotalAnte);
            }
            else
            {
                dealer.ShowWinner_getJackpot(winner, _gameNotifier.TotalAnte, getlottyValue);
            }
            JettonPond.PourToWinnerExt(winner.transform);

            // Invoked by name, so CancelInvoke("DelayCleanGameState") in the deal handler can run
            // this cleanup earlier.
            Invoke("DelayCleanGameState", 3.5f);
            _gameNotifier.EndGameRecord();

        },delayAnimal);
    }

    /// <summary>
    /// Ends a round by marking STATE_GAME_END | DONE, even when no longer in the game. If still in
    /// the game, it clears round data and the notifier cache, resets the showing seats, and cancels
    /// any pending delayed OnGameOver so it cannot settle into the next round.
    /// </summary>
    private void DelayCleanGameState()
    {
        _gState = State.STATE_GAME_END | State.DONE;

        // Outside the game only the state change above takes effect.
        if (!GameApplication.IsInGame)
        {
            return;
        }

        CleanGameData();
        _gameNotifier.CleanCacheData();

        foreach (InGamePlayerWidget player in playerWidgets)
        {
            if (player.IsShowing)
            {
                player.Reset();
            }
        }
        showCardBtn.SetActive(false);
        if (_delayHandleGameOver != null)
        {
            FrameDelayCall.removeTime(_delayHandleGameOver);
            _delayHandleGameOver = null;
        }

        if (_gameNotifier == null)
            return;

        ShowChipsManager.onlyOne.HideAddChips();
    }


    /// <summary>
    /// Resets the per-round bet limits and the all-in flag, disables the buttons, clears the table
    /// chips and sets every sprite in other_cards to one common sprite name, undoing
    /// showOtherCards.
    /// </summary>
    private void CleanGameData()
    {
        _refAnte = 0;
        _maxAllin = 0;
        _hasAllIn = false;

        OptButton.DisableOptButtons();
        dealer.SetTableantesState(false);
        JettonPond.ClearJettons();

        for (int i = 0; i < other_cards.Length; i++)
        {
            other_cards[i].spriteName = "poker_unknow";
        }
    }

    /// <summary>
    /// Builds the deal order clockwise from startSeat, wrapping modulo MAX_PLAYER_COUNT. The start
    /// seat always comes first, and other seats are included only if playing. With 5 seats and
    /// start 3, the visit order is 3, 4, 0, 1, 2.
    /// </summary>
    private void DealCardToPlayer(int startSeat, VoidDelegate onFinished)
    {
        Log.Debug("Game Start ==> 2: Deal Card");

        List<InGamePlayerWidget> targets = new List<InGamePlayerWidget>();
        int total = GameConfigs.MAX_PLAYER_COUNT;
        targets.Add(playerWidgets[startSeat]);
        int index = (startSeat + 1) % total;
        while (index != startSeat)
        {
            InGamePlayerWidget player = playerWidgets[index];
            if (player.IsPlaying)
                targets.Add(player);

            index = (index + 1) % total;
        }
        dealer.DispatchCard(targets.ToArray(), onFinished);
    }

    /// <summary>
    /// Only runs when _gState is below STATE_SHUFFLE, that is 0 or STATE_PREPARE. Otherwise neither
    /// the shuffle nor onFinished runs, so callers must reset the state first.
    /// </summary>
    private void StartShuffle(VoidDelegate onFinished)
    {
        Log.Debug("Game Start ==> 1: Shuffle");
        if (_gState < State.STATE_SHUFFLE)
        {
            _gState = State.STATE_SHUFFLE;
            dealer.DoShuffle(delegate
            {
                _gState |= State.DONE;

                if (onFinished != null) onFinished.Invoke();
            });
        }
    }

    /// <summary>
    /// Waits until dealing is DONE, retrying every second. It then animates antes from the banker
    /// clockwise through the playing seats in 0.2 s steps: the banker at once, the next player at
    /// 0.2 s, the one after at 0.4 s. Every playing seat's Uid must be a key of data, or the
    /// Dictionary indexer throws.
    /// </summary>
    private void BetBaseAnte(Dictionary<string, long> data)
    {
        if (!CheckGameStateAndDelayCallIfNeed(State.STATE_DEAL, delegate { BetBaseAnte(data); }, 1f))
        {
            return;
        }

        Log.Debug("Game Start ==> 3: Base Ante");
        int bankSeat = _gameNotifier.LocalBankerSeat;

        InGamePlayerWidget banker = playerWidgets[bankSeat];
        banker.DoCallAnte(data[banker.Player.Uid]);
        int playerBet = 1;
        int index = (bankSeat + 1) % GameConfigs.MAX_PLAYER_COUNT;
        while (index != bankSeat)
        {
            InGamePlayerWidget player = playerWidgets[index];
            if (player != null && player.IsPlaying)
            {
                FrameDelayCall.AddTime(delegate
                {
                    player.DoCallAnte(data[player.Player.Uid]);
                }, 0.2f * playerBet);
                ++playerBet;
            }
            index = (index + 1) % GameConfigs.MAX_PLAYER_COUNT;
        }

        dealer.NewUpdateTableAntes(_gameNotifier.TotalAnte, 0);
    }

    /// <summary>
    /// Sets up a turn. Deferred turns still pending are run first. A positive "sign" defers the
    /// turn by that many seconds and adds them to costtime, so the timer still ends on schedule:
    /// time 15, costtime 2 and sign 3 give costtime 5 and, 3 s later, a 10 s timer. For the local
    /// user, the "actions" bitmask drives the buttons; afterwards "base", "maxbet" and "maxallin"
    /// update the bet limits.
    /// </summary>
    private void OnPlayerTurn(Hashtable data)
    {
        Debug.LogError("=========轮到玩家操作＝＝＝＝＝＝＝＝＝:" + DateTime.Now + "   " + DateTime.Now.Millisecond);
        Log.Debug("On Player Turn:" + data.toJson());

        if (CheckIfLeavedGame())
        {
            return;
        }

        if (_delayHandleTurn != null && _delayHandleTurn.size > 0)
        {
            // Each deferred call removes itself from the list and reruns OnPlayerTurn with its
            // stored data.
            for (int i = 0, s = _delayHandleTurn.size; i < s; i++)
            {
                FrameDelayCall.CallTimeObj call = _delayHandleTurn[i];
                if (call != null)
                {
                    try
                    {
                        call.call();
                    }
                    catch (System.Exception e)
                    {
                        Log.Exception(e);
                    }
                }
            }
        }

        if (data.ContainsKey("sign"))
        {
            int delayTime = GameUtils.GetJsonIntSafely(data, "sign");
            if (delayTime > 0)
            {
                int totalCostTime = GameUtils.GetJsonIntSafely(data, "costtime");
                totalCostTime += delayTime;
                data["costtime"] = totalCostTime.ToString();

                // Removing "sign" makes the deferred rerun go straight to setup instead of being
                // deferred again.
                data.Remove("sign");

                FrameDelayCall.CallTimeObj callObj = null;
                callObj = FrameDelayCall.AddTime(delegate
                {
                    _delayHandleTurn.Remove(callObj);
                    OnPlayerTurn(data);
                }, delayTime);
                _delayHandleTurn.Add(callObj);

                return;
            }
        }


        int seat = GameUtils.GetJsonIntSafely(data, "turn");
        int localSeat = _gameNotifier.GetPlayerLocalSeat(seat);
        if (localSeat < 0 || localSeat >= GameConfigs.MAX_PLAYER_COUNT)
        {
            return;
        }

        float totalTime = float.Parse(GameUtils.GetJsonStringSafely(data, "time"));
        float costTime = float.Parse(GameUtils.GetJsonStringSafely(data, "costtime"));
        // Left time is the server's total minus the time already spent, floored at 1 s, so time 15
        // with costtime 14.5 still gives 1 s.
        float leftTime = Mathf.Max(totalTime - costTime, 1);

        InGamePlayerWidget player = playerWidgets[localSeat];
        // On timeout for the local user, operation is locked, open compare choosers on the other
        // seats are closed and all buttons are disabled.
        dealer.HighLightAndWaitCurTurn(player.transform, leftTime, delegate
        {
            dealer.ClearHighlight();
            if (player.IsLocalUser)
            {
                Log.Error("Player Operation Timeout.");
                _canOperate = false;

                for (int i = 1; i < GameConfigs.MAX_PLAYER_COUNT; ++i)
                {
                    InGamePlayerWidget pWidget = playerWidgets[i];
                    if (pWidget != null && pWidget.IsAlive)
                    {
                        pWidget.CloseCompChooser();
                    }
                }

                OptButton.DisableOptButtons();
            }
        });


        bool isLocalTurn = false;
        if (player.IsLocalUser)
        {
            Debug.LogError("__________________本机玩家————————————");
            Log.RichDebug("On Local User Turn.");
            _canOperate = true;
            InGameAudioHelper.PlayOnMyTurnAudio();
            int action = GameUtils.GetJsonIntSafely(data, "actions");
            // Walks the bits 1 to 64. Bit 1 enables both raise buttons; every other bit enables or
            // disables the button whose action value equals it, if that button exists. The call
            // bit also marks the turn as callable.
            for (int type = 1; type <= 0x40; type <<= 1)
            {
                if (type == 1 && (action & type) > 0)
                {
                    if (OptButton.sOptButtons.ContainsKey(OptButton.Action.ACT_RAISEx2))
                    {
                        OptButton.EnableOptButton(OptButton.Action.ACT_RAISEx2);
                    }
                    if (OptButton.sOptButtons.ContainsKey(OptButton.Action.ACT_RAISEx4))
                    {
                        OptButton.EnableOptButton(OptButton.Action.ACT_RAISEx4);
                    }
                }
                else if (OptButton.sOptButtons.ContainsKey((OptButton.Action)type))
                {
                    if ((action & type) > 0)
                    {
                        OptButton.EnableOptButton((OptButton.Action)type);
                        if (type == (int)OptButton.Action.ACT_SHOW)
                        {
                            ShowCardHint();
                        }

                        if (type == (int)OptButton.Action.ACT_CALL)
                        {
                            isLocalTurn = true;
                        }
                    }
                    else
                    {
                        OptButton.DisableOptButton((OptButton.Action)type);
                    }
                }
            }

            // The shared compare button shows compare if that bit is set, and otherwise show if
            // that bit is set.
            if ((action & (int)OptButton.Action.ACT_COMPARE) != 0)
            {
                Debug.LogError("__________#比牌");
                OptButton.SetCompareLabel(OptButton.Action.ACT_COMPARE);
                OptButton.EnableOptButton(OptButton.Action.ACT_COMPARE);
            }
            else if ((action & (int)OptButton.Action.ACT_SHOW) != 0)
            {
                Debug.LogError("__________#开牌");
                OptButton.SetCompareLabel(OptButton.Action.ACT_SHOW);
                OptButton.EnableOptButton(OptButton.Action.ACT_SHOW);
            }
            else
            {
                Debug.LogError("__________#没有show");
            }

            // Without the call bit, a dialog offering the store is shown; fold stays enabled
            // either way.
            if (!isLocalTurn)
            {
                AlertDialogBuilder.Builde(transform)
                    .SetContent(Localization.Localize("chip_NoEnough_inGame"))
                    .SetPositiveButton(true, Localization.Localize("recharge_inGame"), delegate { StoreFrame.ShowFrame(transform); })
                    .SetNegativeButton(true, Localization.Localize("cancel_inGame")).Show();
            }

            OptButton.EnableOptButton(OptButton.Action.ACT_FOLD);

            // Auto-call fires AUTO_CALL_TIME seconds later unless an action cancels it first.
            if (isLocalTurn && _autoCall)
            {
                CancelInvoke("InvokeAutoCall");
                Invoke("InvokeAutoCall", AUTO_CALL_TIME);
            }
        }
        else
        {
            OptButton.DisableOptButtons();
        }

        // These fields must be numeric strings; long.Parse throws on anything else, after the
        // buttons have already been set up.
        _refAnte = long.Parse(GameUtils.GetJsonStringSafely(data, "base"));
        _maxAnte = long.Parse(GameUtils.GetJsonStringSafely(data, "maxbet"));
        _maxAllin = long.Parse(GameUtils.GetJsonStringSafely(data, "maxallin"));

        InGamePlayerWidget selfPlayer = playerWidgets[0];

        // Checked cards on seat widget 0 double the call amount: base 100 becomes 200 once those
        // cards are checked.
        long realMaxBet = _refAnte;
        long realMaxAllIn = _maxAllin;
        if (selfPlayer.IsAlive && selfPlayer.HasCheckedCard)
        {
            realMaxBet = _refAnte * 2;
            realMaxAllIn = _maxAllin * 2;
        }

        if (player.IsLocalUser)
        {
            // The chip panel receives this call amount only on the local turn.
            ShowChipsManager.currentCallGolds = realMaxBet;
            ShowChipsManager.onlyOne.SetCurrentGolds();
            OptButton.SetCallLabel(OptButton.Action.ACT_CALL, selfPlayer.HasCheckedCard);
        }
    }

    public void ShowCardHint()
    {
    }

    // automatic invoking by unity message system
    private void InvokeAutoCall()
    {
        // Called only through Invoke and CancelInvoke by its name string, so renaming the method
        // silently stops auto-call.
        PlaceTableAction(OptButton.Action.ACT_CALL);
    }

    /// <summary>
    /// Returns true when both the given phase bit and DONE are set. Otherwise, if a call is given,
    /// it schedules that call to retry after delayTime and returns false; BetBaseAnte uses this to
    /// poll itself until dealing finishes.
    /// </summary>
    private bool CheckGameStateAndDelayCallIfNeed(int triggerState, FrameDelayCall.DelayCall call = null, float delayTime = 0.5f)
    {
        if ((_gState & triggerState) > 0 && (_gState & State.DONE) > 0)
        {
            return true;
        }

        if (call != null)
        {
            FrameDelayCall.AddTime(call, delayTime, this, true);
        }

        return false;
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Sends the local player's action as the action value zero-padded to four digits, followed by
    /// an amount or a seat: an action value of 3 with an amount of 200 gives "0003200". Checks go
    /// out as CMD_SHOW and everything else as CMD_CALL; compare sends its own command and returns
    /// early.
    /// </summary>
    public void PlaceTableAction(OptButton.Action action)
    {
        // Compare becomes show while isShow holds, so the compare case below runs only when isShow
        // is false.
        if(action == OptButton.Action.ACT_COMPARE && isShow){
            action = OptButton.Action.ACT_SHOW;
        }

        CancelInvoke("InvokeAutoCall");
        if (CheckIfLeavedGame())
        {
            return;
        }

        if (action != OptButton.Action.ACT_COMPARE && action != OptButton.Action.ACT_CHECK)
        {
            OptButton.DisableOptButtons();
        }

        if (action != OptButton.Action.ACT_CHECK)
        {
            ShowChipsManager.onlyOne.HideAddChips();
        }


        // Local operation is locked as soon as an action is sent; the next local turn unlocks it.
        _canOperate = false;
		string content = string.Empty;
        string actionStr = ((int)action).ToString().PadLeft(4, '0');
        InGamePlayerWidget player = playerWidgets[_gameNotifier.UserMeLocalSeat];
        if (player == null || !player.IsPlaying)
        {
            Log.Error("Player is not in game.");
        }

        long ante = 0;
        bool checkedCard = player.HasCheckedCard;

        switch (action)
        {
            case OptButton.Action.ACT_CALL:
                // The call amount starts from the chip panel's value and is capped at blindMaxAnte
                // (doubled for seen cards) before ClampAnte. With base 100, maxbet 1000, a blind
                // player and a panel value of 50, the cap leaves 50 and ClampAnte raises it to
                // 100.
                ante = ShowChipsManager.selfCallGolds;

                if (checkedCard)
                {
                    ante = ante < blindMaxAnte * 2 ? ante : blindMaxAnte * 2;
                }
                else
                {
                    ante = ante < blindMaxAnte ? ante : blindMaxAnte;
                }

                content = actionStr + ClampAnte(ante);
                Debug.LogError("___________#content____:" + content);
                break;

            case OptButton.Action.ACT_RAISEx2:
                // Both raise buttons send the plain raise action code. x2 is twice the base,
                // doubled again for seen cards, and is capped at blindMaxAnte like a call.
                actionStr = ((int)OptButton.Action.ACT_RAISE).ToString().PadLeft(4, '0');
                if (checkedCard)
                {
                    ante = _refAnte * 2 * 2;
                }
                else
                {
                    ante = _refAnte * 2;
                }

                if (checkedCard)
                {
                    ante = ante < blindMaxAnte * 2 ? ante : blindMaxAnte * 2;
                }
                else
                {
                    ante = ante < blindMaxAnte ? ante : blindMaxAnte;
                }
                content = actionStr + ClampAnte(ante);
                break;

            case OptButton.Action.ACT_RAISEx4:
                // x4 is four times the base, doubled for seen cards, and goes straight to
                // ClampAnte without the blindMaxAnte cap.
                actionStr = ((int)OptButton.Action.ACT_RAISE).ToString().PadLeft(4, '0');
                if (checkedCard)
                {
                    ante = _refAnte * 4 * 2;
                }
                else
                {
                    ante = _refAnte * 4;
                }

                content = actionStr + ClampAnte(ante);
                break;

            case OptButton.Action.ACT_AUTO_CALL:
                Log.Debug("This commond should never send to server.");
                return;

            case OptButton.Action.ACT_COMPARE:
                // With more than two players alive, the target field is 1; with two or fewer, it
                // is the server seat of the first alive widget from index 1 on. Index 0 is never
                // scanned.
                int alives = GetAlivePlayerCount();
                Log.Error("Alives Count:" + alives);
                for (int i = 1; i < GameConfigs.MAX_PLAYER_COUNT; ++i)
                {
                    InGamePlayerWidget w = playerWidgets[i];
                    if (w != null && w.IsAlive)
                    {
                        if (alives > 2)
                        {
                            content = actionStr + "1";
                            GameApplication.SendCmdToServer(CmdType.CMD_CALL, content);

                            OptButton.DisableOptButtons();
                            dealer.ClearHighlight();
                        }
                        else
                        {
                            OptButton.DisableOptButtons();
                            content = actionStr + w.Player.seat;
                            Log.Debug("Send Compare Commond:" + content);
                            GameApplication.SendCmdToServer(CmdType.CMD_CALL, content);
                            dealer.ClearHighlight();
                        }
                        break;
                    }
                }
                // Returns without the shared send below, because compare has already sent its
                // command.
                return;

            case OptButton.Action.ACT_FOLD:
                content = actionStr;
                Log.Debug("fold:" + content);
                break;

            default:
                content = actionStr;
                break;
        }

        Debug.LogError("Send Command:" + content);
        Log.RichDebug("Send Command:" + content);
        // Checking cards goes out under the show command type; every other action uses the call
        // command type.
        if (action != OptButton.Action.ACT_CHECK)
        {
            GameApplication.SendCmdToServer(CmdType.CMD_CALL, content);
        }
        else
        {
            GameApplication.SendCmdToServer(CmdType.CMD_SHOW, content);
        }
        // The turn highlight is kept after show and check and cleared after any other action.
        if (action != OptButton.Action.ACT_SHOW && action != OptButton.Action.ACT_CHECK)
        {
            dealer.ClearHighlight();
        }
    }

    /// <summary>
    /// Sends a compare aimed at the given widget's server seat, with the same four-digit action
    /// prefix. Operation and buttons are locked even when the target is no longer alive and nothing
    /// is sent.
    /// </summary>
    public void PlaceCompAction(InGamePlayerWidget toPlayer)
    {
        CancelInvoke("InvokeAutoCall");
        OptButton.DisableOptButtons();

        _canOperate = false;

        dealer.ClearHighlight();
        if (toPlayer.IsAlive)
        {
            int actionType = (int)OptButton.Action.ACT_COMPARE;
            string actionStr = actionType.ToString().PadLeft(4, '0');
            string content = actionStr + toPlayer.Player.seat;
            GameApplication.SendCmdToServer(CmdType.CMD_CALL, content);
        }
    }

    /// <summary>
    /// Raises ante to at least _refAnte and, until someone goes all-in, caps it at _maxAnte,
    /// doubled for seen cards. With base 100 and maxbet 1000, 50 becomes 100, and 1500 becomes 1000
    /// for a blind player but stays 1500 for a seen one (cap 2000).
    /// </summary>
    private long ClampAnte(long ante)
    {
        long result = Math.Max(ante, _refAnte);
        if (!_hasAllIn)
        {
            result = Math.Min(result, playerWidgets[_gameNotifier.UserMeLocalSeat].HasCheckedCard ? _maxAnte * 2 : _maxAnte);
        }
        return result;
    }

    /// <summary>
    /// Maps a server seat to its widget, returning null when the seat has no valid local seat.
    /// </summary>
    private InGamePlayerWidget GetGamePlayerBySeat(int seat)
    {
        int localSeat = _gameNotifier.GetPlayerLocalSeat(seat);
        if (localSeat >= 0 && localSeat < GameConfigs.MAX_PLAYER_COUNT)
        {
            return playerWidgets[localSeat];
        }
        return null;
    }

    /// <summary>
    /// Counts the alive widgets across every entry and expects no null entries.
    /// </summary>
    public int GetAlivePlayerCount()
    {
        int alives = 0;
        foreach (InGamePlayerWidget player in playerWidgets)
        {
            if (player.IsAlive)
            {
                ++alives;
            }
        }
        return alives;
    }

    /// <summary>
    /// Switching auto-call on during the local turn sends a call at once instead of waiting for the
    /// next turn.
    /// </summary>
    public void OnAutoCall(bool isToogle)
    {
        _autoCall = isToogle;
        if (_autoCall && _gameNotifier.CurTurnLocalSeat == _gameNotifier.UserMeLocalSeat && _canOperate)
        {
            PlaceTableAction(OptButton.Action.ACT_CALL);
        }
    }

    /// <summary>
    /// The back key leaves through the same path as the leave button.
    /// </summary>
    public bool OnBackKey()
    {
        LeaveGame();
        return false;
    }

    public void OnLeaveGame()
    {
        LeaveGame();
    }

    /// <summary>
    /// Leaving mid-round asks for confirmation unless forced, as on disconnect; otherwise the
    /// player leaves at once. Every path marks the game as left before changing scene, so late
    /// events are ignored, and Clean runs after the scene change is requested. ShouldAsyncTask is
    /// set immediately, even while the dialog is still open.
    /// </summary>
    public void LeaveGame(bool forceToLeave = false)
    {
        if (playerWidgets[_gameNotifier.UserMeLocalSeat].IsPlaying)
        {
            if (!forceToLeave)
            {
                AlertDialogBuilder.Builde(transform)
                                    .SetContent(Localization.Get("leave_game_hint"))
                                    .SetNegativeButton(true)
                                    .SetPositiveButton(true, delegate
                                    {
                                        _gState = State.STATE_LEAVED_GAME;
                                        PlayerManager.AsyncUserInfoIfNeed();
                                        GameApplication.GoToScene(Res.scenes.HALL_SCENE);
                                        Clean();
                                    })
                                    .Show();
            }
            else
            {
                _gState = State.STATE_LEAVED_GAME;
                PlayerManager.AsyncUserInfoIfNeed();
                GameApplication.GoToScene(Res.scenes.HALL_SCENE);
                Clean();
            }
        }
        else
        {
            _gState = State.STATE_LEAVED_GAME;
            PlayerManager.AsyncUserInfoIfNeed();
            GameApplication.GoToScene(Res.scenes.HALL_SCENE);
            Clean();
        }
        TaskFrame.ShouldAsyncTask = true;
    }

    /// <summary>
    /// Splits a card string into three two-character codes: "a1b2c3" gives "a1", "b2" and "c3".
    /// Null or empty input returns null, and a string shorter than six characters makes Substring
    /// throw.
    /// </summary>
    private string[] ParseCardsArray(string cardsStr)
    {
        if (string.IsNullOrEmpty(cardsStr))
        {
            return null;
        }
        string[] cards = new string[3];
        cards[0] = cardsStr.Substring(0, 2);
        cards[1] = cardsStr.Substring(2, 2);
        cards[2] = cardsStr.Substring(4, 2);
        return cards;
    }

    /// <summary>
    /// Tears down the screen: notifier state and chips are cleared, events and the back-key
    /// listener are removed, and then the socket is disconnected. The disconnect callback is
    /// already null when Disconnect runs, so it cannot start another LeaveGame. Any exception is
    /// logged and skips the remaining steps.
    /// </summary>
    public void Clean()
    {
        try
        {
            InGamePlayerWidget.isCheckCard = false;

            _gameNotifier.Clean();
            _gameNotifier = null;
            JettonPond.ClearJettons();

            Log.Info("InGameScreen => Clean() : unregister events.");
            UnRegisterGameEvent();
            UnRegisterTouchEvent();
            MonoApplication.UnregisteOnBackKeyListener(OnBackKey);

            Log.Info("InGameScreen => Clean() : Disconnect Socket if need.");
            GameApplication.sGameProxy.Disconnect();

            GameApplication.sInGameScreen = null;
            Log.Info("InGameScreen => Clean() : release resource.");
            System.GC.Collect();
            GameApplication.CollectResMem();
        }
        catch (System.Exception e)
        {
            Log.Exception(e);
        }
    }

    /// <summary>
    /// Cleans the round at once instead of waiting for the delayed cleanup, clears the turn
    /// highlight and resets the notifier for the next table; failures are only logged.
    /// </summary>
    public void ChangeTableClean()
    {
        try
        {
            DelayCleanGameState();
            dealer.ClearHighlight();
            _gameNotifier.ChangeTableClean();
            _isChangeTable = true;
            Debug.Log("玩家换桌");
        }
        catch (System.Exception e)
        {
            Log.Exception(e);
        }
    }

    #endregion

    #region Native Helper
    private void InternalDevTest()
    {
    }
    #endregion

    #region Defines
    /// <summary>
    /// Flag bits for _gState: PREPARE is 2, SHUFFLE 4, DEAL 8, IN_GAME 16, GAME_END 32 and
    /// LEAVED_GAME 64, and DONE at 0x8000 marks the current phase as finished. PROCESSING is 0, so
    /// OR-ing it in changes nothing.
    /// </summary>
    private struct State
    {
        private static int STATE_BASE = 1;
        public static int STATE_PREPARE = STATE_BASE << 1;
        public static int STATE_SHUFFLE = STATE_BASE << 2;
        public static int STATE_DEAL = STATE_BASE << 3;
        public static int STATE_IN_GAME = STATE_BASE << 4;
        public static int STATE_GAME_END = STATE_BASE << 5;
        public static int STATE_LEAVED_GAME = STATE_BASE << 6;
        public static int DONE = 0x8000;
        public static int PROCESSING = 0;
    }
    #endregion
}
