/*
 * Measures reachability and latency for a list of room hosts and keeps that list ordered
 * best-first. StartMonitor sets up one persistent monitor, StartPing builds a PingSender for each
 * address, and Update drives every sender each frame. Each sender first tries a TCP connect with a
 * 30-second limit and then sends a Unity Ping, sharing results per resolved IP through a static
 * cache. When every sender has reported, the list is sorted on a worker thread, the monitor pauses
 * for ten seconds and a new round starts. GetBetterAddr reads the front of the list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Net.Sockets;

public class PingMonitor : MonoBehaviour
{
    #region Static Field
    const int PING_TIME_OUT = 30;      //unit: s
    const int CONNECT_TIME_OUT = 30;      //unit: s
    const int PING_TIME_INTEVER = 60;   //unit: s
    /// <summary>
    /// Single shared instance. Clean sets it back to null, so the next StartMonitor looks it up or
    /// creates it again.
    /// </summary>
    static PingMonitor _monitor = null;
    #endregion

    #region Field
    private List<RoomData.RoomHostAddr> addrs;
    private PingSender[] pingSenders;
    /// <summary>
    /// Counts the senders started in the current round that have not reported yet. OnComplete
    /// starts the sort only when this count falls to zero.
    /// </summary>
    private int _pendingPingCount;
    #endregion

    #region Public Method
    public void StartPing()
    {
        if (addrs == null || addrs.Count <= 0)
        {
            Log.Error("No available Addr to ping.");
            Clean();
            return;
        }
        // Senders are built on the first call only, and every later round reuses them.
        if (pingSenders == null)
        {
            pingSenders = new PingSender[addrs.Count];
            for (int i = 0; i < addrs.Count; i++)
            {
                pingSenders[i] = new PingSender(addrs[i], PING_TIME_OUT);
                pingSenders[i].onComplete = OnComplete;
            }
        }
        // Emptying the per-IP cache makes each round measure again instead of reusing the previous
        // round's results.
        PingSender.sCachedPing.Clear();
        StartPingRepeat();
    }

    public void StartPingRepeat()
    {
        foreach (PingSender sender in pingSenders)
        {
            // The count is raised for each sender before it sends, so OnComplete can tell when the
            // whole round has reported.
            _pendingPingCount++;
            sender.SendPingAsync();
        }
    }

    void Update()
    {
        if (pingSenders != null)
        {
            foreach (PingSender sender in pingSenders)
            {
                if (sender == null)
                {
                    continue;
                }
                sender.OnUpdate();
            }
        }
    }

    /// <summary>
    /// Reuses an existing monitor or, only while playing, creates one on a GameObject that survives
    /// scene loads. It then replaces the address list and starts a round.
    /// </summary>
    public static PingMonitor StartMonitor(List<RoomData.RoomHostAddr> addrs)
    {
        if (_monitor == null)
        {
            _monitor = FindObjectOfType<PingMonitor>();
            if (_monitor == null && Application.isPlaying)
            {
                GameObject monitorObj = new GameObject("PingMonitor");
                DontDestroyOnLoad(monitorObj);
                _monitor = monitorObj.AddComponent<PingMonitor>();
            }
        }
        _monitor.addrs = addrs;
        _monitor.StartPing();
        return _monitor;
    }

    public RoomData.RoomHostAddr GetBetterAddr()
    {
        // After a finished round the first entry has the lowest ping. The lock matches the one
        // taken by the background sort.
        lock (addrs) return addrs[0];
    }

    public void Clean()
    {
        Destroy(gameObject);
        _monitor = null;
    }
    #endregion

    #region Call Back
    void OnComplete(float[] result)
    {
        lock (this)
        {
            // When the last sender of a round reports, sorting runs off the main thread.
            // Deactivating the GameObject stops Update from polling the senders until the delayed
            // call reactivates it ten seconds later and starts the next round.
            _pendingPingCount--;
            if (_pendingPingCount > 0)
            {
                return;
            }
            MonoApplication.RunOnNoneMonoThread((obj) =>
            {
                lock (addrs) addrs.Sort(Compare);
            }, null);
            _monitor.gameObject.SetActive(false);
            FrameDelayCall.AddTime(() =>
            {
                _monitor.gameObject.SetActive(true);
                StartPing();
            }, 10f);
        }
    }

    /// <summary>
    /// Orders by ascending ping and, on equal ping, puts the higher state first. Failed hosts have
    /// infinite ping and so sort last. For example, hosts at 80 and 40 ms sort with the 40 ms host
    /// first.
    /// </summary>
    int Compare(RoomData.RoomHostAddr addr1, RoomData.RoomHostAddr addr2)
    {
        if (addr1.ping > addr2.ping)
        {
            return 1;
        }
        if (addr1.ping < addr2.ping)
        {
            return -1;
        }
        if (addr1.state < addr2.state)
        {
            return 1;
        }
        if (addr1.state > addr2.state)
        {
            return -1;
        }
        return 0;
    }
    #endregion

    #region PingSender
    /// <summary>
    /// Tracks one host through a round: a connection test, then a timed Ping, then a result. The
    /// result goes to onComplete as a two-element array holding a success flag (1 or 0) and the
    /// round-trip time.
    /// </summary>
    public class PingSender
    {
        public delegate void OnComplete(float[] result);
        private Ping _pendingPing;
        private RoomData.RoomHostAddr _hostAddr;
        private string _rawIPAddr;
        private bool _isActive;
        private float _timeOut;
        private float _pingTimeOut;
        public OnComplete onComplete;

        ConnectionTest _connectionTest = new ConnectionTest();

        #region Public Method
        /// <summary>
        /// Resolves the host name once and keeps the first returned address. A lookup error or
        /// empty result marks the host DUMPED and inactive, so it only ever reports failure.
        /// </summary>
        public PingSender(RoomData.RoomHostAddr addr,float timeOut)
        {
            _hostAddr = addr;
            _isActive = !_hostAddr.isDumped;
            _timeOut = timeOut;
            _pingTimeOut = timeOut;
            try 
			{
				_rawIPAddr = System.Net.Dns.GetHostAddresses(_hostAddr.addr)[0].ToString();

				if(string.IsNullOrEmpty(_rawIPAddr))
				{
					throw new System.Exception("Can not Get Host Address!");
				}
			} 
			catch (System.Exception e) 
			{
				Log.Error(e.StackTrace);
				_hostAddr.state=RoomData.RoomHostAddr.HostState.DUMPED;
				_isActive=false;
			}
        }

        /// <summary>
        /// Shared by all senders and keyed by resolved IP, so addresses that resolve to the same IP
        /// are pinged once per round.
        /// </summary>
        public static Dictionary<string, PingSender> sCachedPing = new Dictionary<string, PingSender>();
		
		//connection test
        public void SendPingAsync()
        {
			// Entered twice per round. The first call starts the connection test, and OnUpdate
			// calls again after a successful test, which falls through to the ping step.
			if(_connectionTest.state != ConnectionTest.State.FINISHED)
			{
				_connectionTest.Connect(_hostAddr.addr, _hostAddr.port, CONNECT_TIME_OUT);
			}
			else
			{
				// Resetting the test to IDEL makes the next round begin with a fresh connection
				// test.
				_connectionTest.state = ConnectionTest.State.IDEL;
                if (_isActive)
                {
                    if (sCachedPing.ContainsKey(_rawIPAddr))
                    {
                        PingSender cachedSender = sCachedPing[_rawIPAddr];
                        if (cachedSender._pendingPing != null)
                        {//cached ping is pending still
                            // Another sender is still pinging this IP, so this sender listens for
                            // that result instead of starting a second Ping.
                            cachedSender.onComplete += OnPingComplete;
                            //runs once, after the monitor's handler
                            OnComplete unhook = null;
                            unhook = delegate(float[] result)
                            {
                                cachedSender.onComplete -= OnPingComplete;
                                onComplete -= unhook;
                            };
                            onComplete += unhook;
                        }
                        else
                        {//cached ping is success or time out
                            // The cached sender has already finished, so its stored ping is
                            // reused. Infinity becomes a failure, and any other value becomes a
                            // success with that time.
                            OnPingComplete(new float[] { cachedSender._hostAddr.ping == float.PositiveInfinity ? 0 : 1, cachedSender._hostAddr.ping });
                        }
                        return;
                    }
                    _pendingPing = new Ping(_rawIPAddr);
                    _timeOut = _pingTimeOut;
                    // Registering before the ping finishes lets later senders for the same IP
                    // attach to it.
                    sCachedPing.Add(_rawIPAddr, this);
                }
                else
                {
                    // Inactive hosts report failure at once so the monitor's pending count still
                    // drops.
                    OnPingComplete(new float[] { 0, float.PositiveInfinity });
                }
			}
        }

        /// <summary>
        /// Polled every frame by the monitor. The branches follow the phase order: connection test,
        /// its outcome, then the pending Ping.
        /// </summary>
        public void OnUpdate()
        {
			if(_connectionTest.state == ConnectionTest.State.PROCESSING)
			{
				_connectionTest.OnUpdate();
			}
			else if(_connectionTest.state == ConnectionTest.State.FINISHED)
			{
				if(!_connectionTest.isSuccess)
				{
					_connectionTest.state = ConnectionTest.State.IDEL;
					OnPingComplete(new float[] { 0, float.PositiveInfinity});
				}
				else
				{
					SendPingAsync();
				}
			}
            else if (_pendingPing != null)
            {
                if (_pendingPing.isDone)
                {
                    OnPingComplete(new float[] { 1, _pendingPing.time});
                    return;
                }
                // The 30-second limit counts down by RealTime.deltaTime, and reaching zero reports
                // failure with infinite ping.
                _timeOut -= RealTime.deltaTime;
                if (_timeOut <= 0)
                {
                    OnPingComplete(new float[] { 0, float.PositiveInfinity});
                }
            }
        }
        #endregion

        #region Call Back
        void OnPingComplete(float[] result)
        {
            if(result == null)
            {
                return;
            }
            // Only a flag of exactly 1 counts as success.
            bool success = result[0]== 1.0f;
            if (success)
            {
                _hostAddr.ping = result[1];
            }
            else
            {
                Log.Error("Error when ping to: " + _hostAddr.addr);
                _hostAddr.ping = float.PositiveInfinity;
                // Each failure raises disconnectTimes. If the host then counts as dumped, the
                // sender stops pinging it in later rounds.
                _hostAddr.disconnectTimes++;
            }

            if (_hostAddr.isDumped)
            {
                _isActive = false;
            }

            if (onComplete != null)
            {
                onComplete(result);
            }

            // Clearing the Ping after notifying marks this sender as no longer pending, which the
            // cache check in SendPingAsync relies on.
            if (_pendingPing != null)
            {
                _pendingPing.DestroyPing();
                _pendingPing = null;
            }
        }
        #endregion
    }
    #endregion

    #region ConnectionTest
    /// <summary>
    /// Reachability check over BGSocket. The connect runs off the main thread, and OnUpdate pumps
    /// the socket and counts down the timeout. Whichever of connected, failed or timed-out arrives
    /// first sets FINISHED and isSuccess, and later callbacks are ignored.
    /// </summary>
    class ConnectionTest : BGISocket
    {
        BGSocket _clientSocket;

        public enum State
        {
            IDEL,
            PROCESSING,
            FINISHED
        }

        public State state = State.IDEL;
        public bool isSuccess;
        float _timeout;

        #region PublicMethod
        public ConnectionTest()
        {

        }

        public void Connect(string addr, int port, int timeout)
        {
            if (string.IsNullOrEmpty(addr))
            {
                return;
            }
            _timeout = timeout;
            state = State.PROCESSING;
            if (_clientSocket == null)
            {
                _clientSocket = new BGSocket(this);
            }
			MonoApplication.RunOnNoneMonoThread((obj) => 
			{
				_clientSocket.connect(addr,port);
			}, null);
        }

        public void OnUpdate()
		{
			_clientSocket.onUpdate(RealTime.deltaTime);
			_timeout -= RealTime.deltaTime;
			if (_timeout <= 0)
				socketConnectTimeOut ();
		}
        #endregion
		
		#region CallBack
		//test if connect timeout
		void socketConnectTimeOut()
		{
            if (state != State.FINISHED)
            {
                state = State.FINISHED;
                isSuccess = false;
                _clientSocket.disconnect();
            }
		}
		
		public void socketConnected()
		{
			if(state == State.FINISHED)
			{
				return;
			}
			state = State.FINISHED;
			isSuccess = true;
			// The socket is closed right after connecting, and only the outcome is kept.
			_clientSocket.disconnect();
		}
		
		public void socketConnectFail()
		{
			if(state == State.FINISHED)
			{
				return;
			}
			state = State.FINISHED;
			isSuccess = false;
		}
		
		public void receiveData(byte[] receiveData)
		{
		}
		
		public void scoketDiconnected ()
		{
		}
		#endregion
	}
	#endregion
	
}
