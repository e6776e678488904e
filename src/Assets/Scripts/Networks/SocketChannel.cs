/*
 * Keeps one BGSocket connection to a game or chat server, chosen from room data by channel type.
 * Connect and send calls run on a background worker queue. Incoming bytes are split into
 * length-prefixed frames, decoded and passed to onReceiveMessage. Each frame, Update drives the
 * socket's onUpdate and the PingTicker heartbeat, while the BGISocket callbacks move State and
 * invoke onConnectedCb or onDisconnectedCb. Expected order: CreateInstance (which runs Init), then
 * ConnectToSever, then StartHeartBeat once connected. Sends are dropped with an error unless the
 * state is CONNECTED.
 */
using UnityEngine;
using System;
using System.Net.Sockets;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

public class SocketChannel : MonoBehaviour, BGISocket {

	public delegate void OnReceiveMessage(int header, string content);
	/// <summary>
	/// Receives the integer parsed from the first nine characters of a decoded frame and the text
	/// after them.
	/// </summary>
	public OnReceiveMessage onReceiveMessage;
	public VoidDelegate onDisconnectedCb;
	public VoidDelegate onConnectedCb;

	private const string SOCKET_NAME = "gameSocket";
	private const int PER_SOCKET_ADDR_RETRY_LIMIT = 5;
	private const int SOCKET_RETRY_LIMIT = 5;

	private BGSocket _clientSocket;
	private Type _channelType;
	private State _socState;
	/// <summary>
	/// Address picked by ConnectToSever; socketConnected marks it ACTIVE.
	/// </summary>
	private RoomData.RoomHostAddr _mPendingSocketAddr;
	private int _retryCount;
	private SocketHelperThread _socketHelper = new SocketHelperThread();
	private bool _isManualDisconnect;
	/// <summary>
	/// Maps a CmdType to an ArrayList of OnCommandResp callbacks; created on the first send that
	/// passes a callback and drained by NotifyOnCommandResponse.
	/// </summary>
	private Hashtable _onRespRegistrant;
	/// <summary>
	/// Read by Update to start or stop the ticker; set by StartHeartBeat and cleared on disconnect,
	/// connect failure and Clean.
	/// </summary>
	private bool _canStartPingTicket;
	private PingTicker _pingTicker;
	/// <summary>
	/// Bytes of a frame received so far when a chunk ended mid-frame; null when nothing is pending.
	/// </summary>
	private byte[] mUnCompleteDataPack;

	public delegate void OnCommandResp(string data);

	public enum Type
	{
		GAME_CHANNEL,
		CHAT_CHANNEL
	}

	public enum State
	{
		/// <summary>
		/// Default value of _socState before any connect; IsDisconnect treats it as disconnected.
		/// </summary>
		IDEL,
		CONNECTED,
		DISCONNECTED,
		CONNECTING,
		DISCONNECTING
	}

	/// <summary>
	/// Heartbeat driven from SocketChannel.Update. Example: ping at t=0 with no pong gives resends
	/// at 25, 50, 75, 100 and 125 s (counts 1 to 5), and at 150 s count 6 triggers a non-manual
	/// disconnect.
	/// </summary>
	public class PingTicker
	{
		private const float PING_INTERVAL = 20.0f;
		private const float PING_TIME_OUT = 25.0f;
		private const int PING_TIME_OUT_LIMIT = 5;
		private bool _isTicking;
		private bool _isPingResponded;
		private float _lastPingTime = -1.0f;
		private int _pingTimeOutCount;
		private SocketChannel _socketChannel;

		public PingTicker(SocketChannel socketChannel)
		{
			_socketChannel = socketChannel;
		}

		public bool IsTicking()
		{
			return _isTicking;
		}

		public void Start()
		{
			Log.Info("Start Ping Ticker");
			_isTicking = true;
			// Stamping now delays the first ping by one timeout period, and marking it responded
			// makes that first due check send a ping instead of counting a timeout.
			_lastPingTime = Time.realtimeSinceStartup;
			_isPingResponded = true;
		}

		public void Stop()
		{
			Log.Info("Stop Ping Ticker");
			_isTicking = false;
			_pingTimeOutCount = 0;
		}

