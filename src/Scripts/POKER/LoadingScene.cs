/*
 * Drives a loading screen that connects the game socket, sends the enter-room command and, on
 * success, loads GameScene asynchronously. Start registers OnEnterRoom and calls PlaceEnterRoom
 * when the pending next scene is GameScene. PlaceEnterRoom waits out a disconnect, starts a
 * connection or reuses one, then calls SendEnterRoomCmd once connected. Two Invoke timers guard
 * these steps: SocketConnProtection retries the connection up to a limit, and
 * SocketConnProtectoionExt shows an error if no room answer arrives. mState is shared by all of
 * them and by Update, which advances a simulated progress bar; CancleLoading stops everything and
 * returns to HallScene.
 */
using UnityEngine;

using System.Collections;
using System.Text;

/// <summary>
/// 共用的Loading界面，用于一局poker开始之前。(Used by join room)
/// 
/// 主要工作：
/// 1. 显示loading界面，需要初始化连接之前需要做的State and Event Holder;
/// 2. 连接服务器，连接失败，显示再次重连UI，重连Button及告知错误;
/// 3. 连接成功后 ：发送进入下一个场景或者直接进入房间命令;
/// 4. 正式进入游戏。
/// </summary>
public class LoadingScene : MonoBehaviour
{
    /// <summary>
    /// The numeric order of these values matters, because SendEnterRoomCmd and
    /// SocketConnProtectoionExt compare states with &lt; and &lt;=, treating everything up to
    /// STATE_CONNECTING_ROOM as still connecting.
    /// </summary>
    public enum LoadingState
    {
        STATE_IDEL = 0x00,
        //To connect to server.
        STATE_CONNECTING_SERVER = 0x01,
        //reconnecting.
        STATE_RECONNECTING = 0x02,
        //conn_room
        STATE_CONNECTING_ROOM = 0x03,
        //The connect conn failes, we will try to get address from login again.
        STATE_RELOADING_SERVER = 0x04,

        STATE_LOADING_GAME = 0x05,
        //canceld by user
        STATE_CANCELED = 0x06
    }

    //protection_timeout
    public const float SOCKET_CONN_TIMEOUT = 5.0f;
    public TipsLoading loading = null;

    /// <summary>
    /// Set in Start to the most recently started instance.
    /// </summary>
    public static LoadingScene intance = null;

    [System.Serializable]
    public class PicWall
    {
        public GameObject gameObject;
        public UITexture pic;
        public UILabel name;
        public UILabel golds;
    }

    public PicWall picWall;
    public UILabel reconnHint;

    /// <summary>
    /// Counts the retries made by SocketConnProtection. With the limit of 5, the sixth timeout
    /// raises it to 6, which is greater than 5, so the error dialog is shown instead of another
    /// retry.
    /// </summary>
    int mReconnTimes = 0;
    int RECONN_TIME_LIMIT = 5; //Socket connect try 5 times if fails, alert network error.

    /// <summary>
    /// From EnterGameSence save and use.reset when LoadSceneEnd
    /// </summary>
    public static int result;
    private LoadingState mState = LoadingState.STATE_IDEL;
    /// <summary>
    /// Guards OnApplicationPause so that one loading session is cancelled at most once.
    /// </summary>
    private bool mIsPause = false;
	public static string currentRoomid = "0";
	public static string currentroomIdx = "0";
	/// <summary>
	/// Stores the room id and index that SendEnterRoomCmd writes into the enter-room command; the
	/// fields are static, so they must be set before this scene starts.
	/// </summary>
	public static void SetRoomId(string roomId,string roomIdx)
	{
		currentRoomid = roomId;
		currentroomIdx = roomIdx;
	}
    
    /// <summary>
    /// 客户端Loading的数据量有限(url.txt和avatar有限量)，从加载速度快慢看，进度条推动速度需要随着游戏的状态来决定
    /// </summary>
    private int _times = 0;

   	/// <summary>
   	/// Any pause while this scene is alive cancels loading and returns to the hall.
   	/// </summary>
   	void OnApplicationPause()
    {
             if (!mIsPause)
             {
                        mIsPause = true;
                        Log.Error("Application Paused when Loading");
                        CancleLoading();
             }
    }

