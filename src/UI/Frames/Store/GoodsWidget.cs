/*
 * One store entry: assigning GoodsInfo fills the name, price, description and icon sprite from a
 * PayItem, with the layout and icon chosen by product category. Purchase hands the item and the
 * current player to PlatformTools for a platform payment. On the success callback the player info
 * is refreshed, the StoreFrame updates, and after a delay of 2 the gold count is copied into the
 * in-game screen's first player widget when that screen exists. OnPayFinished reads the platform's
 * JSON result, copies the gold count the same way and shows a success or failure dialog.
 * onPayFinish shows a success dialog for status "0" and refreshes once it is confirmed.
 */
using UnityEngine;
using System.Collections;

public class GoodsWidget : MonoBehaviour {

	public UISprite goodsIcon;

	public UILabel goodsName;

	public UILabel goodsDesc;

	public UILabel goodsPrice;

	/// <summary>
	/// Optional; it is refreshed after a payment only when set.
	/// </summary>
	public StoreFrame store;

	private PayItem _goodsInfo;
	public PayItem GoodsInfo
	{
		get
		{
			return _goodsInfo;
		}

		set
		{
			_goodsInfo = value;
			if(_goodsInfo != null)
			{
				goodsName.text = _goodsInfo.name;
				// The price gets a $ prefix, e.g. a price of 0.99 reads $0.99.
				goodsPrice.text = "$" + _goodsInfo.price;
                string strIcon = string.Empty;
                // With an empty icon no category branch runs, and the sprite name is set to the
                // empty string.
                if (!string.IsNullOrEmpty(_goodsInfo.icon))
                {
                    switch (_goodsInfo.category)
                    {
                        case PayItem.ProductCategory.PRO_JETTON:
                            // The sprite name gets the first element of icon appended, e.g. a
                            // first element of 3 gives icon_jetton_03; the star and VIP cases use
                            // elements 1 and 2 the same way.
                            strIcon = "icon_jetton_0" + _goodsInfo.icon[0];
                            // The description is shown unless GameConfigs.is_ver equals 1.
                            if(GameConfigs.is_ver != 1)
                            {
                                goodsDesc.text = _goodsInfo.description;
                            }
                            else
                            {
                                goodsDesc.gameObject.SetActive(false);
                            }
                            break;
                        case PayItem.ProductCategory.PRO_PROP:
                            // Subtracting its own y moves the name to local y = 0 while x and z
                            // stay, e.g. from (40, 12, 0) to (40, 0, 0), filling the space of the
                            // hidden description.
                            goodsName.transform.localPosition -= new Vector3(0, goodsName.transform.localPosition.y, 0);
                            strIcon = "icon_speaker";
                            goodsDesc.gameObject.SetActive(false);
                            break;
                        case PayItem.ProductCategory.PRO_STAR:
                            goodsName.transform.localPosition -= new Vector3(0, goodsName.transform.localPosition.y, 0);
                            goodsDesc.gameObject.SetActive(false);
                            strIcon = "icon_star_money_0" + _goodsInfo.icon[1];
                            break;
                        case PayItem.ProductCategory.PRO_VIP_CARD:
                            strIcon = "icon_vip_0" + _goodsInfo.icon[2];
                            Transform detail = transform.FindChild("Detail");
                            // The description is split on '|' and each part goes to the child of
                            // Detail with the same index, e.g. "a|b" fills children 0 and 1;
                            // Detail needs at least as many children as there are parts, and
                            // children without a UILabel are skipped.
                            string[] descs = _goodsInfo.description.Split('|');
                            for (int i = 0; i < descs.Length; i++)
                            {
                                UILabel label = detail.GetChild(i).GetComponent<UILabel>();
                                if (label != null)
                                {
                                    label.text = descs[i];
                                }
                            }
                            break;
                    }
                }
                // MakePixelPerfect resizes the sprite to its new image.
                goodsIcon.spriteName = strIcon;
				goodsIcon.MakePixelPerfect();
			}
		}
	}

    /// <summary>
    /// Starts a platform payment; results come back through OnPayFinished and through the success
    /// delegate passed below.
    /// </summary>
    public void Purchase()
    {
        Debug.LogError("Purchase_____________1________________:" + System.DateTime.Now + "  " + System.DateTime.Now.Millisecond);

        // PayInfo bundles the current platform, the current player and this widget's PayItem.
        PlatformTools.PayInfo payInfo = new PlatformTools.PayInfo(Configs.currPlatform, PlayerManager.PlayerInfo, _goodsInfo);
        // 提交至获取服务器信息后回调
        PlatformTools.instance.IssuePlatformPay(payInfo,
                                                null,
                                                this.OnPayFinished,
                                                delegate(PlatformType type, string data) 
                                                {
                                                	// pay success
                                                    PlayerManager.AsyncUserInfoIfNeed(delegate() 
                                                    {
                                                        // Runs only after AsyncUserInfoIfNeed calls back, so
                                                        // the store and the gold copy read the refreshed
                                                        // player info.
                                                        if (store != null)
                                                            store.RefreshUserInfo();

                                                        // The copy into the in-game screen waits a further
                                                        // delay of 2 through FrameDelayCall.
                                                        FrameDelayCall.AddTime(delegate()
                                                        {
                                                            if (GameApplication.sInGameScreen != null)
                                                            {
                                                                Debug.LogError("______onPayFinish_____*:" + PlayerManager.PlayerInfo.Golds + System.DateTime.Now + "  " + System.DateTime.Now.Millisecond);
                                                                // The Player of playerWidgets[0] receives
                                                                // PlayerManager's gold count, and the widget then
                                                                // redraws it.
                                                                GameApplication.sInGameScreen.playerWidgets[0].Player.Golds = PlayerManager.PlayerInfo.Golds;
                                                                GameApplication.sInGameScreen.playerWidgets[0].RefreshPlayerGolds();
                                                            }
                                                            else
                                                                Debug.Log("______________GameApplication.sInGameScreen_______________________");

                                                        }, 2F);

                                                    });
                                                });


    }


