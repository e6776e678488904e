/*
 * Routes server messages to listeners through two transports. CreateGameProxy picks the transport
 * by mode: a socket proxy with separate game and chat channels, or an offline proxy that reads
 * from a local server over a pipe on a background thread. Either transport feeds each message's
 * integer header and string body into ReceiveData, which hands both to one shared
 * SocketDataHandler. Each listener is wrapped in an invoker that binds its tag. The invoker is
 * stored both in that handler and in a per-event cache, so unregistering can find and remove the
 * same invoker object. The many Register/UnRegister pairs only bind a listener to a fixed event
 * code, and some pairs choose that code by mode.
 */
using System;
using System.Collections.Generic;

/**
 * @brief Games Server connect and Login base  proxy.
*/


/**
 * @class
 * @brief Game Native Method, could be used by other java、flash or other code.
*/
public abstract class GameNativeProxy
{
    /// <summary>
    /// IDEL is the fallback that SocketGameProxy's State getters return when the channel reports
    /// none of the four listed states. OfflineGameProxy sets it on Disconnect, and its read loop
    /// checks it to decide whether to reconnect after an error.
    /// </summary>
    public enum ConnState : int {IDEL = 0, CONNECTED, DISCONNECTING, DISCONNECTED, CONNECTING};
    public enum Mode{ON_LINE, OFF_LINE};
    public enum SpeakMessageTag{SEND_MSG, RECEIVE_MSG};

    /// <summary>
    /// tag is the value fixed when the listener was registered, and args is whatever the handler
    /// passes to the wrapping invoker when that event code arrives.
    /// </summary>
    public delegate void ServerEventDelegate(int tag, object[] args);

    /// <summary>
    /// Each subclass constructor sets this, so it is fixed before any registration. The
    /// mode-dependent Register/UnRegister pairs read it to choose between offline (L_) and online
    /// event codes, so a pair always resolves to the same code.
    /// </summary>
    protected Mode mode;
    /// <summary>
    /// Written only by OfflineGameProxy, from both its reader thread and Disconnect.
    /// SocketGameProxy overrides State and reads its channel instead.
    /// </summary>
    protected ConnState state;

    protected SocketDataHandler sockDataHandler = new SocketDataHandler();
    /// <summary>
    /// Maps each event code to a listener-to-invoker map. Each registration builds a new closure,
    /// so the listener alone cannot identify what was handed to sockDataHandler. This cache keeps
    /// the exact invoker so UnRegisterServerEvent can remove it.
    /// </summary>
    private Dictionary<int, Dictionary<ServerEventDelegate, WorkRunnable>> _cachedRegistrantList = new Dictionary<int, Dictionary<ServerEventDelegate, WorkRunnable>>();

    protected GameNativeProxy()
    {
       
    }

    public Mode ServerMode
    {
        get
        {
            return mode;
        }
    }

    public virtual ConnState State
    {
        get
        {
            return state;
        }
    }

    public abstract void ConnectToServer();

    public abstract void Disconnect();

    public abstract void SendCmdToServer(CmdType cmd, string content);

    /**
	 * @fn Factory Method
	 * @brief Create different Native Method base on the Mode passed to this constructor
	 * when the Native System setup.
	 * @param[in] mode Choose a system mode (ON_LINE or OFF_LINE).
	 * @return The newly created GameNativeProxy, or null.
	*/
    public static GameNativeProxy CreateGameProxy(Mode mode)
    {
        // The default branch, which returns null, is reached only by values outside the two
        // declared modes.
        switch(mode)
        {
            case Mode.OFF_LINE:
                // The local server is set up only if it is not already running, so a second
                // offline proxy reuses the existing one.
                if(!LocalGameServer.IsRunning)
                {
                    LocalGameServer.SetupLocalServer();
                }
                return new OfflineGameProxy();
            case Mode.ON_LINE:
                return new SocketGameProxy();
            default:
                break;
        }
        return null;
    }

    /// <summary>
    /// Receive the messages sent from Server.
    /// </summary>
    /// <param name="msgHeader">Command Header.</param>
    /// <param name="content">The sent string.</param>
    protected virtual void ReceiveData(int msgHeader, string content)
    {
        // Both transports end here, so every listener registered through RegisterServerEvent is
        // reached via this one handler.
        sockDataHandler.HandleData(msgHeader, content);
    }

