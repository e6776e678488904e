/*
 * Holds the lobby's room list and the server addresses used to connect, both filled from JSON
 * arrays decoded with MiniJSON. LoadRoomAddrs and LoadChatServerAddrs replace their address lists,
 * LoadRoomInfos replaces the room table keyed by room id, and the query methods read those
 * collections together with the player's gold. GetAvailableRoomConnAddr keeps a rotating index
 * across calls so that repeated lookups move past hosts marked dumped, and Clean empties both
 * collections and resets that index. RoomInfo wraps each room's decoded fields and parses the gold
 * limits and ante on every read.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class RoomData
{
    /// <summary>
    /// One server endpoint with a failure count; within this class a host leaves NEVER_USED through
    /// the disconnectTimes setter, which marks it DUMPED so GetAvailableRoomConnAddr passes over
    /// it.
    /// </summary>
    public class RoomHostAddr
    {
        public const int CONNECT_RETRY_TIMES = 3;

        public enum HostState
        {
            ACTIVE,
            NEVER_USED,
            DUMPED,
        }

        public String addr;
        public int port;
        public HostState state;
        /// <summary>
        /// Public backing field; writing it directly skips the dump check done by the
        /// disconnectTimes setter.
        /// </summary>
        public int _disconnectTimes;

        /// <summary>
        /// Yields a null address and port -1.
        /// </summary>
        public RoomHostAddr()
            : this(null, -1)
        {
        }

        /// <summary>
        /// Starts at positive infinity so an unmeasured host compares greater than any measured
        /// ping.
        /// </summary>
        public float ping = float.PositiveInfinity;

        public RoomHostAddr(String host, int port)
        {
            this.addr = host;
            this.port = port;
            state = HostState.NEVER_USED;
        }

        public int disconnectTimes
        {
            set
            {
                // Once the count reaches CONNECT_RETRY_TIMES the host is dumped; for example
                // setting 3 dumps it, and setting a lower value afterwards does not restore the
                // earlier state.
                _disconnectTimes = value;
                if (_disconnectTimes >= CONNECT_RETRY_TIMES)
                {
                    state = HostState.DUMPED;
                }
            }

            get
            {
                return _disconnectTimes;
            }
        }

        public bool isDumped
        {
            get
            {
                return state == HostState.DUMPED;
            }
        }

        public bool isActive
        {
            get
            {
                return state == HostState.ACTIVE;
            }
        }

        public override string ToString()
        {
            return "host:" + addr + ",port:" + port + ",ping:" + ping;
        }
    }

    Dictionary<String, RoomInfo> _roomInfos;
    List<RoomHostAddr> _roomAddrs;
    /// <summary>
    /// -100 means no index chosen yet; GetAvailableRoomConnAddr replaces it with a random start and
    /// Clean restores it.
    /// </summary>
    int _pendingRoomAddrIndex = -100;
    public String pengdingRoomId = String.Empty;

    public Dictionary<String, RoomInfo> roomInfos
    {
        get
        {
            return _roomInfos;
        }
    }

    public List<RoomHostAddr> roomAddrs
    {
        get
        {
            return _roomAddrs;
        }
    }

    public void LoadRoomAddrs(String data)
    {
        LoadServerAddrs(data, true);
    }

    /// <summary>
    /// Created up front, unlike the room collections, so GetAvailableChatConnAddr can read Count
    /// without a null check.
    /// </summary>
    List<RoomHostAddr> _chatAddrs = new List<RoomHostAddr>();

    public void LoadChatServerAddrs(String data)
    {
        // Cleared here because LoadServerAddrs clears only the room list and appends to the chat
        // list.
        _chatAddrs.Clear();
        LoadServerAddrs(data, false);
    }

    public RoomHostAddr GetAvailableChatConnAddr()
    {
        // With no chat hosts loaded this falls back to room host selection, and so returns null
        // when neither list has entries.
        return _chatAddrs.Count > 0 ? _chatAddrs[0] : GetAvailableRoomConnAddr();
    }

    public void LoadServerAddrs(String innerText, bool isRoomServer)
    {

        // Empty input logs an error and leaves the existing lists untouched.
        if (String.IsNullOrEmpty(innerText))
        {
            Log.Error("Room Addrs is null.");
            return;
        }
        Log.Info("LoadRoomAddrs:" + innerText);
        if (isRoomServer && _roomAddrs == null)
        {
            _roomAddrs = new List<RoomHostAddr>();
        }

        // Each room load replaces the whole room list.
        if (isRoomServer && _roomAddrs.Count > 0)
        {
            _roomAddrs.Clear();
        }

        ArrayList result = MiniJSON.jsonDecode(innerText) as ArrayList;
        foreach (Object obj in result)
        {
            Hashtable rawInfo = obj as Hashtable;
            String host = rawInfo["host"] as String;
            // Each entry needs a "host" string and a "port" given as a string; the port is parsed
            // before the host is checked.
            int port = int.Parse((string)rawInfo["port"]);
            // Entries without a host are skipped.
            if (String.IsNullOrEmpty(host))
            {
                Log.Debug("Dumped host info.");
                continue;

            }
            if (isRoomServer)
            {
                _roomAddrs.Add(new RoomHostAddr(host, port));
            }
            else
            {
                _chatAddrs.Add(new RoomHostAddr(host, port));
            }
        }
    }

    public void LoadRoomInfos(String data)
    {
		UnityEngine.Debug.LogError("________LoadRoomInfos_____________*:" + data );
        if (String.IsNullOrEmpty(data))
        {   
            Log.Error("Room info list is null.");
            return;
        }
        Log.Info("Load Room List:" + data);
        if (_roomInfos == null)
        {   
            _roomInfos = new Dictionary<String, RoomInfo>();
        }
        // The room table is rebuilt from scratch on each load.
        if (_roomInfos.Count > 0)
        {  
            _roomInfos.Clear();
        }
        ArrayList result = MiniJSON.jsonDecode(data) as ArrayList;
        foreach (Object obj in result)
        {
            Hashtable rawInfo = obj as Hashtable;
            RoomInfo roomInfo = new RoomInfo();
            roomInfo.FromJson(MiniJsonExtensions.toJson(rawInfo));
           
            UnityEngine.Debug.LogError("|||||||||||||||||||||||||||||||_____@:" + roomInfo.roomid + "   base  " + roomInfo.enterConditionDesc + "  ante  " + roomInfo.baseAnte);

            // Rooms are keyed by roomid, which is the roomtype field; a later entry with the same
            // id overwrites the earlier one.
            String roomId = roomInfo.roomid.ToString();
            if (_roomInfos.ContainsKey(roomId))
            {
                _roomInfos[roomId] = roomInfo;
            }
            else
            {
                _roomInfos.Add(roomId, roomInfo);
            }
        }
    }

    public bool CanEnterRoom(String roomId)
    {
        Assertor.Assert(!String.IsNullOrEmpty(roomId));

        // Unknown ids cannot be entered.
        if (!_roomInfos.ContainsKey(roomId))
            return false;
        RoomInfo roomInfo = _roomInfos[roomId];
        if (roomInfo == null)
        {
            return false;
        }
        // lowGolds is an inclusive minimum and upGolds a maximum where 0 means no cap; with
        // lowGolds 1000, upGolds 0 and 5000 gold the room is enterable.
        if (roomInfo.lowGolds > PlayerManager.PlayerInfo.Golds)
        {
            return false;
        }
        if (PlayerManager.PlayerInfo.Golds > roomInfo.upGolds && roomInfo.upGolds != 0)
        {
            return false;
        }
        return true;
    }

    //返回推荐场次房间 
    public string GetRecommondRoom()
    {
        if (_roomInfos == null)
            return string.Empty;
        // Stays null for an empty table, so an empty table yields null while a missing table
        // yields an empty string.
        string recommondedRoomId = null;

        long bestBifference = 0;

        foreach (string roomId in _roomInfos.Keys)
        {
            // The first key enumerated is taken whatever its difference, including a negative one.
            if (String.IsNullOrEmpty(recommondedRoomId))
            {
                recommondedRoomId = roomId;
                bestBifference = PlayerManager.PlayerInfo.Golds - _roomInfos[roomId].lowGolds * 2;
            }
            else
            {
                // Score is gold minus twice the room minimum; with 1000 gold, minimums 100, 300
                // and 600 score 800, 400 and -200, so the 300 room wins as the smallest positive
                // score, and -200 is never chosen over a positive one.
                long currDifference = PlayerManager.PlayerInfo.Golds - _roomInfos[roomId].lowGolds * 2;
                //找出最匹配的场次 
                if (currDifference > 0 && (bestBifference < 0 || currDifference < bestBifference))
                {
                    recommondedRoomId = roomId;
                    bestBifference = currDifference;
                }
            }
        }
        return recommondedRoomId;
    }

    public RoomHostAddr GetAvailableRoomConnAddr()
    {
        if (_roomAddrs == null || _roomAddrs.Count <= 0)
        {
            return null;
        }

        int hostAddrCount = _roomAddrs.Count;
        // The first lookup after a load or Clean starts from a random host.
        if (_pendingRoomAddrIndex == -100)
        {
            _pendingRoomAddrIndex = UnityEngine.Random.Range(0, hostAddrCount);
        }
        // The modulo keeps the growing index inside the list.
        RoomHostAddr result = _roomAddrs[_pendingRoomAddrIndex % _roomAddrs.Count];
        int i = 1;
        // Probes at most Count hosts: with 3 hosts and index 4 it checks host 1, then index 5
        // gives host 2; if every host is dumped the last probed one is still returned, and the
        // advanced index carries into the next call.
        while (result.isDumped && i < hostAddrCount)
        {
            _pendingRoomAddrIndex++;
            i++;
            result = _roomAddrs[_pendingRoomAddrIndex % hostAddrCount];
        }
        Log.Debug("Get Available Room Addr:" + _pendingRoomAddrIndex);
        return result;
    }

    public void Clean()
    {
        Log.Error("RoomData Clean()");
        if (_roomAddrs != null)
        {
            _roomAddrs.Clear();
        }
        if (_roomInfos != null)
        {
            _roomInfos.Clear();
        }
        // The next lookup picks a fresh random start.
        _pendingRoomAddrIndex = -100;
        pengdingRoomId = String.Empty;
    }
}

/// <summary>
/// Room fields live in the DependencyBean table filled by FromJson and are read through GET with a
/// default per key.
/// </summary>
public class RoomInfo : DependencyBean
{
    public RoomInfo()
    {

    }

    public void FromJson(String jsonStr)
    {
        GameUtils.ExtractJsonToTable(jsonStr, this);
    }

    public int roomid
    {
        // Same value as roomType, so rooms without a roomtype field all share id 1.
        get
        {
            return roomType;
        }
    }

    public int roomType
    {
        get
        {
            return GET("roomtype", 1);
        }
    }

    public String roomName
    {
        get
        {
            return GET("room_name", string.Empty);
        }
    }

    public String roomidx
    {
        get
        {
            return GET("roomidx", "0");
        }
    }

    public long lowGolds
    {
        get
        {
            // Parsed on every read; the default "0" means no minimum.
            return long.Parse(GET("goldslimit", "0"));
        }
    }

    public String enterConditionDesc
    {
        get
        {
            return GET("base", "No Condition");
        }
    }

    public long upGolds
    {
        get
        {
            // A value of 0 is treated as no cap by CanEnterRoom.
            return long.Parse(GET("goldsmax", "0"));
        }
    }

    public long baseAnte
    {
        get
        {
            return long.Parse(GET("unit", "0"));
        }
        set
        {
            // Stored as a string so the getter's parse reads it back.
            SET("unit", value.ToString());
			UnityEngine.Debug.LogError("_____________*baseAnte:" + value);
        }
    }

    public long maxAnte
    {
        get
        {
            // For example a unit of 50 gives a maximum ante of 2000.
            return 40 * baseAnte;
        }
    }
}