		public void Update()
		{
			if (!_isTicking)
			{
				return;
			}
			float curTime = Time.realtimeSinceStartup;
			// Nothing is checked until 25 s have passed since the last ping.
			if (curTime - _lastPingTime < PING_TIME_OUT)
			{
				return;
			}
			bool isTimeout = false;
			if (!_isPingResponded)
			{
				isTimeout = true;
			}
			if (isTimeout)
			{
				_pingTimeOutCount++;
				Log.Error("Ping Time Out:" + _pingTimeOutCount);
				if (_pingTimeOutCount <= PING_TIME_OUT_LIMIT){
					InternalSendPing();
				}else{
					Log.Error("Ping Time Out, May Be socket is disconnected.");
					_socketChannel.DisconnectChannel(false);
				}
			}
			else
			{
				// The check above already required 25 s, so this 20 s test always holds here and
				// pings go out every 25 s.
				if (curTime - _lastPingTime >= PING_INTERVAL)
				{
					InternalSendPing();
				}
			}
		}

		private void InternalSendPing()
		{
			_socketChannel.SendPingCmd();
			_lastPingTime = Time.realtimeSinceStartup;
			_isPingResponded = false;
		}

		/// <summary>
		/// Reached from HandlePongMessage only while ticking; resets the consecutive timeout count.
		/// </summary>
		public void OnPingRespond()
		{
			_isPingResponded = true;
			_pingTimeOutCount = 0;
		}
	}

	public State SocketState
	{
		get { return _socState; }
	}

	/// <summary>
	/// Single background thread running WorkItems in FIFO order. Run waits on the queue's monitor
	/// while it is empty, and AddWorkItem enqueues and pulses under the same lock.
	/// </summary>
	private class SocketHelperThread
	{
		private Thread _thread;
		private Queue _workQueue;
		private bool _canStopAfterFinishQueue;
		private bool isRunning; 
		public SocketHelperThread()
		{
			_workQueue = new Queue();
		}

		public bool IsRunning { get { return isRunning; } }

		private void Run()
		{
			while (true)
			{
				if (_workQueue.Count == 0)
				{
					// Count is read again inside the lock so a pulse sent just before the wait is
					// not missed.
					if (!_canStopAfterFinishQueue)
					{
						// waits for AddWorkItem's pulse
						lock (_workQueue) { if (_workQueue.Count == 0) Monitor.Wait(_workQueue); }
					}
					else
					{
						// Set after Stop(false) found work pending; the thread exits once the
						// queue drains.
						isRunning = false;
						_thread.Abort();
						break;
					}
				}
				if (_workQueue.Count > 0)
				{
					WorkItem workItem;
					lock (_workQueue) workItem = (WorkItem)_workQueue.Dequeue();
					// Runs outside the lock so callers can keep enqueuing during a slow socket
					// call.
					workItem.Run();
				}
			}
		}

		public void Start()
		{
			if (_thread == null)
			{
				_thread = new Thread(Run);
			}
			_thread.Start();
			isRunning = true;
		}

		/// <summary>
		/// A forced stop aborts the thread and drops it so the next Start builds a new one;
		/// otherwise the stop waits for queued work to finish.
		/// </summary>
		public void Stop(bool forceStopImmdiately = true)
		{
			if (forceStopImmdiately)
			{
				isRunning = false;
				_thread.Abort();
				_thread = null;
			}
			else
			{
				if (_workQueue.Count > 0)
				{
					_canStopAfterFinishQueue = true;
				}
				else{
					isRunning = false;
					_thread.Abort();
				}
			}
		}

		public void AddWorkItem(WorkItem workItem)
		{
			// Reads _thread, so Start must have run first; ConnectToSever starts the helper before
			// the first work item is queued.
			if (_thread.ThreadState == ThreadState.Stopped || _thread.ThreadState == ThreadState.StopRequested)
			{
				if (isRunning)
				{
					isRunning = false;
				}
				Log.Error("Thread should be Stoped, You can not add more WorkItem");
				return;
			}
			lock (_workQueue) { _workQueue.Enqueue(workItem); Monitor.Pulse(_workQueue); }
			if (_thread.ThreadState == ThreadState.Unstarted)
			{
				_thread.Start();
			}
		}
	}