    /// <summary>
    /// Registers the server event.
    /// </summary>
    /// <param name="e">Event code.</param>
    /// <param name="tag">Tag.</param>
    /// <param name="listener">Listener.</param>
    public void RegisterServerEvent(int e, int tag, ServerEventDelegate listener)
    {
        // A null listener fails the assertion here, before any state changes.
        Assertor.Assert(this, listener != null);
        // The tag is captured now and passed on every call, so the handler only deals with
        // WorkRunnable. Registering the same listener twice for one event code makes
        // Dictionary.Add throw below, before the second invoker reaches the handler.
        WorkRunnable invoker = (args) => {
            listener(tag, args);
        };
        // Cached the registry 
        Dictionary<ServerEventDelegate, WorkRunnable> registantList = null;
        // The first registration for a code inserts a null placeholder. The null check that
        // follows replaces the placeholder, or any entry left null, with a fresh map.
        if(_cachedRegistrantList.ContainsKey(e))
        {
            registantList = _cachedRegistrantList[e];
        }
        else
        {
            _cachedRegistrantList.Add(e, null);
        }
        if(registantList == null)
        {
            registantList = new Dictionary<ServerEventDelegate, WorkRunnable>();
            _cachedRegistrantList[e] = registantList;
        }
        // The listener is added to the cache before the handler, so an Add failure leaves the
        // handler untouched.
        registantList.Add(listener, invoker);
        // socket message handler cached the registry.
		sockDataHandler.RegisterServerEvent(e, invoker);
    }
    
    /// <summary>
    /// Unregisters the server event.
    /// Note: An UnregisterServerEvent must connect with RegisterServerEvent.
    /// </summary>
    /// <param name="e">Event code.</param>
    /// <param name="l">The registered listener.</param>
    private void UnRegisterServerEvent(int e, ServerEventDelegate l)
    {
        Assertor.Assert(this, l != null);
        // An event code never registered returns silently. A known code whose map lacks this
        // listener logs an error instead.
        if(!_cachedRegistrantList.ContainsKey(e))
        {
            return;
        }
        Dictionary<ServerEventDelegate, WorkRunnable> registantList = _cachedRegistrantList[e];
        if(registantList == null)
        {
            return;
        }
        if(!registantList.ContainsKey(l))
        {
            Log.Error("You can not unregister the event you never registered.");
            return;
        }
        // unregister it.
        sockDataHandler.UnRegisterServerEvent(e, registantList[l]);
        registantList.Remove(l);
    }
    
   //      进入房间回调
    public void RegisterEnterRoomEvent(int tag, ServerEventDelegate l)
    {
        // Offline mode listens on the L_ codes that the local server answers with, and online mode
        // uses the plain codes. Because mode never changes after construction, the matching
        // UnRegister picks the same code.
        if(mode == Mode.OFF_LINE)
        {
            RegisterServerEvent(MessageDef.L_OGID_ROOMSVR_ENTERROOM, tag, l);
        }
        else
        {
            RegisterServerEvent(MessageDef.OGID_ROOMSVR_ENTERROOM, tag, l);
        }
    }

    public void UnRegisterEnterRoomEvent(ServerEventDelegate l)
    {
        if(mode == Mode.OFF_LINE)
        {
            UnRegisterServerEvent(MessageDef.L_OGID_ROOMSVR_ENTERROOM, l);
        }
        else
        {
            UnRegisterServerEvent(MessageDef.OGID_ROOMSVR_ENTERROOM, l);
        }
    }
    
    //      获取详细信息回
    public void RegisterGetPlayerInfosEvent(int tag, ServerEventDelegate l)
    {
        if(mode == Mode.OFF_LINE)
        {
            RegisterServerEvent(MessageDef.L_OGID_GAME_USERLIST, tag, l);
        }
        else
        {
            RegisterServerEvent(MessageDef.OGID_GAME_USERLIST, tag, l);
        }
    }

