/*
 * Drives the login scene: it starts a guest or platform login, sends the login request to the web
 * server, then fetches an XML game-info document whose items fill player, room, chat and config
 * state, and finally loads the hall scene asynchronously. The single _loginStatus field is the
 * shared state: request callbacks move it forward, CancelLogin sets it to canceled so late
 * callbacks return early, and Update passes it each frame to StepLoading, which maps it to
 * progress ranges (below 0.5 while logging in, up to 0.74 while loading info, 0.75 to 1 while the
 * scene loads). It also caches store price entries in a static dictionary and handles the back
 * key.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System;
using System.Collections.Generic;

public class LoginManager : MonoBehaviour
{

	/// <summary>
	/// LoginProtection compares retryTimes with '&gt;' against this value, so its guard passes for
	/// counts 0 through 3.
	/// </summary>
	private const int RETRY_TIMES = 3;
	private const int LOGIN_TIME_OUT = 10;
	// 10 secs login time out
	public UILabel versionInfo;
	/// <summary>
	/// Set in the Inspector and read by other code through GetSupportedLoginType.
	/// </summary>
	public LoginType[] supportedLoginType;

	/// <summary>
	/// One store product entry with every field kept as a string from the JSON list; Currency stays
	/// null when the entry has no Currency key.
	/// </summary>
	public struct LocalPayInfo
	{
		public string paykey;
		public string price;
		public string symbol;
		public string productid;
		public string Currency;
	}
	
	/// <summary>
	/// Static, so it outlives this scene and is shared by all instances; keyed by paykey, which is
	/// the ProductIdentifier. Once it has any entries, loadAppPayInfoList returns without asking
	/// again.
	/// </summary>
	public static Dictionary<string, LocalPayInfo> payinfos = new Dictionary<string, LocalPayInfo>();
	
	#region
	
	LoginStatus _loginStatus = LoginStatus.LOGIN_IN_PROCESS;
	public ProgressDialog loginProgress;
	/// <summary>
	/// Id of the pending login HTTP query, used by CancelLogin and LoginProtection to cancel it.
	/// The game-info query in LoadGameMainModule keeps no id here, so its callback checks
	/// IsLoginCanceled itself.
	/// </summary>
	int _loginQueryId = -1;
	/// <summary>
	/// The hall scene load; StepLoading reads its progress for the last quarter of the bar.
	/// </summary>
	private AsyncOperation _loadScensSync;
	private int retryTimes = 0;

	/// <summary>
	/// Set in Awake, so it points at whichever LoginManager woke last.
	/// </summary>
	public static LoginManager intance = null;

	public enum LoginType
	{
		LOGIN_UNDEFINE = 0,
		LOGIN_GUEST = 1,
		LOGIN_PLATFORM = 2,
		LOGIN_PLATFORM_EXT = 3
	}

	public enum LoginStatus
	{
		LOGIN_IN_PROCESS = 0,
		LOGIN_SUCCESS = 1,
		LOGIN_FAILED = 2,
		LOGIN_CANCELED = 3,
		LOAD_GAME_INFO = 4,
		LOAD_SCENE_AFTER_LOGIN = 5
	}
	#endregion


	void Awake()
	{
		intance = this;

		GameApplication.SetCurScene ("LoginScene");

		// Paired with the unregister in OnDestroy; both must pass the same OnBackKey method.
		MonoApplication.RegisteOnBackKeyListener (OnBackKey);
	}


	public void loadAppPayInfoList()
	{
		if(payinfos.Count>0)
		{
			return;
		}
		
		ExternalInterface.callExtern(ExternalInterface.CMDID_UNITY_AND_IOS_GET_IAP_LIST,onListBack); 
	}
		
	private void onListBack(string data)
	{
		if(data==null||data.Length==0)
		{
			// A null or empty reply schedules another full request through FrameDelayCall, so this
			// keeps retrying until the native side returns data.
			FrameDelayCall.Add (loadAppPayInfoList,600,null,false,false);
			return;
		}
		// Each list entry must be a Hashtable with ProductIdentifier, ProductID, PriceSymbol and
		// Price; a missing key gives null, and ToString on it throws.
		ArrayList list =MiniJSON.jsonDecode(data) as ArrayList;
		// Cleared first so a fresh list replaces the old one instead of merging with it.
		payinfos.Clear();
		for(int i=0;i<list.Count;i++)
		{
			Debug.Log(MiniJSON.jsonEncode(list[i]));
			LocalPayInfo info;
			info = new LocalPayInfo();
			info.paykey = ((Hashtable)list[i])["ProductIdentifier"].ToString();
			info.productid = ((Hashtable)list[i])["ProductID"].ToString();
			info.symbol = ((Hashtable)list[i])["PriceSymbol"].ToString();
			info.price = ((Hashtable)list[i])["Price"].ToString();
			if(((Hashtable)list[i]).ContainsKey("Currency"))
				info.Currency = ((Hashtable)list[i])["Currency"].ToString();

			Debug.Log(info.paykey);
			// Two entries with the same ProductIdentifier make Add throw, which ends the loop and
			// keeps only the entries added before it.
			payinfos.Add(info.paykey,info);
		}
	}

	// Use this for initialization
	void Start ()
	{
		
		versionInfo.text="Version"+GameConfigs.version;

		if (GameConfigs.GameSetting.MusicOn) {
		
			GameApplication.AudioController.PlayerMainBgAudio();
		}

		// The version check runs only while GameApplication.sHasCheckVersion is false.
		if (!GameApplication.sHasCheckVersion) {
			GameApplication.CheckGameVersion();
		}

	}

	void Update ()
	{
		// The bar moves one StepLoading call per frame, so its speed follows the frame rate.
		if (loginProgress != null && loginProgress.IsShowing ()) {
			StepLoading ();
		}
	}


	public static LoginType[] GetSupportedLoginType ()
	{
		// Searches the scene instead of using intance, and returns null when no LoginManager
		// exists.
		LoginManager mgr = FindObjectOfType (typeof(LoginManager)) as LoginManager;
		if (mgr == null)
			return null;
        
		return mgr.supportedLoginType;
	}

	/* 处理登陆事件
	 * 	1.的所使用平台，如果支持游客登陆，则其游客登陆
	 * 	2.如果有平台登陆方式，则调用其平台登陆（fb、谷歌、itunes）
	 */
	public void Login (LoginType type)
	{
		Log.Info ("Login: " + type);
		
		// Both are reset on every attempt so a new login starts with a full retry count.
		isGuest = false;
		retryTimes = 0;
		// Without a network it shows an alert and returns before loginType and _loginStatus are
		// touched.
		if (!CheckNetwork ()) {
			//提示设备联网.
			AlertDialogBuilder.Builde (this.transform).SetContent (Localization.Get ("network_unreachable"))
				.SetNegativeButton (true, Localization.Get ("btn_ok"), null)
					.SetPositiveButton (false, null)
					.Show ();
			Log.Error ("Network Unavaliable.");
			return;
		}

		if (type == LoginType.LOGIN_UNDEFINE) {
			Log.Error ("Undefine Login Type.");
			return;
		}

		if (type == LoginType.LOGIN_GUEST) {
			isGuest = true;
			GuestLogin ();
		} else if (type == LoginType.LOGIN_PLATFORM) {
			PlatformLogin (Configs.currPlatform);
		} else if (type == LoginType.LOGIN_PLATFORM_EXT) {
			PlatformLogin (Configs.currPlatformExt);
		}

		GameApplication.loginType = type;
		_loginStatus = LoginStatus.LOGIN_IN_PROCESS;
	}

	public void handleLogin (string loginJsonStr)
	{
		Hashtable ret = MiniJSON.jsonDecode (loginJsonStr) as Hashtable;
		string status = ret ["status"].ToString ();
			
		// The status field must be present, since its ToString runs first; a token login starts
		// only when the JSON carries a token.
		if (ret.Contains ("token")) {
			string token = ret ["token"].ToString ();
			FBLogin (token);
		}

	}
	
	void ShowLoginProgress ()
	{
		loginProgress.Show ();
		// Each login restarts the bar at 0 and routes the dialog's cancel button to CancelLogin.
		loginProgress.SetProgress (0f);

		loginProgress.onCancel = CancelLogin;
	}

	void CancelLogin ()
	{
		GameUtils.CancelHttpQuery (_loginQueryId);

		if (_loginStatus == LoginStatus.LOAD_GAME_INFO || _loginStatus == LoginStatus.LOAD_SCENE_AFTER_LOGIN) {
		    // The coroutine was started by its string name, and Unity can only stop it by name in
		    // that case.
		    StopCoroutine ("LoadHallSceneSync");
		}

		// Setting canceled makes OnLoginFinished and the game-info callback return early, and
		// StepLoading does nothing in this state.
		_loginStatus = LoginStatus.LOGIN_CANCELED;
		AbortLoginProtection ();
	}

	void GuestLogin ()
	{
		// The guest request sends an empty access_token and the device id as both pid and duid;
		// EncryptLoginVars encodes the whole parameter set, and the reply goes to OnLoginFinished.
		string loginURL = GameConfigs.sgHttpServerUrl 
						+ "/facebook/mobile.php" 
						+ "?" + StringTools.EncryptLoginVars (DataUtil.Hash (
								"devicetoken", BGTools.GetToken (),
								"pid", BGTools.GetDeviceID (),
								"duid", BGTools.GetDeviceID (),
								"device", BGTools.GetDeviceModel (),
								"name", BGTools.GetDeviceName (),
								"newgame", "1", 
								"access_token", string.Empty, 
								"bundleid", GameConfigs.bunldid,
								"ver", GameConfigs.version,
								"gss", GameConfigs.game_id.ToString (),
								"f", GameConfigs.channel,
								"type", PlatformExtension.NormalizePlatform (Configs.currPlatform),
								"platform", "mobile",
								"lang", "en_US"));

		

		Log.Info ("Gesture Login: " + loginURL);
		_loginQueryId = GameUtils.ExecQuery (loginURL, OnLoginFinished, BGHttpRequest.RequestType.TEXT,false);
		ShowLoginProgress ();

	}

	void FBLogin (string token)
	{
		// Same endpoint and parameters as GuestLogin, except that access_token carries the token
		// and type and platform are fixed.
		string loginURL = GameConfigs.sgHttpServerUrl + "/facebook/mobile.php" + "?" + StringTools.EncryptLoginVars (
							DataUtil.Hash (
								"devicetoken", BGTools.GetToken (),
								"pid", BGTools.GetDeviceID (),
								"duid", BGTools.GetDeviceID (),
								"device", BGTools.GetDeviceModel (),
								"name", BGTools.GetDeviceName (),
								"newgame", "1", 
							    "access_token", token, 
								"bundleid", GameConfigs.bunldid,
								"ver", GameConfigs.version,
								"gss", GameConfigs.game_id.ToString (),
								"f", GameConfigs.channel,
								"type", "apple",
								"platform", "facebook",
								"lang", "en_US"));	

		Log.Info ("Guest Login url:" + GameConfigs.sgHttpServerUrl + "/facebook/mobile.php");
		_loginQueryId = GameUtils.ExecQuery (loginURL, OnLoginFinished, BGHttpRequest.RequestType.TEXT,false);
		ShowLoginProgress ();
	}

	public void StartLoginProtection ()
	{
		// Invoke is bound by method name, so renaming LoginProtection silently breaks this call;
		// it fires once, after 5 seconds.
		Invoke ("LoginProtection", 5f);
	}

	public void AbortLoginProtection ()
	{
		CancelInvoke ("LoginProtection");
	}

	public static bool isGuest=false;

	/// <summary>
	/// 登录失败的重试.
	/// </summary>
	void LoginProtection ()
	{

		// If the login is still in process, it cancels the query and reissues it for guest logins
		// only. retryTimes grows on every call, and nothing here schedules another run, so each
		// retry needs a new StartLoginProtection call.
		if (retryTimes > RETRY_TIMES) {
			return;
		}

		if (_loginStatus == LoginStatus.LOGIN_IN_PROCESS) {
			GameUtils.CancelHttpQuery (_loginQueryId);
			Log.RichDebug ("Network Issue, Retry Login To WebServer.");
			if (GameApplication.loginType == LoginType.LOGIN_GUEST) {
				GuestLogin ();
			}
		}
		retryTimes++;
	}

	void OnLoginFinished (System.Object data)
	{
		if (IsLoginCanceled ()) {
			return;
		}

		AbortLoginProtection ();

		if (data == null || string.IsNullOrEmpty (data.ToString ())) {
			Log.Error ("Login Request Failed!!!");
			// LOGIN_FAILED makes the next StepLoading call close the progress dialog.
			_loginStatus = LoginStatus.LOGIN_FAILED;
			return;
		}

		Log.Info ("Login Success.");
		_loginStatus = LoginStatus.LOAD_GAME_INFO;
		PlayerManager.LoadLoginInfo (data.ToString ());
		// Checked again before starting the game-info fetch.
		if (IsLoginCanceled ()) return;

		//登录成功调用加载游戏大厅模块
		LoadGameMainModule ();
	}

	void PlatformLogin (PlatformType type)
	{

		// The first callback only shows the progress bar; the second passes the platform's reply
		// to OnLoginFinished, where an empty string counts as failure.
		PlatformTools.instance.IssuePlatformLogin (type,
				(PlatformType platformType, string data) =>
				{
						ShowLoginProgress ();
				},
				(PlatformType platformType, string data) =>
				{
						OnLoginFinished (data);
				});
	}


	void LoadGameMainModule ()
	{		
		string playerinfourl = GameUtils.GetQueryGameInfoUrl ();
		Debug.Log ("Get Server XML Url:" + playerinfourl);
		GameUtils.ExecQuery (playerinfourl,
			data =>
			{
				if (IsLoginCanceled ()) return;
					if (data == null || string.IsNullOrEmpty (data.ToString ())) {
					Log.Error ("Player info Request Failed!!!");
					_loginStatus = LoginStatus.LOGIN_FAILED;
					return;
				}
				Log.Info ("Load game info.");				

				try {
					XmlDocument xml = new XmlDocument ();
					xml.XmlResolver = null;
					xml.LoadXml (data.ToString ());
					// Each item's key attribute picks its handler. An item without that attribute,
					// or a non-numeric is_ver or debugLevel, throws into the catch and skips the
					// remaining items.
					XmlNodeList itemList = xml.SelectNodes ("/config/options/item");
						foreach (XmlNode node in itemList)
						{
							string key = node.Attributes ["key"].Value;
							if (key.Equals ("user")) {
								PlayerManager.LoadPlayerInfo (node.InnerText);
							} else if (key.Equals ("achievement")) {
								PlayerManager.LoadPlayerInfo (node.InnerText);
							} else if (key.Equals ("initdata")) {
								PlayerManager.LoadPlayerConfig (node.InnerText);
							} else if (key.Equals ("RoomServices")) {
								GameApplication.LoadRoomServerInfo (node.InnerText, false);
							}
							else if(key.Equals("Channels")){
								Debug.LogError("_________Channels___________*:");

								GameApplication.sRoomData.LoadRoomInfos (node.InnerText);
							}
							else if (key.Equals ("pkey")) {
								GameApplication.sGameConnKey = node.InnerText;
							} else if (key.Equals ("shortpkey")) {
								GameApplication.sChatConnKey = node.InnerText;
							} else if (key.Equals ("offline")) {
							} else if (key.Equals ("ChatServices")) {
								GameApplication.LoadChatServerInfo (node.InnerText, false);
							} else if (key.Equals ("sysboard")) {
								GameApplication.SysBoardNotice = string.Empty;
							} else if (key.Equals ("is_ver")) {
								GameConfigs.is_ver = int.Parse (node.InnerText.ToString ());
							}
							else if (key.Equals ("roomMatch")) {
								GameApplication.GetHaveCompetionInGame (node.InnerText);
							} else if (key.Equals ("levelBonus")) {
								PlayerManager.LoadBonusData (PlayerManager.BonusType.LEVEL_BONUS, node.InnerText);
							} 
							// These start new if chains, so they are tested for every key; keys
							// differ, so at most one handler still runs. mobile_notice belongs to
							// the rateurl chain.
							if (key.Equals ("dailyBonus")) {
								PlayerManager.LoadBonusData (PlayerManager.BonusType.DAILY_BONUS, node.InnerText);
							} if (key.Equals ("debugLevel")) {
								GameConfigs.sDebugLevel = int.Parse (node.InnerText);
							} if (key.Equals ("rateurl")) {
								GameConfigs.sRateUrl = node.InnerText;
							}
							else if (key.Equals ("mobile_notice")) {
								PlayerManager.sMobileNotice = node.InnerText;
							}
						}
				}
				catch (Exception e) {
					Log.Error ("Parse game info from xml failed.\n" + e.ToString ());
				} finally {
						//登陆jpush
						ExternalInterface.SetJPushAliasAndTags (PlayerManager.PlayerInfo.Uid, Localization.language,Configs.currPlatform,GameConfigs.version);
						// In finally, so any non-empty reply reaches the scene load even when
						// parsing failed partway.
						_loginStatus = LoginStatus.LOAD_SCENE_AFTER_LOGIN;
						StartCoroutine ("LoadHallSceneSync", "HallScene");		
				}
			},
			BGHttpRequest.RequestType.TEXT,false);
	}
	
	/// <summary>
	/// 重新请求pkey
	/// </summary>
	public void ReLoadPkey ()
	{		
		// Refetches the same document but only updates sGameConnKey; it leaves _loginStatus and
		// the progress bar alone and does not check for a cancel.
		string playerinfourl = GameUtils.GetQueryGameInfoUrl ();
		Debug.Log ("Again Get Server XML Url:" + playerinfourl);
		GameUtils.ExecQuery (playerinfourl,
							data =>
							{
									if (data == null || string.IsNullOrEmpty (data.ToString ())) 
									{
										Log.Error ("Player info Request Failed!!!");
										return;
									}
									Log.Info ("Load game info.");

									try {
										XmlDocument xml = new XmlDocument ();
										xml.XmlResolver = null;
										xml.LoadXml (data.ToString ());
										XmlNodeList itemList = xml.SelectNodes ("/config/options/item");
										
							
										foreach (XmlNode node in itemList)
										{
											string key = node.Attributes ["key"].Value;

											//pkey 更新
											 if (key.Equals ("pkey")) 
											{
												GameApplication.sGameConnKey = node.InnerText;
												Debug.Log("重新获取Pkey==》");
											}

										}
								}
								catch (Exception e) {
									Log.Error ("Parse game info from xml failed.\n" + e.ToString ());
								}

				},
				BGHttpRequest.RequestType.TEXT,false);
	}

	bool CheckNetwork ()
	{
		Log.Debug ("Network Type:" + Application.internetReachability);
		if (Application.internetReachability == NetworkReachability.NotReachable)
			return false;
		return true;
	}

	public void StepLoading ()
	{
		switch (_loginStatus) {
		case LoginStatus.LOGIN_FAILED:
			DismissLoginProgress ();
			break;
		case LoginStatus.LOGIN_IN_PROCESS:
			float degree = loginProgress.GetDegree () + STEP_INTERVAL;
			if (degree >= 0.5f) {
				degree = 0.49f;
			}
			loginProgress.SetProgress (degree);
			break;
		case LoginStatus.LOAD_GAME_INFO:
			float curDegree = loginProgress.GetDegree ();
			// Far from 0.5, the step is scaled up to catch up. With step 0.02 and bar 0.1: scale =
			// 0.5*(0.4/0.02) = 10, the step becomes 0.2 and the bar 0.3. The next frame takes the
			// else branch: 0.5, then 0.7, then 0.9 capped to 0.74.
			if (curDegree < 0.5f - STEP_INTERVAL) {
				//当前进度小于.50则加速拉进度到.49
				float scale = 0.5f * ((0.5f - curDegree) / STEP_INTERVAL);
				STEP_INTERVAL = scale > 1 ? scale * STEP_INTERVAL : STEP_INTERVAL;
				loginProgress.SetProgress (curDegree + STEP_INTERVAL);
			} else {
				degree = curDegree + STEP_INTERVAL;
				if (degree >= 0.75f) {
					degree = 0.74f;
				}
				loginProgress.SetProgress (degree);
			}
			break;
		case LoginStatus.LOAD_SCENE_AFTER_LOGIN:
			if (_loadScensSync != null) {
				// Maps scene progress 0..1 onto 0.75..1, and closes the dialog once progress
				// reaches 1.
				degree = (float)(_loadScensSync.progress * 0.25 + 0.75);
				loginProgress.SetProgress (degree);
				if (_loadScensSync.progress >= 1f) {
					DismissLoginProgress ();
				}
			}
			break;
		case LoginStatus.LOGIN_CANCELED:
			break;
		default:
			break;
		}
	}

	public void SetLoginStatus (LoginStatus status)
	{
		_loginStatus = status;
	}

	public bool IsLoginCanceled ()
	{
		return _loginStatus == LoginStatus.LOGIN_CANCELED;
	}
	/// <summary>
	/// Static, so a step enlarged in LOAD_GAME_INFO stays enlarged for later frames and later
	/// logins.
	/// </summary>
	private static float STEP_INTERVAL = 0.02f;
	
	void DismissLoginProgress ()
	{
		if (loginProgress != null && loginProgress.IsShowing ()) {
			loginProgress.Dismiss (false);
		}	
	}

	public IEnumerator LoadHallSceneSync (string sceneName)
	{
		if (IsLoginCanceled ()) {
			//如果已经取消登录了则Progresss已经经关闭展示
			yield return _loadScensSync;
		}
		
		// Stored so StepLoading can read its progress while Unity loads the scene.
		_loadScensSync = Application.LoadLevelAsync (sceneName);
		yield return _loadScensSync;
	}

	bool OnBackKey ()
	{
		// OK quits the application and Cancel only closes the dialog.
		AlertDialogBuilder.Builde (this.transform).SetContent (Localization.Get ("exit_game_confirm"))
			.SetNegativeButton (true, Localization.Get ("btn_ok"), (GameObject go) =>
				{
					Application.Quit ();
				})
				.SetPositiveButton (true, Localization.Get ("btn_cancel"), null)
				.Show ();
		return false;
	}

	void OnDestroy ()
	{
		MonoApplication.UnregisteOnBackKeyListener (OnBackKey);
	}
}
