/*
 * Profile panel for the local player or an opponent. Assigning UserInfo copies a Player into every
 * label, bar and toggle. Edit callbacks write changes back into that same Player and raise a flag
 * per field. OnClose sends only the flagged fields in one modify request and resyncs user info on
 * success. ShowEnemyDetail opens the opponent variant with a delayed fade-in, and AddToFriendList
 * posts a friend request and appends the result to the shared friend list.
 */
using System;
using System.Text;
using UnityEngine;
using System.Collections;

public class UserInfoFrame : UIFrame
{

    public enum UserType
    {
        USER,
        ENEMY
    }

    /// <summary>
    /// Defaults to USER. Only ShowEnemyDetail sets ENEMY, which changes how Init locks fields and
    /// makes OnClose hide the parent.
    /// </summary>
    private UserType mType;

    public UILabel userName;
    public UILabel userId;
    public UITexture userAvatar;
    public UISprite vipIndicator;
    public UIToggle[] userSex;
    public UILabel userSexLabel;
    public UILabel userGolds;
    public UILabel userStarMoney;
    public UILabel userLevel;
    public UILabel userExp;
    public UILabel upgradeExp;
    public UISprite expProgress;
    public UILabel winRate;
    public UILabel winDesc;
    public UILabel userCharm;
    public UILabel userSignature;
    public UILabel userSignHint;
    public UIButton addBtn;
    public GameObject[] compEffects;
    public AvatarUploader avatarUploader;
    public GameObject avatarChangebtn;
    public VipInfo vipInfo;
    /// <summary>
    /// Groups the VIP widgets so they can be assigned as one serialized block in the inspector.
    /// </summary>
    [Serializable]
    public class VipInfo
    {
        public UILabel vipLevel;
        public UILabel vipExp;
        public UILabel vipLevelExpLimits;
        public UISprite vipProgress;
        public UILabel vipExpire;

        public void SetVipLevel(int level)
        {
            if (vipLevel != null)
            {
                vipLevel.text = "VIP" + level;
            }
        }

        public void SetVipExp(long curExp, long levelExp)
        {
            if (vipExp == null || vipLevelExpLimits == null)
                return;

            vipExp.text = curExp.ToString();
            vipLevelExpLimits.text = "/" + levelExp.ToString();
            // A zero cap leaves the bar empty instead of dividing by zero; for example, 30 of 120
            // fills a quarter.
            if (levelExp != 0)
                vipProgress.fillAmount = (float) curExp / levelExp;
            else
                vipProgress.fillAmount = 0;
        }

        public void SetVipExpireTimeStamp(int vipLevel, long timpStamp)
        {
            if (vipExpire != null)
            {
                // Non-VIP players get the expiry label hidden rather than filled.
                if (vipLevel > 0)
                {
                    Log.Error("Set Vip Expire Time Stamp:" + GameUtils.NormalizeTimpStamp(timpStamp));
                    vipExpire.text = String.Format(Localization.Get("vip_expire"), GameUtils.NormalizeTimpStamp(timpStamp));
                }
                else
                {
                    vipExpire.gameObject.SetActive(false);
                }
            }
        }
    }

    private Player _userInfo;
    /// <summary>
    /// Dirty flags set by the edit callbacks; OnClose reads them to choose which fields go into the
    /// request.
    /// </summary>
    private bool _hasNameChanged;
    private bool _hasSexChanged;
    private bool _hasSignatureChanged;
    private bool _hasCompEffectChanged;