    public void UnRegisterGetPlayerInfosEvent(ServerEventDelegate l)
    {
        if(mode == Mode.OFF_LINE)
        {
            UnRegisterServerEvent(MessageDef.L_OGID_GAME_USERLIST, l);
        }
        else
        {
            UnRegisterServerEvent(MessageDef.OGID_GAME_USERLIST, l);
        }
    }
    
    //  获取房间详细回调
    public void RegisterGetRoomInfoEvent(int tag, ServerEventDelegate l)
    {
        if(mode == Mode.OFF_LINE)
        {
            RegisterServerEvent(MessageDef.L_GLID_ROOMSVR_INFO, tag, l);
        }
        else
        {
            // Online room info is bound to the THREECARDS room-info code, not to an OGID/L_ pair
            // like the two events above.
            RegisterServerEvent(MessageDef.GLID_THREECARDS_ROOM_INFO, tag, l);
        }
    }

    public void UnRegisterGetRoomInfoEvent(ServerEventDelegate l)
    {
        if(mode == Mode.OFF_LINE)
        {
            UnRegisterServerEvent(MessageDef.L_GLID_ROOMSVR_INFO, l);
        }
        else
        {
            UnRegisterServerEvent(MessageDef.GLID_THREECARDS_ROOM_INFO, l);
        }
    }
    
    /////      OPEN_NOTIFY
    public void RegisterOpenDoorEvent(int tag, ServerEventDelegate l)
     {
         // A listener is registered only in offline mode. In online mode this call leaves nothing
         // registered.
         if(mode == Mode.OFF_LINE)
         {
             RegisterServerEvent(MessageDef.L_GLID_OPEN_DOOR, tag, l);
         }
         else
         {
         }
     }

     public void UnRegisterOpenDoorEvent(ServerEventDelegate l)
     {
        // Uses the offline code whatever the mode, which matches the only case where
        // RegisterOpenDoorEvent registers anything.
        UnRegisterServerEvent(MessageDef.L_GLID_OPEN_DOOR, l); 
     }
    
    /////      玩家状态回调
    public void RegisterPlayerStateEvent(int tag, ServerEventDelegate l)
    {
        // From here on, each pair uses one event code regardless of mode.
        RegisterServerEvent(MessageDef.OGID_GAME_MSG, tag, l);
    }

    public void UnRegisterPlayerStateEvent(ServerEventDelegate l)
    {
        UnRegisterServerEvent(MessageDef.OGID_GAME_MSG, l);
    }

    /////      对局状态
    public void RegisterGameStateEvent(int tag, ServerEventDelegate l)
    {
        RegisterServerEvent(MessageDef.OGID_GAME_STATE, tag, l);
    }

    public void UnRegisterGameStateEvent(ServerEventDelegate l)
    {
        UnRegisterServerEvent(MessageDef.OGID_GAME_STATE, l);
    }

    /////      BASE_ANTE
    public void RegisterBaseAnteEvent(int tag, ServerEventDelegate l)
    {
        RegisterServerEvent(MessageDef.GLID_THREECARDS_BASE_ANTE, tag, l);
    }

    public void UnRegisterBaseAnteEvent(ServerEventDelegate l)
    {
        UnRegisterServerEvent(MessageDef.GLID_THREECARDS_BASE_ANTE, l);
    }
    
    ///      轮到玩家操作
    public void RegisterPlayerTurnEvent(int tag, ServerEventDelegate l)
    {
       RegisterServerEvent(MessageDef.OGID_GAME_TURN, tag, l);
    }

    public void UnRegisterPlayerTurnEvent(ServerEventDelegate l)
    {
        UnRegisterServerEvent(MessageDef.OGID_GAME_TURN, l);
    }

    ///      玩家操作回调
    public void RegisterPlayerActionEvent(int tag, ServerEventDelegate l)
    {
        RegisterServerEvent(MessageDef.GLID_THREECARDS_PLAYER_ACTION, tag, l);
    }

    public void UnRegisterPlayerActionEvent(ServerEventDelegate l)
    {
        UnRegisterServerEvent(MessageDef.GLID_THREECARDS_PLAYER_ACTION, l);
    }


    ///       OTHER_COMPARE
    public void RegisterOtherComPareEvent(int tag, ServerEventDelegate l)
    {
        RegisterServerEvent(MessageDef.GLID_BACCARAT_THAN, tag, l);
    }