	void BGISocket.socketConnected()
	{
		Log.Debug("Socket Connect successfully.");
		_retryCount = 0;
		_mPendingSocketAddr.state = RoomData.RoomHostAddr.HostState.ACTIVE;
		_socState = State.CONNECTED;
		if (onConnectedCb != null)
		{
			onConnectedCb();
		}
	}

	/// <summary>
	/// Disconnect and connect failure tear down the same way. Clean leaves _clientSocket null, so
	/// the next ConnectToSever rebuilds the socket.
	/// </summary>
	void BGISocket.scoketDiconnected()
	{
		Log.Debug(_channelType + "Socket diconnected.(manual disconnect?: " + _isManualDisconnect + ")");
		_socketHelper.Stop(true);
		Clean();
		if (_pingTicker.IsTicking())
		{
			_canStartPingTicket = false;
		}
		_socState = State.DISCONNECTED;
		if (onDisconnectedCb != null)
		{
			onDisconnectedCb();
		}
	}

	void BGISocket.socketConnectFail()
	{
		Log.Debug("Socket Connect failed!!!");
		try{
			_socketHelper.Stop(true);
			Clean();
			if (_pingTicker.IsTicking())
			{
				_canStartPingTicket = false;
			}
			_socState = State.DISCONNECTED;
			if (onDisconnectedCb != null)
			{
				onDisconnectedCb();
			}
			
		}
		catch(Exception e)
		{
			Log.Exception(e);
		}
	}

	/// <summary>
	/// Ticker lifecycle follows _canStartPingTicket: it starts on the first frame after the flag is
	/// set, updates on later frames, and stops on the first frame after the flag is cleared.
	/// </summary>
	private void Update()
	{
		if (_clientSocket != null)
		{
			_clientSocket.onUpdate(Time.deltaTime);
		}

		if (_pingTicker != null)
		{
			if (_canStartPingTicket)
			{
				if (_pingTicker.IsTicking())
				{
					_pingTicker.Update();
				}
				else
				{
					_pingTicker.Start();
				}
			}
			else
			{
				if (_pingTicker.IsTicking())
				{
					_pingTicker.Stop();
				}
			}
		}
	}

	/// <summary>
	/// Returns null outside play mode. The GameObject survives scene loads, and Init runs right
	/// after AddComponent, so the socket and ticker exist before the first Update.
	/// </summary>
	public static SocketChannel CreateInstance(Type type = Type.GAME_CHANNEL)
	{
		SocketChannel socketChannel = null;
		if (Application.isPlaying)
		{
			var go = new GameObject("SocketChannel_" + type);
			DontDestroyOnLoad(go);
			socketChannel = go.AddComponent<SocketChannel>();
			socketChannel.Init(type);
		}
		return socketChannel;
	}

	private void Init(Type type)
	{
		MallocSocket();
		_pingTicker = new PingTicker(this);
		_channelType = type;
	}

	public void StartHeartBeat()
	{
		_canStartPingTicket = true;
	}

	#region socketctrl
	private void MallocSocket()
	{
		if (_clientSocket != null)
		{
			ReleaseSocket();
		}
		_clientSocket = new BGSocket(this);
		_clientSocket.socketName = SOCKET_NAME;
	}

	private void ReleaseSocket()
	{
		if (_clientSocket == null)
		{
			return;
		}
		if (_clientSocket.Connected)
		{
			_clientSocket.disconnect();//socket will disconnect asychrously
			_socState = State.DISCONNECTING;
		}
		_clientSocket.release();
		_clientSocket = null;
	}