   	/// <summary>
   	/// Arranges for SendEnterRoomCmd to run once the socket is connected, whether the socket is
   	/// disconnecting, idle, connecting or already connected.
   	/// </summary>
   	void PlaceEnterRoom(string roomId)
    {
        Debug.Log(string.Format("PlaceEnterRoom({0}) => State: {1}, Socket State: {2}", roomId, mState, GameApplication.sGameProxy.State));
		// A cancelled load ignores late calls. The retry states are kept as they are, so that
		// Update and SocketConnProtection still see a retry in progress.
		if(mState == LoadingState.STATE_CANCELED){return;}else
        if ((mState != LoadingState.STATE_RELOADING_SERVER)
            && (mState != LoadingState.STATE_RECONNECTING))
        {
                    mState = LoadingState.STATE_CONNECTING_SERVER;
        }

        bool isAlreadyConn = true;
        // Two paths race here: the disconnected handler, or a 2-second fallback that clears that
        // handler and connects anyway. If the handler fires first, it removes the fallback and
        // re-enters this method, which now sees a non-disconnecting state.
        if (GameApplication.sGameProxy.State == GameNativeProxy.ConnState.DISCONNECTING)
        {
            //wait until disconnected.
            FrameDelayCall.CallTimeObj disconnectingProtection = FrameDelayCall.AddTime(delegate()
                {
                    //Remove server disconnected event handler.
                    (GameApplication.sGameProxy as SocketGameProxy).RegisterOnGameDisconnected(null);
                    //redo prcedure;
                    CancelInvoke("SocketConnProtection");
                    Invoke("SocketConnProtection", SOCKET_CONN_TIMEOUT);
                    GameApplication.ConnectToServer();
                    (GameApplication.sGameProxy as SocketGameProxy).RegisterOnGameConnected(delegate()
                    {
                        CancelInvoke("SocketConnProtection");
                        SendEnterRoomCmd(roomId);
                    });
                }, 2f, null);

            (GameApplication.sGameProxy as SocketGameProxy).RegisterOnGameDisconnected(delegate()
            {
                if (disconnectingProtection != null)
                    FrameDelayCall.removeTime(disconnectingProtection);
                PlaceEnterRoom(roomId);
            });
            return;
        }
        else if (GameApplication.sGameProxy.State != GameNativeProxy.ConnState.CONNECTED && GameApplication.sGameProxy.State != GameNativeProxy.ConnState.CONNECTING)
        {
            // The timeout is armed before connecting, so SocketConnProtection retries if no
            // connection arrives within SOCKET_CONN_TIMEOUT seconds.
            isAlreadyConn = false;
            CancelInvoke("SocketConnProtection");
            Invoke("SocketConnProtection", SOCKET_CONN_TIMEOUT);
            GameApplication.ConnectToServer();
        }
        
	    // A connection still in progress counts as not connected, so the command waits for the
	    // connected callback instead of being sent now.
	    if(GameApplication.sGameProxy.State == GameNativeProxy.ConnState.CONNECTING)isAlreadyConn = false;
	    
		Log.RichDebug ("Connection State:"+GameApplication.sGameProxy.State + "|"+ isAlreadyConn);
        if (isAlreadyConn)
        {
            CancelInvoke("SocketConnProtection");
            //handle protection time out by each method, long time request such as enter ranking layer should check state.
			
            SendEnterRoomCmd(roomId);
        }
        else
        {
            (GameApplication.sGameProxy as SocketGameProxy).RegisterOnGameConnected(delegate()
	                {
	                    CancelInvoke("SocketConnProtection");
	                    SendEnterRoomCmd(roomId);
	                });
        }
    }