    public void UnRegisterOtherComPareEvent(ServerEventDelegate l)
    {
        UnRegisterServerEvent(MessageDef.GLID_BACCARAT_THAN, l);
    }


    ///       COMPARE_BACK
    public void RegisterComPareBackEvent(int tag, ServerEventDelegate l)
    {
        RegisterServerEvent(MessageDef.GLID_BACCARAT_THAN2, tag, l);
    }

    public void UnRegisterComPareBackEvent(ServerEventDelegate l)
    {
        UnRegisterServerEvent(MessageDef.GLID_BACCARAT_THAN2, l);
    }

    
    ///       对局结果
    public void RegisterGameResultEvent(int tag, ServerEventDelegate l)
    {
        RegisterServerEvent(MessageDef.GLID_THREECARDS_RESULT, tag, l);
    }

    public void UnRegisterGameResultEvent(ServerEventDelegate l)
    {
        UnRegisterServerEvent(MessageDef.GLID_THREECARDS_RESULT, l);
    }


    ///       表情回调
    public void RegisterExpressionEvent(int tag, ServerEventDelegate l)
    {
        RegisterServerEvent(MessageDef.GLID_THREECARDS_PLAYER_SMILIE, tag, l);
    }

    public void UnRegisterExpressionEvent(ServerEventDelegate l)
    {
        UnRegisterServerEvent(MessageDef.GLID_THREECARDS_PLAYER_SMILIE, l);
    }

    /////      购买道具返回
    public void RegisterUserPropEvent(int tag, ServerEventDelegate l)
    {
        RegisterServerEvent(MessageDef.GLID_THREECARDS_USE_PROP, tag, l);
    }
    
    public void UnRegisterUserPropEvent(ServerEventDelegate l)
    {
        UnRegisterServerEvent(MessageDef.GLID_THREECARDS_USE_PROP, l);
    }

    public void RegisterLoginTaskServerEvent(int tag, ServerEventDelegate l)
    {
        RegisterServerEvent(MessageDef.OGID_TASKSERVER_LOGIN, tag, l);
    }

    public void UnRegisterLoginTaskServerEvent(ServerEventDelegate l)
    {
        UnRegisterServerEvent(MessageDef.OGID_TASKSERVER_LOGIN, l);
    }
    #region Chat Server Host Command
    /// <summary>
    /// Both of SocketGameProxy's channels deliver into the same ReceiveData, so a listener here
    /// fires for its code whichever channel carries it.
    /// </summary>
    public void RegisterChatEvent(int tag, ServerEventDelegate l)
    {
        RegisterServerEvent(MessageDef.OGID_TASKSERVER_CHAT, tag, l);
    }

    public void UnRegisterChatEvent(ServerEventDelegate l)
    {
        UnRegisterServerEvent(MessageDef.OGID_TASKSERVER_CHAT, l);
    }

    //      桌子内聊天接收
    public void RegisterTableChatEvent(int tag, ServerEventDelegate l)
    {
        RegisterServerEvent(MessageDef.GLID_THREECARDS_PLAYER_CHAT, tag, l);
    }

    public void UnRegisterTableChatEvent(ServerEventDelegate l)
    {
        UnRegisterServerEvent(MessageDef.GLID_THREECARDS_PLAYER_CHAT, l);
    }

    public void RegisterGetTaskList(int tag, ServerEventDelegate l)
    {
        RegisterServerEvent(MessageDef.OGID_TASKSERVER_TASK, tag, l);
    }

    public void UnRegisterGetTaskList(ServerEventDelegate l)
    {
        UnRegisterServerEvent(MessageDef.OGID_TASKSERVER_TASK, l);
    }

    ///      发送喇叭消息
    public void RegisterSendSpeakerMsg(int tag, ServerEventDelegate l)
    {
        RegisterServerEvent(MessageDef.GLID_THREECARDS_USER_LABA, tag, l);
    }

    public void UnRegisterSendSpeakerMsg(ServerEventDelegate l)
    {
        UnRegisterServerEvent(MessageDef.GLID_THREECARDS_USER_LABA, l);
    }