	/// <summary>
	/// Returns early while CONNECTED or CONNECTING.
	/// </summary>
	public void ConnectToSever()
	{
		if (_clientSocket == null) {
			Debug.Log("________clientSocket_________");

			ReBuildSocket(false);
		}
		if (!IsDisconnect())
		{
			Debug.Log("Already connect to Server. Ignore this.");
			return;
		}
		// Clearing the field first means a fresh address is always requested from room data.
		_mPendingSocketAddr = null;
		if (_channelType == Type.GAME_CHANNEL)
		{
			if (_mPendingSocketAddr == null || _mPendingSocketAddr.isDumped)
			{
				_mPendingSocketAddr = GameApplication.sRoomData.GetAvailableRoomConnAddr();
			}
		}
		else if (_channelType == Type.CHAT_CHANNEL)
		{
			if (_mPendingSocketAddr == null || _mPendingSocketAddr.isDumped)
			{
				//Just Get any addr,  chat can be server by any gate server
				_mPendingSocketAddr = GameApplication.sRoomData.GetAvailableChatConnAddr();
			}
		}
		if (_mPendingSocketAddr == null)
		{
			Debug.Log("No Availabel Arrdess to connect!!!");
			return;
		}
		if (!_socketHelper.IsRunning)
		{
			_socketHelper.Start();
		}
		PlaceConnect(_mPendingSocketAddr.addr, _mPendingSocketAddr.port);
	}

	/// <summary>
	/// DISCONNECTING counts as disconnected, so a new connect can be placed while an earlier
	/// disconnect is still in progress.
	/// </summary>
	public bool IsDisconnect()
	{
		return _socState == State.DISCONNECTED || _socState == State.DISCONNECTING || _socState == State.IDEL;
	}

	/// <summary>
	/// Only asks the socket to disconnect; DISCONNECTED is set later by the scoketDiconnected
	/// callback. The manual flag is used only in that callback's log line, and PingTicker passes
	/// false.
	/// </summary>
	public void DisconnectChannel(bool isManual)
	{
		Log.Debug("Disconnect Channel(" + _channelType + ").");
		if (_pingTicker.IsTicking())
		{
			_canStartPingTicket = false;
		}
		_isManualDisconnect = isManual;
		if (_clientSocket != null)
		{
			_clientSocket.disconnect();
			_socState = State.DISCONNECTING;
		}
	}

	private void PlaceConnect(string addr, int port)
	{
		Debug.Log("Place socket connect to room server:(" + addr + "," + port + ")" + DateTime.Now + "    " + DateTime.Now.Millisecond);

		try{
			// Errors are caught inside the delegate so they do not escape the worker's Run loop.
			_socketHelper.AddWorkItem(new WorkItem(delegate(object[] obj) {
				try{
					string addrStr = obj[0] as string;
					int portInt = (int)obj[1];
					_clientSocket.connect(addrStr, portInt);
				}catch(Exception e){
					Log.Exception(e);
				}
			}, new object[] { addr, port }));
			// Set as soon as the work is queued, before connect runs, so a repeated ConnectToSever
			// is ignored.
			_socState = State.CONNECTING;
		}
		catch (Exception e)
		{
			Log.Exception(e);
		}
	}

	private void ReBuildSocket(bool needConnect)
	{
		if (_clientSocket != null)
		{
			ReleaseSocket();
		}
		MallocSocket();
		if (needConnect)
		{
			ConnectToSever();
		}
	}

	#endregion

	#region socket_message

	/// <summary>
	/// A frame is a 4-byte length in BitConverter byte order followed by that many payload bytes.
	/// Example: 10 pending bytes with header 20 need 14 more. A 14-byte chunk completes the frame;
	/// an 8-byte chunk is stored, leaving 18 pending; a 30-byte chunk supplies 14 bytes and sends
	/// the other 16 back through receiveData.
	/// </summary>
	private void RepackageDataWhenLacking(byte[] newPack)
	{
		Log.Debug("Repackage Data when uncomplete data package occurs.");
		if (mUnCompleteDataPack == null)
		{
			return;
		}
		if (newPack == null)
		{
			return;
		}
		// The header is still incomplete, so the bytes are merged and re-parsed from the start;
		// they may be stored again.
		if (mUnCompleteDataPack.Length < 4)
		{
			byte[] headerComplete = GameUtils.MergeArray<byte>(mUnCompleteDataPack, newPack);
			mUnCompleteDataPack = null;
			receiveData(headerComplete);
			return;
		}
		int headerValue = BitConverter.ToInt32(mUnCompleteDataPack, 0);
		int totalDataPackLength = headerValue + 4;
		int needPackageLength = totalDataPackLength - mUnCompleteDataPack.Length;
		if (newPack.Length == needPackageLength)
		{
			byte[] dataComplete = GameUtils.MergeArray<byte>(mUnCompleteDataPack, newPack);
			mUnCompleteDataPack = null;
			receiveData(dataComplete);
		}
		else if (newPack.Length < needPackageLength)
		{
			mUnCompleteDataPack = GameUtils.MergeArray<byte>(mUnCompleteDataPack, newPack);
		}
		else if (newPack.Length > needPackageLength)
		{
			byte[] dataComplete = GameUtils.MergeArray<byte>(mUnCompleteDataPack, SubByteArray(newPack, 0, needPackageLength));
			mUnCompleteDataPack = null;
			receiveData(dataComplete);
			byte[] leftData = SubByteArray(newPack, needPackageLength, newPack.Length - needPackageLength);
			receiveData(leftData);
		}
	}
	