    public Player UserInfo
    {
        get { return _userInfo; }
        set
        {
            _userInfo = value;

            if (GameConfigs.is_ver == 1)
            {//审核服的玩家ID对应特定的审核服用户名
                if (PlayerManager.PlayerInfo.Uid == _userInfo.Uid)
                {
                    if (PlayerPrefs.HasKey("verName"))
                        userName.text = PlayerPrefs.GetString("verName");
                    else
                        userName.text = HallManager.GetVerName();
                }
                else
                    userName.text = _userInfo.nickname;
            }
            else
            {
                userName.text = _userInfo.nickname;
            }


            if (_userInfo.cachedAvatar != null)
            {
                userAvatar.mainTexture = _userInfo.cachedAvatar;
            }
            userId.text = String.Format(Localization.Get("user_id"), _userInfo.Uid);
            // The custom format prints nothing for zero, so zero gets its own branch: 1234567
            // becomes $1,234,567, while 0 becomes $0.
            if (_userInfo.Golds != 0)
            {
                userGolds.text = "$" + _userInfo.Golds.ToString("#,###");
            }
            else
            {
                userGolds.text = "$" + _userInfo.Golds;
            }
            if (_userInfo.Stars != 0)
            {
                userStarMoney.text = _userInfo.Stars.ToString("#,###");
            }
            else
            {
                userStarMoney.text = _userInfo.Stars.ToString();
            }
            userLevel.text = "LV." + _userInfo.Level;
            if (userExp != null)
            {
                userExp.text = _userInfo.Exps.ToString();
            }
            if (upgradeExp != null)
            {
                upgradeExp.text = "/" + _userInfo.UpgradeExps;
                // Guards the division; for example, 50 of 200 exp fills the bar to 0.25.
                if (_userInfo.UpgradeExps > 0)
                {
                    expProgress.fillAmount = (float) _userInfo.Exps/_userInfo.UpgradeExps;
                }
                else
                {
                    expProgress.fillAmount = 0;
                }
            }
            userCharm.text = String.Format(Localization.Get("user_charm"), _userInfo.Charms);

            vipIndicator.gameObject.SetActive(_userInfo.VipLevel > 0);
            vipInfo.SetVipLevel(_userInfo.VipLevel);
            vipInfo.SetVipExp(_userInfo.VipPoint, _userInfo.VipUpPoint);
            vipInfo.SetVipExpireTimeStamp(_userInfo.VipLevel, _userInfo.VipDeadLine);

            int totalCount = _userInfo.GameRounds;
            int winCount = _userInfo.WinRounds;
            // With no games played, both labels fall back to zero text. Otherwise the rate uses
            // the P format, so 3 wins of 4 shows 0.75 as a two-decimal percentage, and the
            // description reads 3 wins and 1 loss.
            if (totalCount > 0)
            {
                String v = ((float) winCount/totalCount).ToString("P");
                winRate.text = String.Format(Localization.Get("user_win_rate"), v);
                int failCount = totalCount - winCount;
                winDesc.text = String.Format(Localization.Get("user_win_desc"), winCount, failCount);
            }
            else
            {
                winRate.text = String.Format(Localization.Get("user_win_rate"), "0.0%");
                winDesc.text = String.Format(Localization.Get("user_win_desc"), 0, 0);
            }

            // Only the local player's own panel sets the editable toggles; other players get a
            // read-only label. Any value other than m is shown as female.
            if (PlayerManager.PlayerInfo.Uid.Equals(_userInfo.Uid))
            {
                if (_userInfo.Sex.Equals("m"))
                {
                    userSex[0].value = true;
                    userSex[1].value = false;
                }
                else
                {
                    userSex[1].value = true;
                    userSex[0].value = false;
                }
            }
            else
            {
                if (_userInfo.Sex.Equals("m"))
                {
                    userSexLabel.text = Localization.Get("user_sex_male");
                }
                else
                {
                    userSexLabel.text = Localization.Get("user_sex_female");
                }
            }

            // The hint shows only while the signature is empty; OnClickSignature hides it once
            // editing starts.
            if (string.IsNullOrEmpty(_userInfo.SignatureStr))
            {
                userSignHint.gameObject.SetActive(true);
                userSignature.text = null;
            }
            else
            {
                userSignHint.gameObject.SetActive(false);
                userSignature.text = _userInfo.SignatureStr;
            }

            SetCompEffectType(_userInfo.CompEffectType);

            // If the shown player is already in the friend list, the add button is greyed and its
            // collider turned off so it cannot be pressed.
            if (addBtn != null && PlayerManager.friendList != null)
            {
                for (int i = 0; i < PlayerManager.friendList.Count; i++)
                {
                    if (PlayerManager.friendList[i].Uid.Equals(_userInfo.Uid))
                    {
                        addBtn.SetState(UIButtonColor.State.Disabled, true);
                        addBtn.GetComponent<BoxCollider>().enabled = false;
                        break;
                    }
                }
            }
        }
    }