     ///      接收喇叭消息
    public void RegisterReceiveSpeakerMsg(int tag, ServerEventDelegate l)
    {
        RegisterServerEvent(MessageDef.OGID_TASKSERVER_LABA, tag, l);
    }

    public void UnRegisterReceiveSpeakerMsg(ServerEventDelegate l)
    {
        UnRegisterServerEvent(MessageDef.OGID_TASKSERVER_LABA, l);
    }

    public void RegisterGetTaskBonus(int tag, ServerEventDelegate l)
    {
        RegisterServerEvent(MessageDef.OGID_TASKSERVER_TASK_BONUS, tag, l);
    }

    public void UnRegisterGetTaskBonus(ServerEventDelegate l)
    {
        UnRegisterServerEvent(MessageDef.OGID_TASKSERVER_TASK_BONUS, l);
    }


    public void RegisterGetOnLineList(int tag, ServerEventDelegate l)
    {
        RegisterServerEvent(MessageDef.OGID_TASKSERVER_ONLINE, tag, l);
    }

    public void UnRegisterGetOnLineList(ServerEventDelegate l)
    {
        UnRegisterServerEvent(MessageDef.OGID_TASKSERVER_ONLINE, l);
    }

    public void RegisterForChatServerMsg(int tag, ServerEventDelegate l)
    {
        RegisterServerEvent(MessageDef.OGID_TASKSERVER_MSG, tag, l);
    }

    //chatServerMsg
    public void UnRegisterForChatServerMsg(ServerEventDelegate l)
    {
        UnRegisterServerEvent(MessageDef.OGID_TASKSERVER_MSG, l);
    }

    #endregion
}

/// <summary>
/// Online transport that owns a game channel and a chat channel. Both channels feed the shared
/// ReceiveData, which takes a lock so dispatch from the two channels never overlaps. Connect and
/// disconnect callbacks are forwarded to optional delegates through
/// MonoApplication.RunOnMonoThread. Each channel has its own connect, disconnect, abort, send and
/// heartbeat methods.
/// </summary>
public class SocketGameProxy : GameNativeProxy
{
    private SocketChannel _socketChannel;
    /// <summary>
    /// The chat channel is public, unlike the game channel, so callers can reach it directly as
    /// well as through the chat methods below.
    /// </summary>
    public SocketChannel _chatSocketChannel;
    public VoidDelegate onGameDisconnected;
    public VoidDelegate onGameConnected;
    public VoidDelegate onChatServerConnected;
    public VoidDelegate onChatServerDisconnected;
    public SocketGameProxy()
    {
        // All callbacks are wired in the constructor, before either channel is asked to connect.
        _socketChannel = SocketChannel.CreateInstance(SocketChannel.Type.GAME_CHANNEL);
        _socketChannel.onReceiveMessage = ReceiveData;
        _socketChannel.onDisconnectedCb = OnGameDisconnect;
        _socketChannel.onConnectedCb = OnGameConnect;

        _chatSocketChannel = SocketChannel.CreateInstance(SocketChannel.Type.CHAT_CHANNEL);
        _chatSocketChannel.onReceiveMessage = ReceiveData;
        _chatSocketChannel.onConnectedCb = OnChatServerConnect;
        _chatSocketChannel.onDisconnectedCb = OnChatServerDisconnect;
        mode = Mode.ON_LINE;
    }
    
    /// <summary>
    /// Reflects only the game channel, and ChatSocState does the same for the chat channel. Any
    /// channel state outside the four checked ones maps to IDEL.
    /// </summary>
    public override ConnState State
    {
        get
        {
            if (_socketChannel.SocketState == SocketChannel.State.CONNECTED)
            {
                return ConnState.CONNECTED;
            }
            else if (_socketChannel.SocketState == SocketChannel.State.CONNECTING)
            {
                return ConnState.CONNECTING;
            }
            else if (_socketChannel.SocketState == SocketChannel.State.DISCONNECTED)
            {
                return ConnState.DISCONNECTED;
            }
            else if (_socketChannel.SocketState == SocketChannel.State.DISCONNECTING)
            {
                return ConnState.DISCONNECTING;
            }
            return ConnState.IDEL;
        }
    }
    
