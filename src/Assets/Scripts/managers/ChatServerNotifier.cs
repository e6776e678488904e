/*
 * Keeps the client logged in to the chat server and tracks who is online in each room. The
 * constructor routes five server tags to HandleEvent, and Clean removes them. LoginToChatServer
 * opens the socket through a rate-limited connect guarded by a timeout watchdog. Once connected it
 * sends a login key, and a successful login reply starts the heartbeat and requests the online
 * list. That list replaces mRoomOnLineData, later server messages patch it, and a disconnect
 * starts the login again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;

public class ChatServerNotifier
{
	/// <summary>
	/// Tags shared by the registrations and the switch in HandleEvent.
	/// </summary>
	private const int LOGIN_TO_CHAT_SERVER = 3001;
	private const int CHAT_EVENT = 3002;
    private const int GET_TASK_LIST = 3003;
	private const int GET_TASK_BONUS = 3005;
	private const int SERVER_MESSAGE = 3006;
	private const int GET_ONLINE_LIST = 3007;
    public const float SOCKET_CONN_TIMEOUT = 5f;
    public const float SOCKET_RECONN_INTERVAL = 5f;

	private  SocketGameProxy socketProxy {
		get {
			return (SocketGameProxy)GameApplication.sGameProxy;
		}
	}

	/// <summary>
	/// Maps each room type to the user ids in that room.
	/// </summary>
	private Dictionary<string,List<string>> mRoomOnLineData = new Dictionary<string, List<string>>();

	public Dictionary<string,List<string>> RoomOnLineData
	{
		get{
			return mRoomOnLineData;
		}
	}

	public ChatServerNotifier()
	{
		socketProxy.RegisterChatEvent(CHAT_EVENT,HandleEvent);
		socketProxy.RegisterGetTaskList(GET_TASK_LIST,HandleEvent);
		socketProxy.RegisterLoginTaskServerEvent(LOGIN_TO_CHAT_SERVER,HandleEvent);
		socketProxy.RegisterForChatServerMsg(SERVER_MESSAGE,HandleEvent);
		socketProxy.RegisterGetOnLineList(GET_ONLINE_LIST,HandleEvent);
	}

	public void Clean()
	{
		socketProxy.UnRegisterChatEvent(HandleEvent);
		socketProxy.UnRegisterGetTaskList(HandleEvent);
        socketProxy.UnRegisterLoginTaskServerEvent(HandleEvent);
		socketProxy.UnRegisterGetOnLineList(HandleEvent);
		socketProxy.UnRegisterForChatServerMsg(HandleEvent);
	}

	/// <summary>
	/// Realtime of the last connect attempt; because it starts at 0, an attempt in the first 5 s
	/// after startup is delayed.
	/// </summary>
	private float mLastConnTime;
	private void HandleEvent(int tag,object[] args)
	{
		switch(tag)
		{
		case LOGIN_TO_CHAT_SERVER:
			Log.Error("Logined To Chat Server.");
			// The reply's first argument is a result code read through its string form; only 0
			// counts as logged in.
			int ret = int.Parse(args[0].ToString());
			if(ret == 0)
			{
				GameApplication.sHasLoginToChatServer = true;
				socketProxy.StartChatServerHeartBeat();
				LoadOnLineData();
			}
			break;

		case CHAT_EVENT:

			break;

		case GET_TASK_LIST:
			Hashtable ht = args[0] as Hashtable;
			Log.RichDebug("Get Task List:" + MiniJsonExtensions.toJson(ht));
			TaskFrame.LoadTaskDataAsync(ht);
			break;

		case GET_ONLINE_LIST:
			if(args[0] == null)
			{
				return;
			}
			ArrayList onLineUserListData = args[0] as ArrayList;
			Debug.LogError("on Line list:" + MiniJSON.jsonEncode(onLineUserListData));
			if(onLineUserListData == null)
			{
				return;
			}
			// The full list replaces the map: entries that are not tables are skipped, missing
			// fields become empty strings, and duplicate ids in one room are kept.
			mRoomOnLineData.Clear();
			int count = onLineUserListData.Count;
			for(int i = 0;i < count;i++)
			{
				Hashtable userInfo = onLineUserListData[i] as Hashtable;
				if(userInfo == null)
				{
					continue;
				}

				string roomInfo = GameUtils.GetJsonStringSafely(userInfo,"rtype", string.Empty);
				string uId = GameUtils.GetJsonStringSafely(userInfo,"uid", string.Empty);
				if(mRoomOnLineData.ContainsKey(roomInfo))
				{
					mRoomOnLineData[roomInfo].Add(uId);
				}
				else
				{
					List<string> itemList = new List<string>();
					itemList.Add(uId);
					mRoomOnLineData.Add(roomInfo,itemList);
				}
			}

			if(GameApplication.IsInHall && GameApplication.sHallManager.UIIsReady)
			{
				GameApplication.sHallManager.RefreshOnLineUserData();
			}

			break;

		case SERVER_MESSAGE:
			if(args[0] == null)
			{
				return;
			}
			Hashtable onlineUserInfo = args[0] as Hashtable;
			int type = GameUtils.GetJsonIntSafely(onlineUserInfo,"type", 0);
			// Type 2 adds a user to a room unless already listed and creates the room if needed;
			// type 3 removes the user and ignores unknown rooms; other types change nothing.
			if(type == 2 || type == 3)
			{
				string roomInfo = GameUtils.GetJsonStringSafely(onlineUserInfo,"rtype", string.Empty);
				string uId = GameUtils.GetJsonStringSafely(onlineUserInfo,"uid", string.Empty);
				if(mRoomOnLineData.ContainsKey(roomInfo))
				{
					List<string> itemList = mRoomOnLineData[roomInfo];
					if(type == 2)
					{
						if(!itemList.Contains(uId))
						{
							itemList.Add(uId);
						}
						else
						{
							Log.Error("User(" + uId + " )is already in room(" + roomInfo + ")." );
						}
					}
					else if(type == 3)
					{
						if(itemList.Contains(uId))
						{
							itemList.Remove(uId);
						}
                    }
				}
				else
				{
					if(type == 2)
					{
						List<string> itemList = new List<string>();
						itemList.Add(uId);
						mRoomOnLineData.Add(roomInfo,itemList);
					}
				}

				if(GameApplication.IsInHall && GameApplication.sHallManager.UIIsReady)
				{
					GameApplication.sHallManager.RefreshOnLineUserData();
				}
			}
			break;
		}
    }

    public void LoadTaskList()
    {
		socketProxy.SendCmdToChatServer(CmdType.CMD_TASK_LIST,string.Empty);
	}

	public void LoadOnLineData()
	{
		socketProxy.SendCmdToChatServer(CmdType.CMD_GET_ONLINE_LIST,string.Empty);
	}

	public void OnDisconnected()
	{
		Log.Error("Chat Server Disconnected.");
		GameApplication.sHasLoginToChatServer = false;
		// Login is retried only while the app runs and the current scene is not the login scene.
		if(MonoApplication.IsApplicationRunning && !"LoginScene".Equals(GameApplication.CurScene))
		{
			LoginToChatServer();
		}
	}

	public void LoginToChatServer()
	{
		CancelSocConnProtection();
		Debug.LogError("_______LoginToChatServer_____&:" + DateTime.Now + "    " + DateTime.Now.Millisecond);
		if(!GameApplication.sHasLoginToChatServer)
		{
			// A socket in any other state is aborted first, so the connect starts fresh.
			if(socketProxy.ChatSocState == GameNativeProxy.ConnState.DISCONNECTED || socketProxy.ChatSocState == GameNativeProxy.ConnState.IDEL)
			{
				ConnectToServerWithProtection();
			}
			else
			{
				socketProxy.AbortChatConnection();
				ConnectToServerWithProtection();
			}
			// Once connected, the watchdog is cancelled and a pipe-separated key is sent:
			// connection key, 1, an empty field, en_US, and the game id.
			socketProxy.RegisterOnChatServerConnected(() => {
				CancelSocConnProtection();
				StringBuilder sb = new StringBuilder();
				sb.Append(GameApplication.sGameConnKey);
				sb.Append("|1");
				sb.Append("|").Append(string.Empty);
				sb.Append("|").Append("en_US");
				sb.Append("|").Append(GameConfigs.game_id);
				LoginToChatServer(sb.ToString());
			});

			socketProxy.RegisterOnChatServerDisconnected(OnDisconnected);
		}
	}

	public void LoginToChatServer(string loginKey)
	{
		Debug.LogError(DateTime.Now + "   " + DateTime.Now.Millisecond + "Login To Chat Server.");
		socketProxy.SendCmdToChatServer(CmdType.CMD_TONN,loginKey);
	}

	private FrameDelayCall.CallTimeObj socketProtection;
	private void StartSocConnProtection()
	{
		CancelSocConnProtection();
		socketProtection = FrameDelayCall.AddTime(SocketConnProtection,SOCKET_CONN_TIMEOUT);
	}
	
	private void CancelSocConnProtection()
	{
		if(socketProtection != null)
		{
			FrameDelayCall.removeTime(socketProtection);
			socketProtection = null;
		}
	}
	
	private void SocketConnProtection()
	{
		// If still not connected, the connection is aborted and retried, which re-arms this
		// watchdog, so attempts repeat until one succeeds.
		if(socketProxy.ChatSocState != GameNativeProxy.ConnState.CONNECTED)
		{
			socketProxy.AbortChatConnection();
			Log.Debug("[Soc Protection] : Reconnect to Chat Server.");
			ConnectToServerWithProtection();
		}
	}
	
	private FrameDelayCall.CallTimeObj delaySockConn;
	private void ConnectToServerWithProtection()
	{
		// Drops a pending delayed attempt, so at most one is queued.
		if(delaySockConn != null)
		{
			FrameDelayCall.removeTime(delaySockConn);
			delaySockConn = null;
		}
		// Attempts are at least SOCKET_RECONN_INTERVAL apart: with the last at 10 s and now at 12
		// s, it waits 3 s; at 14.5 s the wait of 0.5 s is raised to the 1 s minimum.
		if(Time.realtimeSinceStartup - mLastConnTime < SOCKET_RECONN_INTERVAL)
		{
			delaySockConn = FrameDelayCall.AddTime(ConnectToServerWithProtection,Mathf.Max(SOCKET_RECONN_INTERVAL + mLastConnTime - Time.realtimeSinceStartup,1f));
			return;
		}
		mLastConnTime = Time.realtimeSinceStartup;
		socketProxy.ConnectToChatServer();
		StartSocConnProtection();
	}
}