	/// <summary>
	/// Entry point for each received chunk; any pending partial frame is handled before the new
	/// bytes.
	/// </summary>
	public void receiveData(byte[] data)
	{
		if (data == null)
		{
			Log.Debug("Receive Empty data");
			return;
		}
		if (mUnCompleteDataPack != null)
		{
			RepackageDataWhenLacking(data);
			return;
		}
		if (data.Length < 4)
		{
			Log.Debug("Uncomplete data package header, need to wait for next package.(data lenght:" + data.Length + ")");
			mUnCompleteDataPack = data;
		}
		else
		{
			int msgHeader = BitConverter.ToInt32(data, 0);
			// Negative lengths and lengths whose sum with 4 would overflow are logged, and the
			// chunk is dropped without being stored.
			if (msgHeader < 0 || msgHeader > int.MaxValue - 4)
			{
				Log.Error("Receive invalid data package length:" + msgHeader);
				return;
			}
			if (data.Length < msgHeader + 4)
			{
				Log.Debug("Uncomplete data package, need to wait for next package.(data lenght:" + data.Length + ", content lenght:" + msgHeader + ")");
				mUnCompleteDataPack = data;
			}
			else if (data.Length == msgHeader + 4)
			{
				HandleReceivedData(SubByteArray(data, 4, msgHeader));
			}
			else if (data.Length > msgHeader + 4)
			{
				HandleReceivedData(SubByteArray(data, 4, msgHeader));
				// Extra bytes after a whole frame are parsed again, so one chunk can yield several
				// messages.
				receiveData(SubByteArray(data, msgHeader + 4, data.Length - msgHeader - 4));
			}
		}
	}

	/// <summary>
	/// Returns null for a null source, a negative start or a range past the end.
	/// </summary>
	private byte[] SubByteArray(byte[] source, int start, int length)
	{
		if (source == null || start < 0)
		{
			return null;
		}
		if (source.Length < start + length)
		{
			return null;
		}
		byte[] res = new byte[length];
		Array.Copy(source, start, res, 0, length);
		return res;
	}

	/// <summary>
	/// Decodes UTF-8. A "_pong" prefix goes to the heartbeat; otherwise the first nine characters
	/// are parsed as the header and the rest is the content. Example: "000001234abc" gives header
	/// 1234 and content "abc". Text of nine characters or fewer is dropped, so content is never
	/// empty.
	/// </summary>
	private void HandleReceivedData(byte[] bytes)
	{
		string strContent = System.Text.Encoding.UTF8.GetString(bytes);
		if (string.IsNullOrEmpty(strContent))
		{
			return;
		}
		if (strContent.Length < 5)
		{
			Log.Error("Useless data");
			return;
		}
		string prefix = strContent.Substring(0, 5);
		if ("_pong".Equals(prefix))
		{
			HandlePongMessage(strContent);
			return;
		}
		if (strContent.Length <= 9)
		{
			Log.Error("Dumped data.");
			return;
		}
		int msgHeader = 0;
		try
		{
			msgHeader = int.Parse(strContent.Substring(0, 9));
			HandleReceivedData(msgHeader, strContent.Substring(9, strContent.Length - 9));
		}
		catch (Exception e)
		{
			Log.Error("Exception when Receive Data:" + strContent);
			if (e != null)
			{
				Log.Exception(e);
			}
		}
	}