    /// <summary>
    /// Treats a status of "0" as success; any other status, or none, shows nothing.
    /// </summary>
    public void onPayFinish(string data)
    {

        Hashtable pay_result = MiniJSON.jsonDecode(data) as Hashtable;
        if (pay_result.ContainsKey("status") && pay_result["status"].ToString().Equals("0"))
        {


            AlertDialogBuilder.Builde(GameUtils.GetRootPanel().transform)
                .SetContent(Localization.Get("pay_success"))
                                   .SetNegativeButton(false)
                                   .SetPositiveButton(true, delegate(GameObject go) {

                                       // The refresh runs only after the player confirms the
                                       // dialog.
                                       PlayerManager.AsyncUserInfoIfNeed(delegate()
                                       {
                                           if (store != null)
                                               store.RefreshUserInfo();
                                           Debug.LogError("__@@@@____onPayFinish_____*:" + PlayerManager.PlayerInfo.Golds);
                                           if (GameApplication.sInGameScreen != null)
                                           {
                                               Debug.LogError("______onPayFinish_____*:" + PlayerManager.PlayerInfo.Golds);
                                               GameApplication.sInGameScreen.playerWidgets[0].Player.Golds = PlayerManager.PlayerInfo.Golds;
                                               GameApplication.sInGameScreen.playerWidgets[0].RefreshPlayerGolds();
                                           }

                                       });

                                   }).Show();

        }
    }

    private void OnPayFinished(PlatformType platform, string data)
    {
        Debug.LogError("Purchase_____________2________________:" + System.DateTime.Now + "  " + System.DateTime.Now.Millisecond);

        // Null or empty data ends here with no dialog.
        if (string.IsNullOrEmpty(data)) return;
        Hashtable pay_result = MiniJSON.jsonDecode(data) as Hashtable;

        // The gold count is copied to the in-game screen before the status is checked, so this
        // step runs whatever the payment result.
        if (GameApplication.sInGameScreen != null)
        {
            Debug.LogError("______onPayFinish_3_____*:" + PlayerManager.PlayerInfo.Golds + System.DateTime.Now + "  " + System.DateTime.Now.Millisecond);
            GameApplication.sInGameScreen.playerWidgets[0].Player.Golds = PlayerManager.PlayerInfo.Golds;
            GameApplication.sInGameScreen.playerWidgets[0].RefreshPlayerGolds();
        }
        else
            Debug.Log("______________GameApplication.sInGameScreen__QQ_____________________");


        string pay_status = pay_result["status"].ToString();
        // Here success is a status of "1"; every other value shows the pay_failed dialog.
        if (!string.IsNullOrEmpty(pay_status) && "1".Equals(pay_status))
        {
            if (pay_result.Contains("data"))
            {
                Hashtable pay_data = pay_result["data"] as Hashtable;
                Hashtable pay_extra = pay_result.Contains("extra_data") ? pay_result["extra_data"] as Hashtable : null;
                // When extra_data holds email_for_goods, that text replaces the usual success
                // message.
                if(pay_extra != null && pay_extra.Contains("email_for_goods"))
                {
                    AlertDialogBuilder.Builde(GameUtils.GetRootPanel().transform)
                            .SetContent(pay_extra["email_for_goods"].ToString())
                            .SetNegativeButton(false)
                            .SetPositiveButton(true)
                            .Show();
                }else{
                    AlertDialogBuilder.Builde(GameUtils.GetRootPanel().transform)
                        .SetContent(Localization.Get("pay_success"))
                        .SetNegativeButton(false)
                        .SetPositiveButton(true)
                        .Show();
                }
            }
            else
            {
                AlertDialogBuilder.Builde(GameUtils.GetRootPanel().transform)
                    .SetContent(Localization.Get("pay_success"))
                    .SetNegativeButton(false)
                    .SetPositiveButton(true)
                    .Show();
            }
        }
        else
        {
            AlertDialogBuilder.Builde(GameUtils.GetRootPanel().transform)
                .SetContent(Localization.Get("pay_failed"))
                .SetNegativeButton(false)
                .SetPositiveButton(true)
                .Show();
        }
        
    }
}