    public override void Init(Transform parent)
    {
        base.Init(parent);

        if (avatarChangebtn != null)
        {
            // The avatar change button is hidden during a game.
            if (GameApplication.IsInGame)
                avatarChangebtn.SetActive(false);
        }

        if (mType == UserType.USER)
        {
            // Platform logins lock name, avatar and sex editing by disabling their colliders. A
            // null toggle ends Init early, leaving later toggles enabled.
            if (GameApplication.loginType == LoginManager.LoginType.LOGIN_PLATFORM)
            {
                BoxCollider boxCollider = userName.transform.parent.GetComponent<BoxCollider>();
                if (boxCollider != null)
                    boxCollider.enabled = false;

                if (avatarChangebtn != null)
                    avatarChangebtn.SetActive(false);

                if (userSex != null)
                {
                    foreach (var toggle in userSex)
                    {
                        if (toggle == null)
                            return;
                        boxCollider = toggle.GetComponent<BoxCollider>();
                        if (boxCollider != null)
                            boxCollider.enabled = false;
                    }
                }
            }
        }
    }

    private string LocalizationWithParams(string key, string param)
    {
        return String.Format(Localization.Get(key), param);
    }

    public void OnChangeName()
    {
        // Ignores empty text and unchanged names, so clearing the field never sets the flag.
        if (!UserInfo.nickname.Equals(userName.text) && !string.IsNullOrEmpty(userName.text))
        {
            _hasNameChanged = true;
            UserInfo.nickname = userName.text;
        }
    }

    public void OnChangeSex()
    {
        // Toggle 0 means m; anything else records f.
        string sex = userSex[0].value ? "m" : "f";
        if (!sex.Equals(UserInfo.Sex))
        {
            _hasSexChanged = true;
            UserInfo.Sex = sex;
        }
    }

    public void OnClickSignature()
    {
        userSignHint.gameObject.SetActive(false);
    }

    public void OnChangeSignature()
    {
        // Empty text is never recorded, so a signature cannot be cleared from here.
        if (!string.IsNullOrEmpty(userSignature.text) && !UserInfo.SignatureStr.Equals(userSignature.text))
        {
            _hasSignatureChanged = true;
            UserInfo.SignatureStr = userSignature.text;
        }
    }

    public void OnChooseEffect(GameObject gObj)
    {
        // Takes the last character of the clicked object's name as the index; for example, a name
        // ending in 2 gives 2. Only single digits work, and int.Parse throws on a non-digit.
        int index = int.Parse(gObj.name[gObj.name.Length - 1].ToString());
        // Must run before CompEffectType is updated, because SetCompEffectType uses the old value
        // to re-enable the previous choice's collider.
        SetCompEffectType(index);
        _hasCompEffectChanged = true;
        _userInfo.CompEffectType = index;
    }

    /// <summary>
    /// Activates the first child of the chosen entry as its check mark and turns off that entry's
    /// collider so it cannot be picked again. A collider is only rewritten when it is already on or
    /// belongs to the currently stored type, so other disabled entries stay disabled.
    /// </summary>
    private void SetCompEffectType(int index)
    {
        for (int i = 0; i < compEffects.Length; i++)
        {
            GameObject effect = compEffects[i];
            if (effect != null)
            {
                GameObject check = effect.transform.GetChild(0).gameObject;
                check.SetActive(i == index);
                BoxCollider boxC = effect.GetComponent<BoxCollider>();
                if (boxC.enabled || _userInfo.CompEffectType == i)
                    boxC.enabled = i != index;
            }
        }
    }

    public void AddToFriendList()
    {
        // Query-string request carrying the target uid and the cached session key; the callback
        // handles the reply asynchronously.
        string url = GameConfigs.sgServerFriendsUrl + "?ac=addfriend&uid=" + _userInfo.Uid + "&sk=" + PlayerManager.cachedSession;
        GameUtils.ExecQuery(url, (data) =>
        {
            Hashtable resultHash = MiniJSON.jsonDecode(data.ToString()) as Hashtable;
            // A reply without a state field counts as success because the default is 0. Any other
            // state returns with the button and friend list untouched.
            int state = GameUtils.GetJsonIntSafely(resultHash, "state", 0);
            if (state == 0)
            {
                Hashtable dataHash = GameUtils.GetJsonValueSafely(resultHash, "data") as Hashtable;
                Player newFriend = new Player();
                newFriend.FromJson(dataHash.toJson());
                if (PlayerManager.friendList != null)
                {
                    PlayerManager.friendList.Add(newFriend);
                }
            }
            else
            {
                return;
            }
            if (addBtn != null)
            {
                addBtn.SetState(UIButtonColor.State.Disabled, true);
                addBtn.GetComponent<BoxCollider>().enabled = false;
            }
            Toast.Build().SetContent(Localization.Get("add_friend_suc")).Show();
        }, BGHttpRequest.RequestType.TEXT);
    }