	private void HandlePongMessage(string data)
	{
		if (_pingTicker.IsTicking())
		{
			_pingTicker.OnPingRespond();
		}
	}

	private void HandleReceivedData(int msgHeader, string content)
	{
		if (onReceiveMessage != null)
		{
			onReceiveMessage(msgHeader, content);
		}
	}

	public void SendPingCmd()
	{
		// The payload is the current realtime clock, as text.
		SendCmdToServer(CmdType.CMD_PING_SERVER, Time.realtimeSinceStartup.ToString());
	}

	public void SendCmdToServer(CmdType cmd, string content)
	{
		SendCmdToServer(cmd, content, null);
	}

	/// <summary>
	/// Wire text is the command string, then the content, then a NUL terminator, sent from the
	/// worker thread. Callbacks accumulate per command until the next response for it.
	/// </summary>
	public void SendCmdToServer(CmdType cmd, string content, OnCommandResp respCb)
	{
		string cmdStr = "";
		if (_clientSocket == null || _socState != State.CONNECTED)
		{
			Log.Error("Socket is not connected.");
			return;
		}
		if (content == null)
		{
			content = string.Empty;
		}
		cmdStr = cmd.GetCommand() + content + '\0';
		_socketHelper.AddWorkItem(new WorkItem(delegate(object[] obj) {
			Log.RichDebug("Send Command to Server: " + cmdStr);
			_clientSocket.sendString(cmdStr);
		}, null));
		if (respCb != null)
		{
			if (_onRespRegistrant == null)
			{
				_onRespRegistrant = new Hashtable();
			}
			if (_onRespRegistrant.Contains(cmd))
			{
				ArrayList respList = _onRespRegistrant[cmd] as ArrayList;
				respList.Add(respCb);
			}
			else
			{
				ArrayList respList = new ArrayList();
				respList.Add(respCb);
				_onRespRegistrant.Add(cmd, respList);
			}
		}
	}

	public void SendCmdToServer(string content)
	{
		if (_clientSocket == null || _socState != State.CONNECTED)
		{
			Log.Error("Socket is not connected.");
			return;
		}
		// Null or empty content is skipped; otherwise a NUL terminator is added, as for command
		// sends.
		if (string.IsNullOrEmpty(content))
		{
			return;
		}
		content = content + '\0';
		_socketHelper.AddWorkItem(new WorkItem(delegate(object[] obj) {
			Log.Debug("Send string to Server( content:" + obj[0].ToString() + ")");
			_clientSocket.sendString(obj[0] as string);
		}, new object[] { content }));
	}

	/// <summary>
	/// Swaps in an empty list before invoking, so each callback fires once, and callbacks
	/// registered during the loop wait for the next response.
	/// </summary>
	public void NotifyOnCommandResponse(CmdType cmd, string data)
	{
		if (_onRespRegistrant == null)
		{
			return;
		}
		lock (_onRespRegistrant)
		{
			try
			{
				if (_onRespRegistrant.Contains(cmd))
				{
					ArrayList cbList = _onRespRegistrant[cmd] as ArrayList;
					_onRespRegistrant[cmd] = new ArrayList();
					foreach (OnCommandResp cb in cbList)
					{
						cb(data);
					}
					cbList.Clear();
				}
			}
			catch (Exception e)
			{
				Log.Error(e.StackTrace);
			}
			
		}
	}
	#endregion

	#region GameFlow
	/// <summary>
	/// Releases the socket without a disconnect call and stops the ticker right away instead of
	/// waiting for Update.
	/// </summary>
	public void Clean()
	{
		try{
			if (_clientSocket != null)
			{
				_clientSocket.release();
				_clientSocket = null;
			}
			if (_socketHelper.IsRunning)
			{
				_socketHelper.Stop(true);
			}
			_canStartPingTicket = false;
			if (_pingTicker.IsTicking())
			{
				_pingTicker.Stop();
			}
		}
		catch(Exception e)
		{
			Log.Exception(e);
		}
	}
	#endregion
}
