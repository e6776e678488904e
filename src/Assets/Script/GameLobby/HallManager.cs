/*
 * Runs the lobby (hall) scene. Awake publishes the instance as GameApplication.sHallManager, and
 * Start then fills the player panel, wires the hall buttons, builds the room list and schedules
 * delayed work: the daily bonus and rate panel after 0.5 s, chat login after 1 s and account
 * preloading after 2 s. Button clicks end in ToShowFunctionFrame, ToShowEmailFrame or
 * OnStartGameClick. Room entry goes through PlaceEnterRoom, which checks gold limits before
 * loading GameScene. State is shared through GameApplication.sRoomData and
 * PlayerManager.PlayerInfo rather than held here.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
public class HallManager : MonoBehaviour
{
    private const int ENT_ROOM_CONNECTING = 1;

    private const int ENT_ROOM_CONNECTED = 2;

    private const int ENT_ROOM_CANCEL = 4;

    /// <summary>
    /// Inspector-assigned widgets for the player summary panel. Serializable so Unity shows and
    /// fills the nested fields on the HallManager component.
    /// </summary>
    [Serializable]
    public class PlayerBrief
    {
        public UILabel playerName;

        public UITexture playweAvatar;

        public UILabel playerGolds;

        public UILabel playerLevel;

        public GameObject vipIcon;

        /// <summary>
        /// When GameConfigs.is_ver is 1 the passed name is ignored and an anonymous name is shown
        /// instead. That name is read from PlayerPrefs "verName", or created and stored by
        /// GetVerName, so the same name survives across sessions.
        /// </summary>
        public void SetPlayerName(string name)
        {
            if (GameConfigs.is_ver != 1)
            {
                this.playerName.text = name;
            }
            else
            {
                if (PlayerPrefs.HasKey("verName"))
                {
                    this.playerName.text = PlayerPrefs.GetString("verName");
                }
                else
                {
                    this.playerName.text = HallManager.GetVerName();
                }
            }
        }

        /// <summary>
        /// Zero is special-cased because the "#,###" format turns 0 into an empty string. For
        /// example, 1234567 becomes "$1,234,567" with the current culture's group separator. Note
        /// that the zero case has a space after the sign and the others do not.
        /// </summary>
        public void SetGolds(long golds)
        {
            if (golds == 0)
            {
                this.playerGolds.text = "$ 0";
            }
            else
            {
                this.playerGolds.text = "$" + golds.ToString("#,###");
            }
        }

        /// <summary>
        /// A null texture leaves the current avatar in place. RefreshUserInfo relies on this when
        /// no avatar has been cached yet.
        /// </summary>
        public void SetAvatar(Texture avatar)
        {
            if (avatar != null)
            {
                this.playweAvatar.mainTexture = avatar;
            }
        }

        public void SetLevel(int level)
        {
            this.playerLevel.text = "Lv." + level;
        }

        /// <summary>
        /// Saves the displayed name, the cached session token and the login type as JSON under
        /// "last_login_info". It reads the label text, so in is_ver 1 mode the generated name is
        /// stored, not the nickname.
        /// </summary>
        public void PersistantLoginInfo()
        {
            Hashtable ret = new Hashtable();
            ret.Add("uname", this.playerName.text);
            ret.Add("token", PlayerManager.cachedSession);
            ret.Add("login_type", (int)GameApplication.loginType);
            PlayerPrefs.SetString("last_login_info", MiniJsonExtensions.toJson(ret));
        }
    }

    /// <summary>
    /// Serializable holder for the hall's clickable buttons, assigned in the inspector.
    /// </summary>
    [Serializable]
    public class HallScreenListener
    {
        public UIEventListener setting;

        public UIEventListener store;

        public UIEventListener vip;

        public UIEventListener task;

        public UIEventListener userInfo;

        public UIEventListener giftBag;

        public UIEventListener rankingList;

        public UIEventListener roulette;

        public UIEventListener slots;

        public UIEventListener ladder;

        public UIEventListener startGame;

        public UIEventListener friendPanel;

        public UIEventListener emailPanel;

        public UIEventListener helpPanel;

        public UIEventListener matchInfo;


        /// <summary>
        /// Reads GameApplication.sHallManager, so it must run after Awake has set it; Start calls
        /// it. Only emailPanel and startGame get their own handlers. The rest share
        /// ToShowFunctionFrame, which tells them apart by the sender object. Calling this twice
        /// adds each handler twice.
        /// </summary>
        public void RegiesterListeners()
        {
            HallManager ctrl = GameApplication.sHallManager;
            this.setting.onClick += ctrl.ToShowFunctionFrame;
            this.store.onClick += ctrl.ToShowFunctionFrame;
            this.vip.onClick += ctrl.ToShowFunctionFrame;
            this.task.onClick += ctrl.ToShowFunctionFrame;
            this.userInfo.onClick += ctrl.ToShowFunctionFrame;
            this.rankingList.onClick += ctrl.ToShowFunctionFrame;
            this.roulette.onClick += ctrl.ToShowFunctionFrame;
            this.slots.onClick += ctrl.ToShowFunctionFrame;
            this.ladder.onClick += ctrl.ToShowFunctionFrame;
            this.giftBag.onClick += ctrl.ToShowFunctionFrame;
            this.friendPanel.onClick += ctrl.ToShowFunctionFrame;
            this.emailPanel.onClick += ctrl.ToShowEmailFrame;
            this.helpPanel.onClick += ctrl.ToShowFunctionFrame;
            this.startGame.onClick += ctrl.OnStartGameClick;
            this.matchInfo.onClick += ctrl.ToShowFunctionFrame;
        }
    }

    public GameObject bonus_btn;

    public HallManager.PlayerBrief playerInfo;

    public HallManager.HallScreenListener listeners;

    public RoomController roomCtrl;

    public MailController mailController;

    public DailyBonusFrame dailyBonus;

    public ObtainBonusAnim obtainGoldAnim;

    private bool _hallUIIsReady = false;

    private ProgressDialog _progress;

    private static UIEventListener.VoidDelegate hr;

    /// <summary>
    /// Picks a six-digit number from 100000 to 999998, because Next excludes the upper bound. It
    /// persists the result so SetPlayerName finds it next time.
    /// </summary>
    public static string GetVerName()
    {
        var name = string.Empty;
        System.Random r = new System.Random();
        name = r.Next(100000, 999999).ToString();
        PlayerPrefs.SetString("verName", name);
        return name;
    }

    public bool UIIsReady
    {
        get
        {
            return (this._hallUIIsReady);
        }
    }

    /// <summary>
    /// Reads GameApplication.sRoomData on every access, so a replaced RoomData is seen immediately.
    /// </summary>
    private RoomData _roomData
    {
        get
        {
            return (GameApplication.sRoomData);
        }
    }

    /// <summary>
    /// Runs before Start, so other objects can reach this manager through
    /// GameApplication.sHallManager from their own Start.
    /// </summary>
    private void Awake()
    {
        GameApplication.sHallManager = this;
        GameApplication.SetCurScene("HallScene");
    }

    /// <summary>
    /// Order matters: RegiesterListeners needs sHallManager from Awake, and _hallUIIsReady is set
    /// only after all setup, so UIIsReady stays false during it. Bonus and rate checks wait 0.5 s
    /// and recheck IsInHall, because the scene may have been left by then. Invoke calls methods by
    /// name, so renaming SetupChatServer or PreLoadAcountData silently disables them.
    /// </summary>
    private void Start()
    {
        Debug.Log("抽水率（pumpingrate）==>" + PlayerManager.PlayerInfo.pumpingrate);
        //判断加载游戏里有没有异常
        PromptBox();
        SetupPlayerInfo();
        //新的需求，爆炸版本，没有领取金币的图标;
        if (GameConfigs.is_ver != 1)
        {
            // The bonus button shows only when is_ver is not 1, matching the comment above about
            // that mode having no gold-claim icon.
            this.bonus_btn.SetActive(true);
        }
        else
        {
            this.bonus_btn.SetActive(false);
        }
        this.listeners.RegiesterListeners();
        FrameDelayCall.AddTime(() =>
        {
            if (PlayerManager.sBonusData != null && (PlayerManager.sBonusData.ContainsKey(PlayerManager.BonusType.DAILY_BONUS) && GameApplication.IsInHall))
            {
                this.dailyBonus.Show();
            }
            if ("RateStar".Equals(PlayerManager.sMobileNotice))
            {
                UIFrame.ShowFrame(Res.Prefabs.RATE_PANEL, GameUtils.GetUIRoot().transform);
            }
        }
        , 0.5f);
        if (this._roomData.roomInfos != null)
        {
            // Copies the room dictionary's values into a list for RoomController, so the list's
            // order follows the dictionary's enumeration.
            System.Collections.Generic.List<RoomInfo> list = new System.Collections.Generic.List<RoomInfo>(this._roomData.roomInfos.Values);
            this.roomCtrl.SetupRoomList(list);
        }
        // Online counts are refreshed only if a chat notifier already exists. Otherwise the
        // notifier is created later by SetupChatServer.
        if (GameApplication.sChatServerNotifier != null)
        {
            RefreshOnLineUserData();
        }
        MonoApplication.RegisteOnBackKeyListener(OnBackKey);
        base.Invoke("SetupChatServer", 1f);
        if (GameConfigs.GameSetting.MusicOn)
        {
            GameApplication.AudioController.PlayerMainBgAudio();
        }
        base.Invoke("PreLoadAcountData", 2f);
        this._hallUIIsReady = true;
    }

    /// <summary>
    /// LoadingScene.result above zero means the previous load reported a problem, and a prompt
    /// fades in over 1 s. After 2.5 s it fades out over 2 s and is destroyed 1.2 s after the fade
    /// ends. The result is then reset to 0, so the prompt appears once per failure.
    /// </summary>
    void PromptBox()
    {
        if (LoadingScene.result > 0)
        {
            var game_prom_pref = Res.LoadGameObject(Res.Prefabs.PromptDialogBox, true);
            game_prom_pref.transform.parent = this.transform;
            game_prom_pref.transform.localScale = new Vector3(1f, 1f, 1f);
            game_prom_pref.transform.localPosition = new Vector3(0f, 0f, 0f);

            TweenAlpha tw = null;
            tw = game_prom_pref.GetComponent<TweenAlpha>();
            if (tw == null)
            {
                tw = game_prom_pref.AddComponent<TweenAlpha>();
            }
            tw.style = UITweener.Style.Once;
            tw.duration = 1f;
            tw.from = 0f;
            tw.to = 1f;

            //添加延时显示异常提示框关闭的方法；
            FrameDelayCall.AddTime(() =>
            {
                // The prompt may already be gone, for example through a scene change; Unity's null
                // comparison catches destroyed objects too.
                if (game_prom_pref == null)
                {
                    return;
                }
                TweenAlpha.Begin(game_prom_pref, 2f, 0f).SetOnFinished(() =>
                {
                    GameObject.Destroy(game_prom_pref, 1.2f);
                });
            }, 2.5f);

            LoadingScene.result = 0;
        }
    }

    /// <summary>
    /// Runs 2 s after Start, so it first checks that the player is still in the hall. It then loads
    /// the friend list if missing, lights the task and gift-bag buttons when rewards are waiting,
    /// and asks the chat server for tasks.
    /// </summary>
    private void PreLoadAcountData()
    {
        if (!GameApplication.IsInHall)
        {
            return;
        }

        if (PlayerManager.friendList == null)
        {
            PlayerManager.LoadFriendList(null);
        }

        if (TaskFrame.HasUnAcceptTask)
        {
            EnableTaskBonusAvailableAnim(true);
        }

        if (TaskFrame.ShouldAsyncTask && GameApplication.sChatServerNotifier != null)
        {
            GameApplication.sChatServerNotifier.LoadTaskList();
        }

        if (LevelBonusFrame.CanAcceptBonus)
        {
            GameApplication.sHallManager.EnableLevelBonusAvailableAnim(true);
        }
    }

    /// <summary>
    /// Text fields are set at once. A missing avatar is fetched asynchronously by username and
    /// cached on PlayerInfo, so later calls and RefreshUserInfo reuse it without another request.
    /// </summary>
    private void SetupPlayerInfo()
    {
        this.playerInfo.SetPlayerName(PlayerManager.PlayerInfo.nickname);
        this.playerInfo.SetGolds(PlayerManager.PlayerInfo.Golds);
        this.playerInfo.SetLevel(PlayerManager.PlayerInfo.Level);
        this.playerInfo.vipIcon.SetActive(PlayerManager.PlayerInfo.VipLevel > 0);
        if (PlayerManager.PlayerInfo.cachedAvatar == null)
        {
            GameUtils.GetAvatarByName(PlayerManager.PlayerInfo.Username, delegate(Texture data)
                {
                    if (data != null)
                    {
                        this.playerInfo.SetAvatar(data);
                        PlayerManager.PlayerInfo.cachedAvatar = data;
                    }
                }
            );
        }
        else
        {
            this.playerInfo.SetAvatar(PlayerManager.PlayerInfo.cachedAvatar);
        }
    }

    /// <summary>
    /// The notifier must be created before LoginToChatServer is called on it.
    /// </summary>
    private void SetupChatServer()
    {
        GameApplication.SetupChatServerNotifier();
        GameApplication.sChatServerNotifier.LoginToChatServer();
    }

    /// <summary>
    /// Skips the gold checks in PlaceEnterRoom: it marks room "1" as pending and passes "0","0" to
    /// LoadingScene before loading GameScene.
    /// </summary>
    public void FastStart()
    {
        _roomData.pengdingRoomId = "1";
        LoadingScene.SetRoomId("0", "0");
        GameApplication.GoToSceneExt("GameScene");
    }

    /// <summary>
    /// Returns without action for an empty id, a missing room table or an unknown room. It then
    /// compares the player's gold with the room limits, where an upGolds of 0 means no upper cap.
    /// Example: lowGolds 1000 with 500 gold opens the buy dialog. upGolds 2000 with 5000 gold shows
    /// the over-limit notice. upGolds 0 with 5000 gold enters the room.
    /// </summary>
    public void PlaceEnterRoom(string roomId)
    {
        if (string.IsNullOrEmpty(roomId))
        {
            Log.Error("Room Id is Null or Empty.");
            return;
        }

        var roomInfos = _roomData.roomInfos;
        if (roomInfos == null)
        {
            return;
        }
        var roomInfo = null as RoomInfo;
        if (roomInfos.ContainsKey(roomId))
        {
            roomInfo = roomInfos[roomId];
        }
        if (roomInfo == null)
        {
            // not enter room
            Log.Error("No such room, something is wrong.");
            return;
        }

        if (roomInfo.lowGolds > PlayerManager.PlayerInfo.Golds)
        {
            //金币不足

            AlertDialogBuilder.Builde(transform)
                .SetContent(Localization.Localize("enter_room_limit"))
                .SetPositiveButton(true, Localization.Localize("vip_Buy"), (go) =>
                {
                    // The positive button of the low-gold dialog leads straight to the store.
                    StoreFrame.ShowFrame(this.transform);
                })
                .SetNegativeButton(false)
                .Show();
        }
        else if (PlayerManager.PlayerInfo.Golds > roomInfo.upGolds && roomInfo.upGolds != 0)
        {
            //金币超出上限
            AlertDialogBuilder.Builde(transform)
                .SetContent(Localization.Localize("enter_room_limit3"))
                .SetPositiveButton(true, (go) =>
                {

                })
                .SetNegativeButton(false)
                .Show();
        }
        else
        {
            //可以准备进入房间
            Debug.LogError("______________进入的房间id等于多少______*:"+roomId);
            // The pending id is stored before the scene switch so GameScene can read which room
            // was chosen.
            _roomData.pengdingRoomId = roomId;
            LoadingScene.SetRoomId(roomId, "1");
            GameApplication.GoToSceneExt("GameScene");
        }
    }

    /// <summary>
    /// Finds the prefab by comparing the sender with each registered button's GameObject. Store
    /// opens its own frame and returns early. An unmatched sender keeps PREFABS_NONE and the
    /// default fade style.
    /// </summary>
    public void ToShowFunctionFrame(GameObject gObj)
    {
        var prefab = Res.Prefabs.PREFABS_NONE;
        UIFrame.ShowStyle frameShowStyle = UIFrame.ShowStyle.STYLE_FADE_IN_OUT;
        if (gObj == listeners.setting.gameObject)
        {
            prefab = Res.Prefabs.SETTING_PANEL;
            frameShowStyle = UIFrame.ShowStyle.STYLE_DROP_DOWN_UP;
        }
        else if (gObj == listeners.store.gameObject)
        {
            StoreFrame.ShowFrame(this.transform);
            return;
        }
        else if (gObj == listeners.matchInfo.gameObject)
        {
            prefab = Res.Prefabs.MATCH_INFO_PANEL;
        }
        else if (gObj == listeners.vip.gameObject)
        {
            prefab = Res.Prefabs.VIP_PANEL;
        }
        else if (gObj == listeners.task.gameObject)
        {
            prefab = Res.Prefabs.TASK_PANEL;
        }
        else if (gObj == listeners.userInfo.gameObject)
        {
            prefab = Res.Prefabs.USER_INFO_PANEL;
            frameShowStyle = UIFrame.ShowStyle.STYLE_FLY_IN_OUT;
        }
        else if (gObj == listeners.roulette.gameObject)
        {
            prefab = Res.Prefabs.ROULETTE_PANEL;
        }
        else if (gObj == listeners.slots.gameObject)
        {
            prefab = Res.Prefabs.SLOTS_PANEL;
        }
        else if (gObj == listeners.giftBag.gameObject)
        {
            prefab = Res.Prefabs.GIFT_PANEL;
        }
        else if (gObj == listeners.friendPanel.gameObject)
        {
            prefab = Res.Prefabs.FRIENDS_PANEL;
        }
        else if (gObj == listeners.helpPanel.gameObject)
        {
            prefab = Res.Prefabs.HELP_PANEL;
        }
        else if (gObj == listeners.rankingList.gameObject)
        {
            prefab = Res.Prefabs.RANKING_FRAME;
        }

        UIFrame frame = UIFrame.ShowFrame(prefab, transform, frameShowStyle);
        // The user-info frame needs the player data after it is shown, and the cast assumes that
        // prefab creates a UserInfoFrame.
        if (frame != null && gObj == listeners.userInfo.gameObject)
        {
            ((UserInfoFrame)frame).UserInfo = PlayerManager.PlayerInfo;
        }
    }

    public void ToShowEmailFrame(GameObject gObj)
    {
        mailController.ShowMailPanel();
    }

    /// <summary>
    /// Tries the room saved under "room_record" first. Otherwise it enters the first room
    /// CanEnterRoom accepts, in the room table's enumeration order. If none qualifies it shows the
    /// "enter_room_limit2" notice. It does nothing until room data has loaded.
    /// </summary>
    public void OnStartGameClick(GameObject gObj)
    {
        if (_roomData.roomInfos == null)
        {
            return;
        }
        string recordRoomId = SessionRecorder.GetStringRecord("room_record");
        if (!string.IsNullOrEmpty(recordRoomId) && _roomData.CanEnterRoom(recordRoomId))
        {
            PlaceEnterRoom(recordRoomId);
        }
        else
        {
            foreach (string roomId in _roomData.roomInfos.Keys)
            {
                if (_roomData.CanEnterRoom(roomId))
                {
                    PlaceEnterRoom(roomId);
                    return;
                }
            }

            AlertDialogBuilder.Builde(this.transform)
            .SetContent(Localization.Get("enter_room_limit2"))
            .SetNegativeButton(false)
            .SetPositiveButton(true)
            .Show();
        }
    }

    /// <summary>
    /// Both reward animations are played by the same ObtainBonusAnim component.
    /// </summary>
    public void ShowObtainGoldAnim(long gold)
    {
        obtainGoldAnim.ObtainJettons(gold);
    }

    public void ShowObtainStarAnim(int stars)
    {
        obtainGoldAnim.ObtainStars(stars);
    }

    /// <summary>
    /// Updates the UI fields depends on player info. 
    /// </summary>
    public void RefreshUserInfo()
    {
        this.playerInfo.SetPlayerName(PlayerManager.PlayerInfo.nickname);
        this.playerInfo.SetGolds(PlayerManager.PlayerInfo.Golds);
        this.playerInfo.SetLevel(PlayerManager.PlayerInfo.Level);
        this.playerInfo.vipIcon.SetActive(PlayerManager.PlayerInfo.VipLevel > 0);
        this.playerInfo.SetAvatar(PlayerManager.PlayerInfo.cachedAvatar);
    }

    /// <summary>
    /// Turns the chat server's per-room user lists into per-room counts; for example, a key holding
    /// three names becomes count 3. It requires sChatServerNotifier to be set, as Start checks
    /// before calling it.
    /// </summary>
    public void RefreshOnLineUserData()
    {
        Debug.LogError("____________******:RefreshOnLineUserData" + System.DateTime.Now + "    " + System.DateTime.Now.Millisecond);
        Dictionary<string, List<string>> onlineInfo = GameApplication.sChatServerNotifier.RoomOnLineData;
        Dictionary<string, int> roomOnlineDic = new Dictionary<string, int>();
        foreach (string key in onlineInfo.Keys)
        {
            Debug.LogError("____在线房间Key:" + key + "_____数量：" + onlineInfo[key].Count);
            roomOnlineDic.Add(key, onlineInfo[key].Count);
        }
        roomCtrl.RefreshRoomOnlinesData(roomOnlineDic);
    }

    /// <summary>
    /// Swaps both the sprite and the button's normal sprite so hover and press states keep the lit
    /// look. It loops the "Anim_Level_bonus" clip when enabled. On disable, scale and rotation are
    /// reset because stopping the clip leaves the transform at whatever frame it reached. Sprites
    /// change even if there is no Animation component.
    /// </summary>
    public void EnableLevelBonusAvailableAnim(bool enable)
    {
        if (this.listeners.giftBag != null)
        {
            var anim = this.listeners.giftBag.animation;
            var sprite = this.listeners.giftBag.GetComponent<UISprite>();
            var button = this.listeners.giftBag.GetComponent<UIButton>();
            if (sprite != null)
            {
                sprite.spriteName = enable ? "btn_lvl_bonus_light" : "btn_lvl_bonus";
                sprite.MakePixelPerfect();
            }

            if (button != null)
            {
                button.normalSprite = enable ? "btn_lvl_bonus_light" : "btn_lvl_bonus";
            }

            if (anim != null)
            {
                if (enable)
                {
                    anim.wrapMode = WrapMode.Loop;
                    anim.Play("Anim_Level_bonus");
                }
                else
                {
                    anim.Stop("Anim_Level_bonus");
                    this.listeners.giftBag.transform.localScale = Vector3.one;
                    this.listeners.giftBag.transform.localRotation = Common.Constants.Quaternion_zero;
                }
            }
        }
    }

    /// <summary>
    /// Same idea as the level-bonus version, but it returns before touching any sprite when the
    /// button has no Animation component.
    /// </summary>
    public void EnableTaskBonusAvailableAnim(bool enable)
    {
        if (this.listeners.task != null)
        {
            var anim = this.listeners.task.animation;
            var sprite = this.listeners.task.GetComponent<UISprite>();
            var button = this.listeners.task.GetComponent<UIButton>();
            if (anim == null)
            {
                return;
            }
            if (enable)
            {
                anim.wrapMode = WrapMode.Loop;
                anim.Play("Anim_Task");
                if (sprite != null)
                {
                    sprite.spriteName = "btn_task_normal_light";
                    sprite.MakePixelPerfect();
                }

                if (button != null)
                {
                    button.normalSprite = "btn_task_normal_light";
                }
            }
            else
            {
                anim.Stop("Anim_Task");
                this.listeners.task.transform.localScale = Vector3.one;
                this.listeners.task.transform.localRotation = Common.Constants.Quaternion_zero;
                if (sprite != null)
                {
                    sprite.spriteName = "btn_task_normal";
                    sprite.MakePixelPerfect();
                }

                if (button != null)
                {
                    button.normalSprite = "btn_task_normal";
                }
            }
        }
    }

    /// <summary>
    /// The hall's back key logs the player out.
    /// </summary>
    private bool OnBackKey()
    {
        GameApplication.LogOut();
        return false;
    }

    /// <summary>
    /// Unregisters the back-key handler so a destroyed hall is not called back, then forces a
    /// garbage collection. OnDestroy calls it.
    /// </summary>
    public void Clean()
    {
        MonoApplication.UnregisteOnBackKeyListener(OnBackKey);
        System.GC.Collect();
    }

    public void OnDestroy()
    {
        Clean();
    }
}
