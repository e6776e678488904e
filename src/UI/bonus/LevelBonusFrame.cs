/*
 * Shows a panel that unlocks a gift once the player reaches a required level, together with the
 * player's level and experience. On start it decodes the level-bonus JSON cached in PlayerManager
 * and fills in the required level, the gift rows and the notice text. It then enables or greys out
 * the claim button. Claiming sends the shown level and the cached session to the server. A zero
 * "ret" stores the returned bonus data, rebuilds the panel through the same setup method and
 * refreshes the player info. A separate path sends a typed code to an exchange endpoint and shows
 * a localized message for each result code.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class LevelBonusFrame : UIFrame {
    public UILabel levelRestrict;

    public GameObject giftDesc;
    public GameObject giftDesc_TW;

    public UIGrid giftList;
    public UIButton unpackGiftBtn;

    public UILabel notice;

    public ParticleSystem shinningEffect;

    /// <summary>
    /// User exp and  user level
    /// </summary>
    public UILabel userLevel;
    public UILabel userExp;
    public UILabel upgradeExp;
    public UISprite expProgress;

    /// <summary>
    /// Shared by every instance. With its default of 0, any player level of zero or more makes
    /// CanAcceptBonus true.
    /// </summary>
    public static int LevelThresHold = 0;

    public static bool CanAcceptBonus { 
        get { return PlayerManager.PlayerInfo.Level >= LevelThresHold; }
    }

    // Use this for initialization
    private void Start() {
        base.Start();
        SetupLevelBonus();

        SetUserLevel();
    }

    private void SetUserLevel() {
        userLevel.text = "LV." + PlayerManager.PlayerInfo.Level;

        if(userExp != null) {
            userExp.text = PlayerManager.PlayerInfo.Exps.ToString();
        }

        if(upgradeExp != null) {
            upgradeExp.text = "/" + PlayerManager.PlayerInfo.UpgradeExps.ToString();

            // The guard keeps a zero requirement from dividing by zero and leaves the bar empty
            // instead. For example, 30 of 120 exp fills the bar to 0.25. The bar is only touched
            // when the upgradeExp label exists.
            if(PlayerManager.PlayerInfo.UpgradeExps > 0) {
                expProgress.fillAmount = (float)PlayerManager.PlayerInfo.Exps / PlayerManager.PlayerInfo.UpgradeExps;
            } else {
                expProgress.fillAmount = 0.0f;
            }
        }
    }

    /// <summary>
    /// Runs at start and again after a successful claim, so the gift list must be rebuilt from
    /// whatever children the grid already holds. If no bonus data is cached, it returns and nothing
    /// is filled in.
    /// </summary>
    private void SetupLevelBonus() {
        if(PlayerManager.sBonusData == null) {
            return ;
        }

        string jsonData = PlayerManager.sBonusData[PlayerManager.BonusType.LEVEL_BONUS];
        Debug.LogError("_________#:" + jsonData);
        Hashtable bonus = MiniJSON.jsonDecode(jsonData) as Hashtable;
        Log.RichDebug("Level Bonus:" + bonus.toJson());

        // Falls back to a required level of 5 when the JSON has no "level". UnPackBonus later
        // sends this label text back as its level parameter.
        int restrictLevel = GameUtils.GetJsonIntSafely(bonus, "level", 5);
        levelRestrict.text = restrictLevel.ToString();

        BoxCollider btnCollider = unpackGiftBtn.GetComponent<BoxCollider>();
        UILabel btnLabel = unpackGiftBtn.GetComponentInChildren<UILabel>();

        // The button is disabled, with its collider off, only when the required level is above the
        // player's. An equal level can claim: required 5 at level 5 leaves the button enabled.
        if(restrictLevel > PlayerManager.PlayerInfo.Level) {
            unpackGiftBtn.SetState(UIButtonColor.State.Disabled, true);
            btnCollider.enabled = false;
            if(btnLabel) {
                btnLabel.color = Color.gray;
            }
        } else {
            unpackGiftBtn.SetState(UIButtonColor.State.Normal, true);
            btnCollider.enabled = true;
            if(btnLabel) {
                btnLabel.color = Color.white;
            }
        }


        ArrayList gifts = GameUtils.GetJsonValueSafely(bonus, "list") as ArrayList;

        if(gifts == null || gifts.Count <= 0) {
            Log.Error("There is nothing in the bonus gift bag!!!");
        } else {
            // The first existing child serves as the row template. oldCount is read before any
            // cloning. The clean-up loop then destroys only the first oldCount children, which are
            // the old rows and the template when the clones come after them.
            GameObject template = giftList.transform.GetChild(0).gameObject;
            int oldCount = giftList.transform.childCount;

            foreach(var des in gifts) {
                string desContent = des as string;

                // Entries that are not strings, or are empty, produce no row.
                if(String.IsNullOrEmpty(desContent)) {
                    continue;
                }

                //Create Gift Label
                GameObject gift = Instantiate(template) as GameObject;
                gift.name = "gift";
                GameUtils.InitTransform(gift.transform, giftList.transform);

                UILabel desText = gift.GetComponent<UILabel>();
                desText.text = desContent;
            }

            template.SetActive(false);
            // DestroyImmediate removes the children at once rather than at the end of the frame,
            // so Reposition below lays out only the new rows.
            for(int i = oldCount - 1; i >= 0; i--) DestroyImmediate(giftList.transform.GetChild(i).gameObject);

            giftList.enabled = true;
            giftList.Reposition();
        }

        notice.text = GameUtils.GetJsonStringSafely(bonus, "desc", string.Empty);

        // Only simplified and traditional Chinese switch the two description objects. Under any
        // other language both keep their current active state.
        if(Common.Normalize(Common.Language.ZH_CN).Equals(Localization.language)) {
            //简体中文
            giftDesc.gameObject.SetActive(true);
            giftDesc_TW.gameObject.SetActive(false);
        } else if(Common.Normalize(Common.Language.ZH_TW).Equals(Localization.language)) {
            giftDesc.gameObject.SetActive(false);
            giftDesc_TW.gameObject.SetActive(true);
        }
    }

    public void UnPackBonus() {
        // The level parameter is read from the label text set by SetupLevelBonus, so setup must
        // have run before this is called.
        GameUtils.ExecQuery(GameConfigs.sgServerRequestUrl + "?ac=level_bonus&level=" + levelRestrict.text + "&sk=" + PlayerManager.cachedSession, (data) =>
        {
            //Update UI
            Log.Error("unpack bonus:" + data.ToString());

            Hashtable backData = MiniJSON.jsonDecode(data.ToString()) as Hashtable;

            if(backData == null) {
                return ;
            }

            // A missing "ret" defaults to 1 and counts as failure. Any result other than 0 ends
            // without an alert or any update.
            int result = GameUtils.GetJsonIntSafely(backData, "ret", 1);

            if(result == 0) {
                Hashtable bonusData = GameUtils.GetJsonValueSafely(backData, "levelBonus") as Hashtable;

                Log.Error("bonusData:" + bonusData.toJson());

                // The new data is cached first because SetupLevelBonus reads its input from this
                // cache.
                PlayerManager.LoadBonusData(PlayerManager.BonusType.LEVEL_BONUS, bonusData.toJson());

                //Update Data
                SetupLevelBonus();

                //present success alert
                AlertDialogBuilder.Builde(GameUtils.GetRootPanel().transform).SetContent(Localization.Get("get_bonus_hint")).SetPositiveButton(true).SetNegativeButton(false).Show();

                //Update User PlayerInfo
                PlayerManager.AsyncUserInfoIfNeed();
            }	
        });
    }

    /// <summary>
    /// Returns at once for a null input. An empty code shows a hint alert and sends no request.
    /// </summary>
    public void ExchangeCDKey(UIInput input) {
        if(input == null) {
            return ;
        }

        string cdKey = input.value;

        if(String.IsNullOrEmpty(cdKey)) {
            //AlertUI
            AlertDialogBuilder.Builde(framePanel.transform).SetContent(Localization.Get("cdkey_empty_hint")).SetNegativeButton(false).SetPositiveButton(true).Show();
            return;
        }

        string baseUrl = "activity/exchange/index.php";
        string requestUrl = GameConfigs.sgHttpServerUrl + "/" + baseUrl + "?ac=exchange&code=" + cdKey + "&sk=" + PlayerManager.cachedSession;

        Log.Error("CDKey Exchange Url:" + GameConfigs.sgHttpServerUrl + "/" + baseUrl);

        GameUtils.ExecQuery(requestUrl, (data) =>
        {
            if(data == null) {
                return ;
            }

            Hashtable backData = MiniJSON.jsonDecode(data.ToString()) as Hashtable;

            if(backData == null) {
                return ;
            }

            // A missing "ret" defaults to 0 here, which counts as success. The code is appended to
            // the localization key, so ret 3 looks up "cdkey_exchange_result_3".
            int result = GameUtils.GetJsonIntSafely(backData, "ret", 0);

            AlertDialogBuilder.Builde(framePanel.transform).SetContent(Localization.Get("cdkey_exchange_result_" + result)).SetNegativeButton(false).SetPositiveButton(true, (obj) => { 
                // Pressing OK clears the field for every result, but the player info is refreshed
                // only on 0.
                input.value = string.Empty; 

                if(result == 0) {
                    PlayerManager.AsyncUserInfoIfNeed();
                }
            }).Show();
        });
    }

    public void CloseBonusFrame() {
        // The effect is stopped and hidden before Close so it does not keep playing after the
        // frame closes.
        if(shinningEffect) {
            shinningEffect.Stop();
            shinningEffect.gameObject.SetActive(false);
        }

        Close();
    }
}
