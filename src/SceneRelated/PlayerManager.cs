/*
 * Keeps the current player's session state in static fields and fills it from server responses.
 * LoadLoginInfo must run first: it creates the Player and stores the server URLs and the session
 * key that later HTTP queries append as sk. LoadDailyBonusConfig, LoadFriendList and
 * AsyncUserInfoIfNeed send those queries and parse the replies in callbacks. AsyncUserInfoIfNeed
 * routes XML items to LoadPlayerInfo and LoadPlayerConfig. Clean drops the player, bonus data,
 * session, query parameter and friend list for a fresh login.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public class PlayerManager
{
	public enum BonusType{ LEVEL_BONUS, VIP_BONUS, DAILY_BONUS, }
	
	/// <summary>
	/// Set by LoadLoginInfo and appended as sk to every query in this class.
	/// </summary>
	private static string _cachedSession;
	private static bool _isNewPlayer;
	private static string _playerInfoQueryParam;
	/// <summary>
	/// Holds the latest non-empty raw JSON per bonus type. It is created lazily in LoadBonusData
	/// and nulled by Clean.
	/// </summary>
	private static Dictionary<BonusType, string> _bonusData;
	
	static Player _playerInfo = null;
	/// <summary>
	/// Creates an empty Player on first access, so it never returns null. After Clean, the next
	/// access makes a new one.
	/// </summary>
	public static Player PlayerInfo
	{
		get
		{
			if (_playerInfo == null)
			{
				_playerInfo = new Player();
			}
			return _playerInfo;
		}
	}
	
	public static string cachedSession{ get{ return _cachedSession; } }
	public static bool isNewPlayer{ get{ return _isNewPlayer; } }
	public static string playerInfoQueryParam 
	{ 
		get
		{ 
			// Throws LoadingInfoException when login has not supplied a non-empty param, including
			// after Clean.
			if (string.IsNullOrEmpty(_playerInfoQueryParam))
			{
				Log.Error("Player info query param is null.");
				throw new LoadingInfoException(LoadingInfoException.InfoType.PLAYER); 
			}
			return _playerInfoQueryParam; 
		} 
	}
	
	/// <summary> 
	/// 加载当前玩家的数据
	/// </summary>
	public static void LoadPlayerInfo(string data)
	{
		Log.Info ("Load Player Info." + data);
		// Unlike PlayerInfo, this does not create the Player. Without an earlier login or
		// PlayerInfo access, the data is dropped.
		if (_playerInfo == null)
		{
			Log.Error("player should not been null here.");
			return;
		}
		_playerInfo.FromJson(data);
		Log.Info("________#___1" + PlayerInfo.Golds);

		// While a game screen exists, the first player widget is treated as the local player, and
		// its gold display is updated to the new value.
		if (GameApplication.sInGameScreen != null)
		{
			Log.Info("________#___2" + PlayerInfo.Golds);
			GameApplication.sInGameScreen.playerWidgets[0].Player.Golds = PlayerInfo.Golds;
			GameApplication.sInGameScreen.playerWidgets[0].RefreshPlayerGolds();
		}
	}
	
	/// <summary>
	/// Reads the amount list of pid and amount pairs. Only the entry with pid 16 is used, and it
	/// sets Speakers. Missing or malformed data leaves the player unchanged.
	/// </summary>
	public static void LoadPlayerConfig(string data)
	{
		if (string.IsNullOrEmpty(data)) return;
		
		if (_playerInfo == null) return;

		Hashtable initData = MiniJSON.jsonDecode(data) as Hashtable;
		if (initData == null) return;
		
		if (initData.Contains("amount"))
		{
			ArrayList amounts = GameUtils.GetJsonValueSafely(initData, "amount") as ArrayList;
			if (amounts != null)
			{
				foreach(object amountObj in amounts)
				{
					Hashtable amount = amountObj as Hashtable;
					int pid = GameUtils.GetJsonIntSafely(amount, "pid", 0);
					int count = GameUtils.GetJsonIntSafely(amount, "amount", 0);
					if (pid == 16) //喇叭
					{
						_playerInfo.Speakers = count;
					}
				}
			}
		}
	}

	/// <summary>
	/// 加载登陆信息
	/// </summary>
	public static void LoadLoginInfo(string data)
	{
		if (string.IsNullOrEmpty(data))
		{
			Log.Error("Login info is null.");
			throw new LoadingInfoException(LoadingInfoException.InfoType.LOGIN);
		}
		
		Log.Info("Load Login Info.");
		
		Hashtable jData = MiniJSON.jsonDecode(data) as Hashtable;	
		// A reply carrying both error and action is handed to LockAccountManager, and the method
		// returns without touching any state.
		if (jData != null && jData.ContainsKey("error") && jData.ContainsKey("action"))
		{
			LockAccountManager.toShowLockTip (data);
			return;
		}

		// Checked after the error case, so an undecodable or empty object throws
		// LoadingInfoException.
		if (jData == null || jData.Count <= 0)
		{
			Log.Error("Invalid login json data.");
			throw new LoadingInfoException(LoadingInfoException.InfoType.LOGIN);
		}
		
		/** 当前玩家数据*/
		if (_playerInfo == null) _playerInfo = new Player();
		_playerInfo.Username = GameUtils.GetJsonStringSafely(jData, "name", string.Empty);
		_playerInfo.Sex = GameUtils.GetJsonStringSafely(jData, "sex", string.Empty);
		// long.Parse throws FormatException if golds is missing, because the fallback is the empty
		// string.
		_playerInfo.Golds = long.Parse(GameUtils.GetJsonStringSafely(jData, "golds", string.Empty));
		
		/** 准备数据加载所需数据*/
		GameConfigs.sgCdnServerUrl = GameUtils.GetJsonStringSafely(jData, "cdnserver", string.Empty);
		// These URLs are read later by queries such as LoadDailyBonusConfig, so they must be set
		// before those run.
		GameConfigs.sgHttpServerUrl = GameUtils.GetJsonStringSafely(jData, "appserver", string.Empty);

		/** 缓存本次SessionKey*/
		_cachedSession = GameUtils.GetJsonStringSafely(jData, "sessionKey", string.Empty);
		
		/** 账号类型*/
		_isNewPlayer = GameUtils.GetJsonStringSafely(jData, "newplayer", string.Empty).Equals("1");

		/** 玩家信息等参数*/
		_playerInfoQueryParam = GameUtils.GetJsonStringSafely(jData, "param", string.Empty);
	}
	
	/// <summary>
	/// Stores the raw data per type, replacing any earlier value; an empty string keeps the old
	/// value. Only LEVEL_BONUS is parsed here: its level sets the bonus threshold (5 when absent),
	/// and Show_CDKey is copied to the player.
	/// </summary>
	public static void LoadBonusData(BonusType bonus, string data)
	{
		if (_bonusData == null) _bonusData = new Dictionary<BonusType, string>();
		if (!string.IsNullOrEmpty(data))
		{
			if (_bonusData.ContainsKey(bonus))
			{ _bonusData[bonus] = data; }
			else
			{ _bonusData.Add(bonus, data); }
		}
		
		if (BonusType.LEVEL_BONUS == bonus)
		{
			Hashtable bonusData = MiniJSON.jsonDecode(data) as Hashtable;
			int threshold = GameUtils.GetJsonIntSafely(bonusData, "level", 5);
			_playerInfo.Show_CDKey = GameUtils.GetJsonIntSafely(bonusData, "Show_CDKey", 0);
			LevelBonusFrame.LevelThresHold = threshold;
			if (GameApplication.IsInHall && GameApplication.sHallManager.UIIsReady) //收到配置时，大厅已经加载完成，否则OK
			{
				GameApplication.sHallManager.EnableLevelBonusAvailableAnim(LevelBonusFrame.CanAcceptBonus);
			}
		}
	}
	
	public static Hashtable sDailyBonusConfig;
	public static void LoadDailyBonusConfig(VoidDelegate onLoaded)
	{
		// The request is asynchronous. onLoaded runs only when the reply decodes as a JSON object,
		// and sDailyBonusConfig then holds its DailyLogin section, or null if that section is
		// absent.
		string url = GameConfigs.sgHttpServerUrl + "/main/daily.php?ac=config&sk=" + cachedSession;
		Log.Info("Load Daily Bonus:" + GameConfigs.sgHttpServerUrl + "/main/daily.php?ac=config");
		HttpRequestCallBack callBack = delegate(object data) 
		{
			if (data != null) 
			{
				Log.Info("Daily bonus Config:" + data.ToString());
				Hashtable jsonData = MiniJSON.jsonDecode(data.ToString()) as Hashtable;
				if (jsonData != null)
				{ 
					sDailyBonusConfig = GameUtils.GetJsonValueSafely(jsonData, "DailyLogin") as Hashtable;
					if (onLoaded != null)
					{ onLoaded(); }
				}
			}
		};
		GameUtils.ExecQuery(url, callBack, BGHttpRequest.RequestType.TEXT);
	}

	public static Dictionary<BonusType, string> sBonusData{ get{ return PlayerManager._bonusData; } }
	/// <summary>
	/// Does not reset _isNewPlayer or the friend-list loading flag.
	/// </summary>
	public static void Clean()
	{
		_playerInfo = null;
		_bonusData = null;
		_cachedSession = null;
		_playerInfoQueryParam = null;
		friendList = null;
		_onFriendLoaded = null;
	}
	
	public static List<Player> friendList;

	private static VoidDelegate _onFriendLoaded;
	private static bool inLoading;
	/// <summary>
	/// The callback is stored before the loading check, so a call made while a request is in flight
	/// replaces the earlier callback. Only the latest one is invoked when the reply arrives.
	/// </summary>
	public static void LoadFriendList(VoidDelegate onFinish)
	{
		_onFriendLoaded = onFinish;
		if (inLoading) return;
		inLoading = true;
		string url = GameConfigs.sgServerFriendsUrl + "?ac=list&sk=" + cachedSession;
		HttpRequestCallBack callBack = delegate(object data) 
		{
			// The flag clears on any reply, even one that later fails to parse, so the next call
			// can retry.
			inLoading = false;
			Log.Error("Friend data:" + data);
			Debug.Log("Friend URL:" + GameConfigs.sgServerFriendsUrl + "____friend data:" + data);
			if (data == null) return;
			Hashtable json = MiniJSON.jsonDecode(data.ToString()) as Hashtable;
			if (json == null) return;
			if (friendList == null) friendList = new List<Player>();
			// The list is cleared only after the reply decodes, so an undecodable reply keeps the
			// previous friends.
			friendList.Clear();
			ArrayList friends = GameUtils.GetJsonValueSafely(json, "list") as ArrayList;
			if (friends != null)
			{
				foreach(object user in friends)
				{
					Hashtable u = user as Hashtable;
					Player p = new Player();
					// Each friend goes through Player.FromJson by way of a round trip to JSON
					// text, and nickname is then filled from name.
					p.FromJson(u.toJson());
					p.nickname = GameUtils.GetJsonStringSafely(u, "name", string.Empty);
					friendList.Add(p);
				}
			}
			// The field is read at reply time, so a Clean during the request suppresses the
			// callback.
			if (_onFriendLoaded != null)
			{ _onFriendLoaded(); }
		};
		GameUtils.ExecQuery(url, callBack, BGHttpRequest.RequestType.TEXT);
	}
	
	public static void AsyncUserInfoIfNeed(VoidDelegate onFinished = null)
	{
		Log.Error2("______AsyncUserInfoIfNeed________" + GameConfigs.sgServerRequestUrl + "?ac=param_mini&debug=talreza");
		// The reply is XML in which each /config/options/item carries a key attribute. user goes
		// to LoadPlayerInfo, pkey becomes the game connection key, initdata goes to
		// LoadPlayerConfig, and other keys are ignored.
		GameUtils.ExecQuery(
			GameConfigs.sgServerRequestUrl + "?ac=param_mini&debug=talreza&sk=" + PlayerManager.cachedSession, 
			delegate(object data)
			{
				if (data != null)
				{
					Log.Error2("——————————User Info received.");
					try 
					{
						XmlDocument xml = new XmlDocument();
						xml.LoadXml(data.ToString());
						XmlNodeList initList = xml.SelectNodes("/config/options/item");
						foreach (XmlNode n in initList)
						{
							string key = n.Attributes["key"].Value;
							if (key.Equals("user"))
							{
								LoadPlayerInfo(n.InnerText);
							}
							else if (key.Equals("pkey"))
							{
								GameApplication.sGameConnKey = n.InnerText;
								Log.Error2("GameConn Key received.");
							}
							else if (key.Equals("initdata"))
							{
								LoadPlayerConfig(n.InnerText);
							}
						}
					}
					catch(Exception e)
					{ Log.Exception(e); }
					// Kept separate from the parsing try, so a malformed reply still refreshes the
					// hall and calls onFinished. A null reply calls neither.
					try {
						if (GameApplication.sHallManager != null && GameApplication.sHallManager.UIIsReady)
						{ 
							GameApplication.sHallManager.RefreshUserInfo();
						}
						if (onFinished != null)
						{ onFinished(); }
					}
					catch(Exception e)
					{ Log.Exception(e); }
				}
			}, 
			BGHttpRequest.RequestType.TEXT
		);
	}
	public static string sMobileNotice;
}