    /// <summary>
    /// Chat socket state
    /// </summary>
    public ConnState ChatSocState
    {
        get
        {
            if (_chatSocketChannel.SocketState == SocketChannel.State.CONNECTED)
            {
                return ConnState.CONNECTED;
            }
            else if (_chatSocketChannel.SocketState == SocketChannel.State.CONNECTING)
            {
                return ConnState.CONNECTING;
            }
            else if (_chatSocketChannel.SocketState == SocketChannel.State.DISCONNECTED)
            {
                return ConnState.DISCONNECTED;
            }
            else if (_chatSocketChannel.SocketState == SocketChannel.State.DISCONNECTING)
            {
                return ConnState.DISCONNECTING;
            }
            return ConnState.IDEL;
        }
    }

    protected override void ReceiveData(int msgHeader, string content)
    {
        // Locking on this serialises handler dispatch for messages from both channels, since both
        // call this same method.
        lock(this)
        {
            base.ReceiveData(msgHeader, content);
        }
    }

    private void OnGameDisconnect()
    {
        if(onGameDisconnected != null)
        {
            // The delegate is checked when the callback fires but read again inside the queued
            // lambda. The one that runs is whatever is assigned when the Mono thread executes it.
            MonoApplication.RunOnMonoThread((obj) => {
                onGameDisconnected();
            }, null);
        }
    }

    private void OnGameConnect()
    {
        if(onGameConnected != null)
        {
            MonoApplication.RunOnMonoThread((obj) => {
                onGameConnected();
            }, null);
        }
    }

    private void OnChatServerDisconnect()
    {
        if (onChatServerDisconnected != null)
        {
            MonoApplication.RunOnMonoThread((obj) =>
            {
                onChatServerDisconnected();
            }, null);
        }
    }

    private void OnChatServerConnect()
    {
        if(onChatServerConnected != null)
        {
            MonoApplication.RunOnMonoThread((obj) => {
                onChatServerConnected();
            }, null);
        }
    }

    public override void ConnectToServer()
    {
        _socketChannel.ConnectToSever();
    }

    public override void Disconnect()
    {
		Log.Error("Disconnect Game Socket");
        // Disconnect acts only on a connected or connecting channel, and any other state is a
        // no-op. AbortConnection below disconnects unconditionally and then calls Clean.
        if(_socketChannel.SocketState == SocketChannel.State.CONNECTED 
		   || _socketChannel.SocketState == SocketChannel.State.CONNECTING)
        {
			_socketChannel.DisconnectChannel(true);
        }
    }

    public void AbortConnection()
    {
        _socketChannel.DisconnectChannel(true);
        _socketChannel.Clean();
    }

    public override void SendCmdToServer(CmdType cmd, string content)
    {
        if(_socketChannel == null)
        {
            return;
        }
        // The wire command is the command prefix from GetCommand followed directly by the content.
        // Unlike the offline proxy, no terminator is appended.
        string command = cmd.GetCommand() + content;
        _socketChannel.SendCmdToServer(command);
    }

    public void StartHeartBeat()
    {
        if(_socketChannel == null)
        {
            return;
        }
        _socketChannel.StartHeartBeat();
    }

    #region ChatSocketChannel
    public void ConnectToChatServer()
    {
        Log.Debug("Connect Chat Socket");
		_chatSocketChannel.ConnectToSever();
    }

    public void DisconnectChatServer()
    {
		Log.Error("Disconnect Chat Socket");
		if(_chatSocketChannel.SocketState == SocketChannel.State.CONNECTED 
		   || _chatSocketChannel.SocketState == SocketChannel.State.CONNECTING)
		{
			_chatSocketChannel.DisconnectChannel(true);
		}
    }

    public void AbortChatConnection()
    {
        // Same unconditional teardown as AbortConnection, applied to the chat channel.
        _chatSocketChannel.DisconnectChannel(true);
        _chatSocketChannel.Clean();
    }

    public void SendCmdToChatServer(CmdType cmd,string content)
    {
        if(_socketChannel == null)
        {
            return;
        }
        string command = cmd.GetCommand() + content;
        _chatSocketChannel.SendCmdToServer(command);
    }
    

    public void StartChatServerHeartBeat()
    {
        UnityEngine.Debug.LogError("____________******:StartChatServerHeartBeat"+System.DateTime.Now+"    "+System.DateTime.Now.Millisecond);
        if(_chatSocketChannel == null)
        {
            return;
        }
        _chatSocketChannel.StartHeartBeat();
    }