    /// <summary>
    /// Only raises mState to STATE_CONNECTING_ROOM and never lowers it, so a later state such as
    /// STATE_LOADING_GAME is kept.
    /// </summary>
    void SendEnterRoomCmd(string roomId)
    {
		if(mState < LoadingState.STATE_CONNECTING_ROOM)
        mState = LoadingState.STATE_CONNECTING_ROOM;
        // The command is the connection key, the constant 1, the game id, the room id, the room
        // index and a trailing 0, all joined by "|". For example, key "k", game 3, room "12" and
        // index "4" give "k|1|3|12|4|0".
        StringBuilder cmd = new StringBuilder();
        cmd.Append(GameApplication.sGameConnKey);
        cmd.Append("|").Append(1);
        cmd.Append("|").Append(GameConfigs.game_id);
        cmd.Append("|").Append(currentRoomid);
        cmd.Append("|" + currentroomIdx + "|0");

		GameApplication.PreActForGameScreen();
		Debug.LogError ("Enter Room:" + cmd);
        GameApplication.SendCmdToServer(CmdType.CMD_CONN, cmd.ToString());

        // Allows twice the socket timeout (10 seconds) for the server's answer; OnEnterRoom
        // cancels this timer when the answer arrives.
        CancelInvoke("SocketConnProtectoionExt");
        Invoke("SocketConnProtectoionExt", SOCKET_CONN_TIMEOUT * 2);
    }
    void Start()
    {
        intance = this;
        GameApplication.SetCurScene("LoadingScene");
        MonoApplication.RegisteOnBackKeyListener(OnBackKey);
        mState = LoadingState.STATE_IDEL;

        //Register State_Switch event.
        string nextScene = GameApplication.LoadingScene;
        // The enter-room handler and the connection are set up only when the next scene is
        // GameScene; otherwise Start only shows the progress bar and the picture wall.
        if ("GameScene".Equals(nextScene))
        {
            GameApplication.sGameProxy.RegisterEnterRoomEvent(0, OnEnterRoom);
            //Note: we will send the socket message until we enter application.
            PlaceEnterRoom(GameApplication.sRoomData.pengdingRoomId);
        }
        
        loading.Show();
        loading.SetProgress(0);
        // If ranking data is cached, the first entry of winner_gold_list fills the picture wall.
        // If no data is cached, a load is requested and the wall is hidden. If the data has an
        // empty list, the wall is left unchanged.
        if (RankingFrame.RankingData != null)
        {
            ArrayList ranks = GameUtils.GetJsonValueSafely(RankingFrame.RankingData, "winner_gold_list") as ArrayList;
            if (ranks != null && ranks.Count > 0)
            {
                Hashtable goldRanker = ranks[0] as Hashtable;
                GameUtils.GetAvatarByName(GameUtils.GetJsonStringSafely(goldRanker, "username", string.Empty), delegate(Texture data)
                {
                    picWall.pic.mainTexture = data;
                }, false);
                picWall.name.text = GameUtils.GetJsonStringSafely(goldRanker, "nickname", string.Empty);
                picWall.golds.text = GameUtils.GetJsonStringSafely(goldRanker, "changes", string.Empty);
                picWall.gameObject.SetActive(true);
            }
        }
        else
        {
            RankingFrame.LoadRankingData(null);
            picWall.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Acts only in the connecting states, so a timer that fires after the room stage has been
    /// reached does nothing.
    /// </summary>
    private void SocketConnProtection()
    {
        if (mState == LoadingState.STATE_CONNECTING_SERVER
            || mState == LoadingState.STATE_RECONNECTING
            || mState == LoadingState.STATE_RELOADING_SERVER)
        {
            mReconnTimes++;
            mState = LoadingState.STATE_RECONNECTING;

            if (mReconnTimes > RECONN_TIME_LIMIT)
            {
                Log.Error("Loading Try more then 5 times, cancel laoding and show network error.");
                ShowNetworkErrorDialog();
                return;
            }

            (GameApplication.sGameProxy as SocketGameProxy).AbortConnection();

            //Note, for the order of SOCKET_CONN_TIMEOUT and ConnectToServer, however, we need to invoke
            //SocketConnProtection as early as possible.
            Log.Debug("Do connecting retry when network is not steady.");
            GameApplication.ConnectToServer();
            // The timer is re-armed after each retry, so retries repeat every SOCKET_CONN_TIMEOUT
            // seconds until a connection arrives or the limit is passed.
            Invoke("SocketConnProtection", SOCKET_CONN_TIMEOUT);
            reconnHint.gameObject.SetActive(true);
            reconnHint.text = ("reconn:" + mReconnTimes + "......");
        }
    }

    /// <summary>
    /// Shows the error if the state is still at or below STATE_CONNECTING_ROOM when this timer
    /// fires, meaning no answer has moved it to STATE_LOADING_GAME or STATE_CANCELED.
    /// </summary>
    private void SocketConnProtectoionExt()
    {
        if (mState <= LoadingState.STATE_CONNECTING_ROOM)
        {
            ShowNetworkErrorDialog();
        }
    }

    /// <summary>
    /// The dialog's only button cancels loading, and touching outside the dialog does not dismiss
    /// it.
    /// </summary>
    private void ShowNetworkErrorDialog()
    {
        // show network error.
        AlertDialogBuilder builder = AlertDialogBuilder.Builde(GameUtils.GetRootPanel().transform)
                    .SetContent(Localization.Get("network_loading_error"))
                    .SetNegativeButton(false, null)
                    .SetPositiveButton(true, delegate(GameObject go)
                    {
                        CancleLoading();
                    });
        builder.EnableCancelWhenTouchOutSide(false);
        builder.Show();
    }

    void Update()
    {
		if(mState == LoadingState.STATE_CANCELED)return;
		
		// result is set by the OK button of the enter-room failure dialog, so the next frame after
		// that button is pressed cancels loading.
		if(result>0)
		{
			CancleLoading();	
		}
        float curDegree = loading.GetDegree();

        // Every sixth frame the bar advances by 0.01, capped at 0.99, so at 60 frames per second
        // it gains about 0.1 per second.
        _times++;
        if (_times >= 6)//当前的游戏加载loading与loading加载速度有关系，为了进度条的模拟，使用delay执行
        {
            curDegree += 0.01f;
            _times = 0;
            if (curDegree >= 0.99f) curDegree = 0.99f;
        }
        // The empty branches keep the computed value. Reloading pins the bar at 0.75, and any
        // other state clamps it to between 0.3 and 0.99, so an idle value of 0.05 jumps to 0.3.
        if (mState == LoadingState.STATE_CONNECTING_SERVER || mState == LoadingState.STATE_RECONNECTING)
        {
        }
        else if (mState == LoadingState.STATE_CONNECTING_ROOM)
        {
        }
        else if (mState == LoadingState.STATE_RELOADING_SERVER)
        {
            curDegree = 0.75f;
        }
        else
        {
            curDegree = Mathf.Clamp(curDegree, 0.3f, 0.99f);
        }

        loading.SetProgress(curDegree);
    }

    /// <summary>
    /// Clears both timers and disconnects first, then sets STATE_CANCELED so that Update,
    /// PlaceEnterRoom and OnEnterRoom ignore later calls before the hall loads.
    /// </summary>
    public void CancleLoading()
    {
        Log.Debug("Cancel Loading to GameScene.");
        CancelInvoke("SocketConnProtection");
        CancelInvoke("SocketConnProtectoionExt");
        GameApplication.sGameProxy.Disconnect();

        // Coroutines are stopped only while LoadingToGameAsync may be running.
        if (mState == LoadingState.STATE_LOADING_GAME)
        {
            StopAllCoroutines();
        }

        mState = LoadingState.STATE_CANCELED;
        Application.LoadLevel("HallScene");
        LoginManager.intance.ReLoadPkey();
    }

    bool OnBackKey()
    {
        CancleLoading();
        return false;
    }

    /// <summary>
    /// Handles only tag 0 with non-null args, where args[0] is the room id and args[1] is the
    /// result as an int. The heartbeat starts on ENTER_OK before the result is passed on.
    /// </summary>
    void OnEnterRoom(int tag, object[] args)
    {
        if (tag != 0) return;
        if (args == null) return;

        string roomId = args[0].ToString();
        ConnectResult result = (ConnectResult)((int)args[1]);
        if (ConnectResult.ENTER_OK == result)
        {
            (GameApplication.sGameProxy as SocketGameProxy).StartHeartBeat();
        }
        OnEnterRoom(roomId, result);
    }

    public void OnEnterRoom(string roomId, ConnectResult result)
    {
        // Answers that arrive after LoadingToGameAsync has switched the current scene to GameScene
        // are ignored.
        if (GameApplication.CurScene != "LoadingScene") return;
        CancelInvoke("SocketConnProtectoionExt");
        // A cancelled load still drops any live or pending connection the answer arrived on.
        if (mState == LoadingState.STATE_CANCELED)
        {
            Log.Error("Enter room is already be canceled.");
            if (GameApplication.sGameProxy.State == GameNativeProxy.ConnState.CONNECTING
                || GameApplication.sGameProxy.State == GameNativeProxy.ConnState.CONNECTED)
                GameApplication.sGameProxy.Disconnect();
            return;
        }
        mState = LoadingState.STATE_CONNECTING_ROOM;
        if (ConnectResult.ENTER_OK == result)
        {
            // A mismatched room id is only logged; entry continues with the answered room.
            if (!GameApplication.sRoomData.pengdingRoomId.Equals(roomId))
                Log.Error("room_id is not expected, something should be wrong! But here we still enter room.");
            
            Log.Debug("Enter Room Successfully.");
			SessionRecorder.RecordString ("room_record", roomId);
            mState = LoadingState.STATE_LOADING_GAME;
            StartCoroutine(LoadingToGameAsync());
        }
        else
        {
            Log.Error("Enter room failed.(" + result + ")");
            // On ENTER_WRONG_RELOAD the socket is dropped and, after 1 second, the whole procedure
            // restarts in STATE_RELOADING_SERVER, during which Update holds the bar at 0.75.
            if (result == ConnectResult.ENTER_WRONG_RELOAD)
            {
                Log.Error("登入房间失败，此处帮玩家重连，并不提示错误");
                GameApplication.sGameProxy.Disconnect();
				
                FrameDelayCall.AddTime(delegate()
                {
                    mState = LoadingState.STATE_RELOADING_SERVER;
                    PlaceEnterRoom(GameApplication.sRoomData.pengdingRoomId);
                }, 1f,null);
            }
            else
            {
                //show error message
                if (result == ConnectResult.ENTER_WRONG_INGAME)
                {
                    WrongAccountStateHint.ShowAlreadyInGameHint();
                }
                else if (result == ConnectResult.ENTER_WRONG_ACCOUNT)
                {
                    WrongAccountStateHint.ShowAccountExceptionHint();
                }
                else if (result == ConnectResult.ENTER_WRONG_OTHERLOGIN)
                {
                    WrongAccountStateHint.ShowOtherLoginHint();
                }
                else
                {
                    // The OK button stores the failure code in the static result, which Update
                    // detects on the next frame and then cancels loading.
                    AlertDialogBuilder.Builde(transform).SetContent(string.Format(Localization.Localize("enter_room_failed"), (int)result))
                        .SetNegativeButton(true, Localization.Localize("btn_ok"), delegate { LoadingScene.result = (int)result; }).SetPositiveButton(false, null).Show();
                }
                GameApplication.sGameProxy.Disconnect();
            }
        }
    }

    /// <summary>
    /// The current scene is set to GameScene right after the load starts, which makes OnEnterRoom
    /// ignore any later answers.
    /// </summary>
    IEnumerator LoadingToGameAsync()
    {
        //Prepare current scene
        AsyncOperation loadSync = Application.LoadLevelAsync("GameScene");
		GameApplication.SetCurScene("GameScene");
        yield return loadSync;
    }

    /// <summary>
    /// Mirrors Start: the enter-room handler is unregistered, and LoadingScene is cleared, only
    /// when the next scene was GameScene.
    /// </summary>
    void OnDestroy()
    {
        Log.Error("LoadSecene => OnDestroy()");
        MonoApplication.UnregisteOnBackKeyListener(OnBackKey);
        //Unregiste EnterRoom event handler.
        string nextScene = GameApplication.LoadingScene;
        if ("GameScene".Equals(nextScene))
        {
            GameApplication.sGameProxy.UnRegisterEnterRoomEvent(OnEnterRoom);
            GameApplication.LoadingScene = null;
        }
    }
}
