/*
 * Holds the game's global state as one static singleton built when the class is first touched: the
 * audio manager, room data, the network proxy (created in online mode) and the game and chat
 * connection keys. Static properties reach that instance through CheckGameIns, which throws if it
 * does not exist. Scene changes record the target scene name before Unity finishes loading it, and
 * IsInHall and IsInGame read that name. Server address data flows into RoomData and can start a
 * connection at once. Clean and LogOut disconnect, reset the keys and URLs and clear the player
 * data, and CheckGameVersion asks the version endpoint once per run.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// GameApplication控制整个游戏流程及数据流
/// </summary>
public class GameApplication : BaseApplication
{
    public static string SysBoardNotice = null;
	/// <summary>
	/// Filled by GetHaveCompetionInGame with four entries, where index 0 holds the value for key
	/// "1", up to index 3 for key "4".
	/// </summary>
	public static List<string> RoomComprtionList = new List<string>();
    public static ChatServerNotifier sChatServerNotifier = null;

	private static string _sToLoadingScene = null;

	public static HallManager          sHallManager = null;
    public static InGameScreen        sInGameScreen = null;
    public static InGameNotifier     sInGameNotifier = null;
	public static MonoApplication    sMonoApplication = null;

	public static bool sHasLoginToChatServer = false;
    public static bool sHasCheckVersion = false;

	LoginManager.LoginType _loginType;

	string GAME_SERVER_CONN_KEY;
	string CAHT_SERVER_CONN_KEY;

	private RoomData              _roomData = null;
	private AudioManager        _audioManager = null;
	public GameNativeProxy         _gameProxy = null;

	GameApplication ()
	{
		sMonoApplication = MonoApplication.CreateMono();
		_audioManager    = AudioManager.CreateAudio ();
		_roomData        = new RoomData ();

		_gameProxy       = GameNativeProxy.CreateGameProxy (GameNativeProxy.Mode.ON_LINE);
	}

	/// <summary>
	/// Static initializers run in text order, so sMonoApplication is set to null before this
	/// constructor runs and keeps the value the constructor assigns.
	/// </summary>
	private static GameApplication sInstance = new GameApplication ();

	private static string _sCurScene = null;
	public static  string CurScene {get{ return _sCurScene;}}

    public static string LoadingScene { get { return _sToLoadingScene; } set { _sToLoadingScene = value; } }

	/// <summary>
	/// Needs both the recorded scene name and a registered HallManager; straight after
	/// GoToScene("HallScene") this is false until sHallManager is set.
	/// </summary>
	public static bool IsInHall {get{return ("HallScene".Equals(_sCurScene) && sHallManager != null);}}
	public static bool IsInGame {get{return ("GameScene".Equals(_sCurScene) && sInGameScreen != null);}}

    /// <summary>
    /// The list is cleared only after the JSON decodes to a Hashtable, so null or unparsable input
    /// leaves the previous entries in place. After a successful decode it always holds four
    /// entries, and a missing key gives an empty string.
    /// </summary>
    public static void GetHaveCompetionInGame(string data)
    {
        Debug.LogError("________GetHaveCompetionInGame_____________*:"+data);

        if (data == null)
            return;
        Hashtable data_hash = MiniJSON.jsonDecode(data) as Hashtable;
        if (data_hash == null)
            return;

        RoomComprtionList.Clear();
        string room1Match = GameUtils.GetJsonStringSafely(data_hash, "1", string.Empty);
        string room2Match = GameUtils.GetJsonStringSafely(data_hash, "2", string.Empty);
        string room3Match = GameUtils.GetJsonStringSafely(data_hash, "3", string.Empty);
        string room4Match = GameUtils.GetJsonStringSafely(data_hash, "4", string.Empty);
        RoomComprtionList.Add(room1Match);
        RoomComprtionList.Add(room2Match);
        RoomComprtionList.Add(room3Match);
        RoomComprtionList.Add(room4Match);
    }

	public static LoginManager.LoginType loginType {
		get {
			CheckGameIns ();
			return sInstance._loginType;
		} set {
			CheckGameIns ();
			sInstance._loginType = value;
		}
	}

	public static string sGameConnKey {
		get {
			CheckGameIns ();
			return sInstance.GAME_SERVER_CONN_KEY;
		} set {
			CheckGameIns ();
			sInstance.GAME_SERVER_CONN_KEY = value;
		}
	}

	public static string sChatConnKey {
		get {
			CheckGameIns ();
			return sInstance.CAHT_SERVER_CONN_KEY;
		} set {
			CheckGameIns ();
			// The chat key is write-once: later assignments are ignored until Clean resets it to
			// empty.
			if (String.IsNullOrEmpty(sInstance.CAHT_SERVER_CONN_KEY)) {
				sInstance.CAHT_SERVER_CONN_KEY = value;
			}
		}
	    
	}

	public static RoomData sRoomData {
		get {
			CheckGameIns ();
			return sInstance._roomData;
		}
	}

	public static AudioManager AudioController {
		get {
			CheckGameIns ();
			return sInstance._audioManager;
		}
	}

	public static GameNativeProxy sGameProxy {
		get {
			CheckGameIns ();	
			return sInstance._gameProxy;
		}
	}

	/// <summary>
	/// Reads the mode of the proxy created in the constructor, which starts as ON_LINE.
	/// </summary>
	public static bool sIsOffLine {
		get {
			return (sGameProxy.ServerMode == GameNativeProxy.Mode.OFF_LINE);
		}
	}

	/// <summary>
	/// Nothing happens for a null or empty name or for the scene already recorded. The name is
	/// recorded before the asynchronous load ends, so CurScene points at the new scene while it is
	/// still loading, and outside play mode only the name changes.
	/// </summary>
	public static void GoToScene (string name)
	{
		if (string.IsNullOrEmpty(name)) {
			return;
		}

		// already loaded, then return!!
		if (_sCurScene != null&& _sCurScene.Equals(name)) {
			return;
		}

		SetCurScene(name);
		if (Application.isPlaying) {
			Application.LoadLevelAsync(name);
		}
	}

    /// <summary>
    /// Stores the target in LoadingScene and adds "LoadingScene" on top of the current one;
    /// _sCurScene is not changed here.
    /// </summary>
    public static void GoToSceneExt(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return;
        }
        _sToLoadingScene = name;
        if (Application.isPlaying)
        {
            Application.LoadLevelAdditive("LoadingScene");
        }
    }

	public static void SetCurScene (string name)
	{
		_sCurScene = name;
	}

	public static void CheckGameIns ()
	{
		if (sInstance == null) {
			throw new System.Exception ("Game Application has not been built.");
		}
	}
	
	/// <summary>
	/// Addresses are parsed into RoomData first so that ConnectToServer can use them when
	/// connectAfterLoaded is true.
	/// </summary>
	public static void LoadRoomServerInfo (string data,bool connectAfterLoaded)
	{
		if (string.IsNullOrEmpty(data)) {
			Log.Error("Room Server info is empty!!!");
			return ;
		}
        sInstance._roomData.LoadRoomAddrs(data);

        if (connectAfterLoaded)
            {
                Log.Debug("Connect to Room Server after Load available Host Addrs");
                ConnectToServer();
        }
	}

    public static void LoadChatServerInfo(string data, bool connectAfterLoaded)
    {
        if (string.IsNullOrEmpty(data))
        {
            Log.Error("Chat Server info is empty!!!");
            return;
        }

        sInstance._roomData.LoadChatServerAddrs(data);

        if (connectAfterLoaded)
            {
                Log.Debug("Connect to Chat Server after Load available Host Addrs");
                ConnectToChatServer();
            }
    }

	public static void ConnectToServer ()
	{
		Log.Info ("Connect to Serer.");
		sGameProxy.ConnectToServer ();
	}

	/// <summary>
	/// Assumes the proxy is a SocketGameProxy; with any other proxy type the cast throws
	/// InvalidCastException.
	/// </summary>
	public static void ConnectToChatServer ()
	{	
		((SocketGameProxy)sGameProxy).ConnectToChatServer ();
	}

	/// <summary>
	/// Resets the connection keys to empty, which lets sChatConnKey accept a new value on the next
	/// login.
	/// </summary>
	public static void Clean ()
	{	
		Log.Error ("GameApplication Clean!");
		sInstance._roomData.Clean ();
		sGameProxy.Disconnect ();
		((SocketGameProxy)sGameProxy).DisconnectChatServer();
		
		sHallManager = null;
		sInGameScreen = null;
		sInstance.GAME_SERVER_CONN_KEY = String.Empty;
		sInstance.CAHT_SERVER_CONN_KEY = String.Empty;

        GameConfigs.sgHttpServerUrl = String.Empty;
        GameConfigs.sgCdnServerUrl = String.Empty;
		
        PlayerManager.Clean(); 
	}

	public static void LogOut ()
	{
		// Read before GoToScene, because GoToScene replaces the recorded scene and IsInHall would
		// then be false.
		bool isInhall = IsInHall;

		GoToScene ("LoginScene");
		if (isInhall) {
		}
		Clean ();

		// Collect Memories;
		GC.Collect ();
	}

	/// <summary>
	/// Only CMD_UNDIFINE is rejected; empty content is logged and still sent.
	/// </summary>
	public static void SendCmdToServer (CmdType cmd,string content)
	{
		CheckGameIns ();
		
		if (cmd == CmdType.CMD_UNDIFINE) {
			Log.Error("Command is undifine.");
			return;
		}
		
		if (string.IsNullOrEmpty(content)) {
			Log.Debug("Cmd Content is Empty, Do you really want send this ?");
		}
        Debug.LogError("__________#"+cmd+"  "+ content);
		sInstance._gameProxy.SendCmdToServer (cmd, content);
	}

	public static void PreActForGameScreen ()
	{
		if (sInGameNotifier == null) {
			sInGameNotifier = new InGameNotifier();
		}
	}

    public static void SetupChatServerNotifier()
    {
        if (sChatServerNotifier == null)
        {
            sChatServerNotifier = new ChatServerNotifier();
        }
    }

	/// <summary>
	/// Picks a scale by elapsed time: 3 gives 0.8, 7 gives 0.85, and 10 or more gives 0.9.
	/// </summary>
	public static float GetServerTimeScale (float realTime)
	{
		Assertor.Assert (realTime >= 0);
		
		if (realTime < 5) {
			return 0.8f;
		} else if(realTime < 10) {
			return 0.85f;
		}
		
		return 0.9f;
	}

    public static void CheckGameVersion()
    {
        if (sHasCheckVersion)
        {
            return;
        }

        // The flag is set before the request is sent, so a failed or unanswered request is not
        // retried during this run.
        sHasCheckVersion = true;

        // Device details are JSON-encoded and URL-escaped into the data query parameter so that
        // their characters cannot break the query string.
        Hashtable content = DataUtil.Hash(
            "openduid", ExternalInterface.OpenID,
            "duid", BGTools.GetDeviceID(),
            "dmodel", BGTools.GetDeviceModel(),
            "dname", BGTools.GetDeviceName(),
            "os", SystemInfo.operatingSystem,
            "lang", Localization.language);

        StringBuilder sb = new StringBuilder();
        sb.Append(GameConfigs.sgGardeVioUrl)
            .Append("/api/version/info")
            .Append( "?")
            .Append("devicetype=")
            .Append(BGTools.GetDeviceType())
            .Append("&")
            .Append("nowver=")
            .Append(GameConfigs.version)
            .Append("&")
            .Append("bundleid=")
            .Append(Configs.bundleid)
            .Append("&")
            .Append("platform=")
            .Append(PlatformExtension.NormalizePlatform(Configs.currPlatform))
            .Append("&")
            .Append("data=")
            .Append(WWW.EscapeURL(MiniJSON.jsonEncode(content)));

        Log.Info("Check Ver Url:" + sb.ToString());

        GameUtils.ExecQuery(sb.ToString(), delegate(object data)
        {
            if (data == null)
                return ;

            
            Hashtable result = MiniJSON.jsonDecode(data.ToString()) as Hashtable;

            if (result == null)
            {
                return ;
            }

            // Only status 1 counts as an update; a missing status reads as 0 and is treated as the
            // latest version. mustupdate decides whether the update is forced.
            int status = GameUtils.GetJsonIntSafely(result,"status",0);
            if (status == 1)
            {
                Log.Error("New Version is Available!!!");

                string newver = GameUtils.GetJsonStringSafely(result, "newversion", string.Empty);
                string noticetitle = GameUtils.GetJsonStringSafely(result,"noticetitle", string.Empty);
                string noticebody = GameUtils.GetJsonStringSafely(result, "noticebody", string.Empty);
                bool forceupdate = GameUtils.GetJsonBoolSafely(result, "mustupdate", false);
                string downloadUrl = GameUtils.GetJsonStringSafely(result, "appurl", string.Empty);
                
                VersionUpdator.ShowGameUpdate(newver, noticebody, downloadUrl, forceupdate);
            }
            else
            {
                Log.Info("Current version is the latest");
                return ;
            }

            return ;
        }, BGHttpRequest.RequestType.TEXT,false);
    }

	/// <summary>
	/// A coroutine that yields Unity's asynchronous UnloadUnusedAssets operation, so a caller
	/// running it resumes after the unload finishes.
	/// </summary>
	private static IEnumerator ReleaseResMem ()
	{
		yield return Resources.UnloadUnusedAssets();
	}

	public static void CollectResMem ()
	{
		CheckGameIns ();
	}
}
