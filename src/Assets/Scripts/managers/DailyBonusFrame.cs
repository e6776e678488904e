/*
 * Daily bonus popup. Show marks it as showing and loads the bonus config if needed; AnalysisConfig
 * then either fills in and displays the panel or dismisses it. AcceptBonus claims the bonus over
 * HTTP, credits the gold, and reloads config and user info. Dismiss unregisters the back key and
 * destroys the object.
 */
using System.Collections;
using System;
using UnityEngine;

public class DailyBonusFrame : UIFrame
{
	public const string DAILY_BONUS_URL = "/main/daily.php";
	public UISprite vipSelection;
	public UILabel vipBonusDesc;
	public UILabel generalBonusDesc;

	/// <summary>
	/// Makes the asynchronous config callback do nothing, and keeps the claim reply from dismissing
	/// again, once the popup has been dismissed.
	/// </summary>
	bool mIsShowing = false;

	// the popup is a scene object, not a shown frame: the back key dismisses it
	void Start()
	{
		MonoApplication.RegisteOnBackKeyListener(OnBackKey);
	}

	bool OnBackKey()
	{
		Dismiss();
		return false;
	}

	public void Show()
	{
		mIsShowing = true;
		
		if(PlayerManager.sDailyBonusConfig == null)
		{
			PlayerManager.LoadDailyBonusConfig(AnalysisConfig);
		}
		else
		{
			AnalysisConfig();
		}
	}
	
	void AnalysisConfig()
	{
		if(!mIsShowing)
		{
			return;
		}
		
		if(PlayerManager.sDailyBonusConfig == null)
		{
			return;
		}
		
		// The panel is filled only when the config exists and the hall UI is ready; otherwise
		// nothing changes.
		if(!GameApplication.IsInHall || !GameApplication.sHallManager.UIIsReady)
		{
			return;
		}
		
		int isLogin = GameUtils.GetJsonIntSafely(PlayerManager.sDailyBonusConfig,"islogin", 0);
		// An islogin of 0, or a missing value, shows the panel; any other value dismisses it.
		if(isLogin == 0)
		{
			//show
			gameObject.SetActive(true);
			//json
			if(PlayerManager.PlayerInfo.VipLevel > 0)
			{
				vipSelection.color = Color.white;
			}
			else
			{
				vipSelection.color = Color.gray;
			}
			string bonusStr = PlayerManager.sBonusData[PlayerManager.BonusType.DAILY_BONUS];
			Hashtable bonusList = MiniJSON.jsonDecode(bonusStr) as Hashtable;
			vipBonusDesc.text = GameUtils.GetJsonStringSafely(bonusList,"vip", string.Empty);
			generalBonusDesc.text = GameUtils.GetJsonStringSafely(bonusList,"general", string.Empty);
		}
		else
		{
			Dismiss();
			//dismiss
		}
	}
	
	public void AcceptBonus()
	{
		string acceptBonusUrl = GameConfigs.sgHttpServerUrl + DAILY_BONUS_URL + "?ac=getbonus&sk=" + PlayerManager.cachedSession;
		GameUtils.ExecQuery(acceptBonusUrl,(object data) => {
			if(data == null)
			{
				return;
			}
			Log.Debug("On Accept daily Bonus:" + data.ToString());
			Hashtable bonus = MiniJSON.jsonDecode(data.ToString()) as Hashtable;
			if(bonus == null)
			{
				return;
			}
			
			int ret = GameUtils.GetJsonIntSafely(bonus,"ret",0);
			// On ret 0 the gold is added locally and animated; any other code shows an alert.
			// Either way, config and user info are reloaded.
			if(ret == 0)
			{ 
				//show anim
				long obtainGolds = GameUtils.GetJsonLongSafely(bonus,"golds", 0);
				PlayerManager.PlayerInfo.Golds += obtainGolds;
				GameApplication.sHallManager.RefreshUserInfo();
				GameApplication.sHallManager.ShowObtainGoldAnim(obtainGolds);
			}
			else
			{
				AlertDialogBuilder
					.Builde(GameUtils.GetRootPanel().transform)
						.SetNegativeButton(true,null)
							.SetPositiveButton(false,null)
								.SetContent("Can not Get the bonus.").Show();
			}
			PlayerManager.LoadDailyBonusConfig(null);
			PlayerManager.AsyncUserInfoIfNeed(null);
			if(mIsShowing)
			{
				Dismiss();
			}
		},BGHttpRequest.RequestType.TEXT,false);
	}
	
	public void Dismiss()
	{
		mIsShowing = false;
		MonoApplication.UnregisteOnBackKeyListener(OnBackKey);
		gameObject.SetActive(false);
		UnityEngine.Object.Destroy(gameObject);
	}
}