    public GameObject shadowObj;
    public static UserInfoFrame ShowEnemyDetail()
    {
        // Shows the enemy prefab under the root panel, then hides it while the shadow fades to 0.7
        // alpha over 0.3 s. After a 0.1 s delay it is shown again with the fade style.
        UserInfoFrame frame = (UserInfoFrame) UIFrame.ShowFrame(Res.Prefabs.ENEMY_INFO_PANEL,
            GameUtils.GetRootPanel().transform);
        frame.mType = UserType.ENEMY;
        frame.gameObject.SetActive(false);
        TweenAlpha.Begin(frame.shadowObj, 0.3f, 0.7f);
        FrameDelayCall.AddTime(() =>
        {
            frame.showStyle = ShowStyle.STYLE_FADE_IN_OUT;
            ShowFrame(frame);
            frame.gameObject.SetActive(true);
        }, 0.1f);
        return frame;
    }

    public void OnTouchOutSide()
    {
        Close();
    }

    public void ShowAvatarChooser()
    {
        avatarUploader.gameObject.SetActive(true);
    }

    public void CloseAvatarChooser()
    {
        avatarUploader.gameObject.SetActive(false);
    }

    public override void OnClose()
    {
        base.OnClose();
        // Builds a single modify_user_info request from the session key plus each flagged field.
        // Nickname and signature are URL-escaped; sex and the effect index are sent as is.
        StringBuilder modifyInfoUrl = new StringBuilder();
        modifyInfoUrl.Append(GameConfigs.sgServerRequestUrl)
            .Append("?");
        modifyInfoUrl.Append("ac=modify_user_info");
        modifyInfoUrl.Append("&").Append("sessionKey=").Append(PlayerManager.cachedSession);

        Debug.LogError("change info Url = " + GameConfigs.sgServerRequestUrl);

        bool hasChanged = false;
        bool hasChangedName = false;

        if (_hasNameChanged)
        {
            hasChanged = true;
            hasChangedName = true;
            modifyInfoUrl.Append("&").Append("nickname=").Append(Uri.EscapeDataString(UserInfo.nickname));
        }

        if (_hasSexChanged)
        {
            hasChanged = true;
            modifyInfoUrl.Append("&").Append("sex=").Append(UserInfo.Sex);
        }

        if (_hasSignatureChanged)
        {
            hasChanged = true;
            modifyInfoUrl.Append("&").Append("sign=").Append(Uri.EscapeDataString(UserInfo.SignatureStr));
        }

        if (_hasCompEffectChanged)
        {
            hasChanged = true;
            modifyInfoUrl.Append("&").Append("show_type=").Append(UserInfo.CompEffectType);
        }

        // Without flagged changes the panel just closes and nothing is sent.
        if (hasChanged)
        {
            GameUtils.ExecQuery(modifyInfoUrl.ToString(), (data) =>
            {
                Hashtable hashtable = MiniJSON.jsonDecode(data.ToString()) as Hashtable;
                Debug.Log("Modify result:" + hashtable.toJson() + "|" + GameConfigs.sgServerRequestUrl);

                if (hashtable != null)
                {
                    // A missing error field defaults to 1 and counts as failure.
                    int error = GameUtils.GetJsonIntSafely(hashtable, "error", 1);
                    Debug.Log("error=" + error);
                    if (error != 0)
                    {
                        // When a rejected request included a name, this shows the name error
                        // panel, resyncs user info and clears only the name flag; the other flags
                        // stay set.
                        if (hasChangedName)
                        {
                            ShowFrame(Res.Prefabs.CHANGE_NAME_ERROR, GameUtils.GetRootPanel().transform, ShowStyle.STYLE_DROP_DOWN_UP);
                            PlayerManager.AsyncUserInfoIfNeed();
                            _hasNameChanged = false;
                            hasChanged = false;
                            hasChangedName = false;
                        }
                        Log.Error("Change userinfo failed.");
                        return;
                    }
                    Close();
                    PlayerManager.AsyncUserInfoIfNeed();
                }
            });
        }
        else
        {
            Close();
        }

        // Enemy panels also hide their parent object; this runs right away, before the request
        // replies.
        if (mType == UserType.ENEMY)
        {
            transform.parent.gameObject.SetActive(false);
        }
    }
}