    #endregion
    /// <summary>
    /// Each of these setters replaces the single stored delegate rather than adding to it. The
    /// fields are public, so assigning them directly has the same effect.
    /// </summary>
    public void RegisterOnGameConnected(VoidDelegate onConnected)
    {
        onGameConnected = onConnected;
    }

    public void RegisterOnGameDisconnected(VoidDelegate onDisconnected)
    {
        onGameDisconnected = onDisconnected;
    }

    public void RegisterOnChatServerConnected(VoidDelegate onConnected)
    {
        onChatServerConnected = onConnected;
    }

    public void RegisterOnChatServerDisconnected(VoidDelegate onDisconnected)
    {
        onChatServerDisconnected = onDisconnected;
    }
}

/// <summary>
/// Offline transport that talks to the local game server through a client pipe. ConnectToServer
/// starts a background thread that connects and then loops reading messages. The first nine
/// characters of each message are parsed as the header and the rest goes to ReceiveData. After a
/// handling error the thread may start a replacement reader. Disconnect resets state, closes the
/// pipe and aborts the thread.
/// </summary>
public class OfflineGameProxy : GameNativeProxy
{
    private FakePipe.ClientPipe _client;
    private bool isClosed = false;
    System.Threading.Thread clientThread;

    public OfflineGameProxy()
    {
        _client = new FakePipe.ClientPipe("Game_Pipe_Server");
        mode = Mode.OFF_LINE;
    }

    private void SetupConnection()
    {
        // state is written on the reader thread, while Disconnect writes it on the caller's
        // thread.
        state = ConnState.CONNECTING;
        if(_client.Connect())
        {
            state = ConnState.CONNECTED;
    		OnConnected();
            // The loop leaves only through one of the breaks below or when Disconnect aborts the
            // thread.
            while(true)
            {
                byte[] buffer = _client.Read();
				// Bytes are decoded with the default encoding, the same one SendCmdToServer uses
				// to encode, and empty reads are skipped.
				string message = System.Text.Encoding.Default.GetString(buffer);
				// ignore the null message.
				if(string.IsNullOrEmpty(message))
				{
					continue;
				}

				try
				{
					// parse header.
					int headCode = int.Parse(message.Substring(0, 9));
					this.ReceiveData(headCode, message.Substring(9));
                    if(isClosed)
                    {
                        break;
                    }
				}
				catch(Exception e)
				{
					Log.Error("Exception when handle Server message:" + message + "\n" + e.ToString());
					// continue to read message, in the thread ConnectToServer starts.
                    if(MonoApplication.IsApplicationRunning && state != ConnState.IDEL)
                    {
					    ConnectToServer();
                        break;
                    }
				}
            }
        }
    }

    private void OnConnected()
    {
        Log.Debug("Client connect to Local Server Successfully.");
    }

    protected override void ReceiveData(int msgHeader, string content)
    {
        // Called only from the reader loop in SetupConnection, and unlike the socket proxy it
        // takes no lock.
        base.ReceiveData(msgHeader, content);
    }

    public override void ConnectToServer()
    {
        // Each call creates a new thread and overwrites clientThread, so Disconnect aborts only
        // the newest one. Background status keeps it from holding the process open.
        clientThread = new System.Threading.Thread(SetupConnection);
        clientThread.IsBackground = true;
        clientThread.Start();
    }

    public override void Disconnect()
    {
		Log.Error("Disconnect to LocalServer.");
		// Setting IDEL first stops the read loop's error handler from starting a replacement
		// thread. ConnectToServer must have run before this, or clientThread is still null.
		state = ConnState.IDEL;
		_client.Close();
		clientThread.Abort();
    }

    public override void SendCmdToServer(CmdType cmd, string content)
    {
        if(_client == null)
        {
            return;
        }
        // A trailing '\0' is appended after the command prefix and content, and the whole string
        // is encoded with the default encoding before it is written to the pipe.
        string command = cmd.GetCommand() + content + '\0';
        _client.Write(System.Text.Encoding.Default.GetBytes(command));
    }
}
