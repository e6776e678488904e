/*
 * Keeps the client-side model of one card-game room and its players, updated from server events.
 * The constructor takes the pending room from the room data and registers HandleEvent with the
 * game proxy for ten event tags; Clean unregisters them. HandleEvent branches on the tag to update
 * the game state, banker seat, total ante and a five-slot player array. While no in-game screen
 * exists, it also stores turn, action and timer data in cachedGameInfo for the screen to pick up
 * later. Slot 0 holds the local user and the other slots follow server-seat offset from the user,
 * which InternalReSeating restores after roster changes; StartGameRecord and EndGameRecord
 * snapshot each playing widget's cards for last-round replay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InGameNotifier {
    /// <summary>
    /// This is the fixed table size, and also the modulus InternalReSeating uses to wrap seat
    /// offsets.
    /// </summary>
    public const int PLAYER_MAX_NUM = 5;

    private const int E_TAG_GET_ROOM_INFO = 2000;
    private const int E_TAG_GET_PLAYER_INFOS = 2001;
    private const int E_TAG_DEAL = 2002;
    private const int E_TAG_PLAYER_MESSAGE = 2003;
    private const int E_TAG_GAME_STATE = 2004;
    private const int E_TAG_PLAYER_TURN = 2005;
    private const int E_TAG_PLAYER_ACTION = 2006;
    private const int E_TAG_GAME_OVER = 2007;
	
	private const int E_TAG_OTHERCOMPARE = 2008;//其他玩家请求比牌
	
	private const int E_TAG_COMPAREBACK = 2009;//牌比较结果返回


	/// <summary>
	/// This is the last state the server reported. InternalParePlayer reads it to decide whether
	/// bet and card fields are parsed.
	/// </summary>
	public GameState _serverGameState;
    /// <summary>
    /// Set by a RECONNECT message. It makes the next room-info event that arrives off-screen call
    /// the loading scene's OnEnterRoom.
    /// </summary>
    public bool isReToGame = false;

    private RoomInfo _roomInfo;
    /// <summary>
    /// Indexed by local slot, not server seat. Slot 0 holds the local user once the player list has
    /// been processed.
    /// </summary>
    private InGamePlayerInfo[] _players = new InGamePlayerInfo[PLAYER_MAX_NUM];
    /// <summary>
    /// -1 until a room-info, DEAL game-state or deal event sets it; CleanCacheData returns it to
    /// -1.
    /// </summary>
    private int _bankerSeat = -1;
    public int _curTurnSeat = -1;
    /// <summary>
    /// Keys are mixed: string keys from room info and "leftTime", plus int GameMessage keys for the
    /// cached turn and action args.
    /// </summary>
    public Hashtable cachedGameInfo = new Hashtable();
    private Dictionary<Player, string[]> _pokerCache = new Dictionary<Player, string[]>();
    private long _totalAnte;
    /// <summary>
    /// Counts how many times the turn has passed to the local user; see the CurTurnSeat setter.
    /// </summary>
    private int _callRound;

    public InGameNotifier() {
		// The room is fixed here at construction; later room-info events for a different id are
		// only logged.
		_roomInfo = GameApplication.sRoomData.roomInfos[GameApplication.sRoomData.pengdingRoomId];
		
		// 注册事件
		GameNativeProxy proxy = GameApplication.sGameProxy;
		proxy.RegisterOpenDoorEvent (E_TAG_DEAL, HandleEvent);
		proxy.RegisterGetRoomInfoEvent (E_TAG_GET_ROOM_INFO, HandleEvent);
		proxy.RegisterPlayerStateEvent (E_TAG_PLAYER_MESSAGE, HandleEvent);
		proxy.RegisterGetPlayerInfosEvent (E_TAG_GET_PLAYER_INFOS, HandleEvent);
		proxy.RegisterGameStateEvent (E_TAG_GAME_STATE, HandleEvent);
		proxy.RegisterPlayerTurnEvent (E_TAG_PLAYER_TURN, HandleEvent);
		proxy.RegisterPlayerActionEvent (E_TAG_PLAYER_ACTION, HandleEvent);
		proxy.RegisterGameResultEvent (E_TAG_GAME_OVER, HandleEvent);
		proxy.RegisterOtherComPareEvent (E_TAG_OTHERCOMPARE, HandleEvent);
		proxy.RegisterComPareBackEvent (E_TAG_COMPAREBACK, HandleEvent);
	}
	
	private InGameScreen _gameScreen {
		get { return GameApplication.sInGameScreen;}
	}

	public RoomInfo Room {
		get { return _roomInfo; }
	}
	
	public InGamePlayerInfo[] GamePlayers {
		get { return _players; }
	}
	
	public InGamePlayerInfo UserMe {
		// Null until a player list containing the local user's uid has been processed.
		get { return _players[0]; }
	}
	
	public int UserMeLocalSeat {
		get { return 0;}
	}
	
	public int UserMeSeat {
		get { 
			int seat = -1;
			if (UserMe != null) {
				seat = UserMe.seat;
			}
			
			return seat;
		}
	}

	public int BankerSeat {
		get { return _bankerSeat; }
	}
	
	public int LocalBankerSeat {
		// Maps the server banker seat to a local slot. It falls back to 0, the local user, when no
		// player holds that seat, including while _bankerSeat is still -1.
		get {
			for(int i = 0; i < PLAYER_MAX_NUM; i++) {
                InGamePlayerInfo pInfo = _players[i];
                if (pInfo == null) continue;
				
                if (pInfo.seat == _bankerSeat) {
					return i;
				}
			}
			
			return 0;
		}
	}
	
	public int LocalNextBankerSeat {
		// Returns the first local slot, in local order, whose server seat is above the banker's.
		// If there is none, it wraps to the first occupied slot, or 0 if every slot is empty.
		// Example: user at seat 3 and banker at seat 1, so the slots hold seats 3, 4, 0, 1, 2 and
		// slot 0 is returned.
		get {
			for(int i = 0; i < PLAYER_MAX_NUM; i++)	{
                InGamePlayerInfo pInfo = _players[i];
                if (pInfo == null) continue;

				if (pInfo.seat > _bankerSeat)	{
					return i;
				}
			}
			
			for(int i = 0; i < PLAYER_MAX_NUM; i++)	{
                InGamePlayerInfo pInfo = _players[i];
                if (pInfo == null) continue;

				return i;
			}
			
			return 0;
		}
	}
	public GameState ServerGameState {
		get { return _serverGameState; }
	}
	
	public int CurTurnSeat {
		get { return _curTurnSeat;}
        set { 
			// Counts only changes into the user's seat. Example: with the user at seat 3, turns 2,
			// 3, 3, 2, 3 give CallRound 2, because repeating the same seat adds nothing. While
			// UserMe is null, UserMeSeat is -1.
			if (_curTurnSeat != UserMeSeat && value == UserMeSeat)
				CallRound++;

            _curTurnSeat = value;
        }
    }
	
	public int CurTurnLocalSeat {
		get {
			// Returns -1 when no local player holds the seat of the current turn.
			return GetPlayerLocalSeat (_curTurnSeat);
		}
	}

    private bool IsOutGameScreen {
        get {
            // True before the in-game screen exists; during that time turn and action events are
            // cached instead of shown.
            return GameApplication.sInGameScreen == null;
        }
    }
    public long TotalAnte {
        get { return _totalAnte; }
        set { _totalAnte = value; }
    }
    public Dictionary<Player, string[]> PokerCache {
        get { return _pokerCache; }
    }

    public int CallRound {
        get {
            return _callRound;
        }
        set {
            _callRound = value;
        }
    }

	private void UnRegisterGameEvent () {
		GameApplication.sGameProxy.UnRegisterGetRoomInfoEvent(HandleEvent);
        GameApplication.sGameProxy.UnRegisterGetPlayerInfosEvent(HandleEvent);
        GameApplication.sGameProxy.UnRegisterOpenDoorEvent(HandleEvent);
		GameApplication.sGameProxy.UnRegisterPlayerStateEvent(HandleEvent);
		GameApplication.sGameProxy.UnRegisterGameStateEvent(HandleEvent);
		GameApplication.sGameProxy.UnRegisterPlayerTurnEvent(HandleEvent);
		GameApplication.sGameProxy.UnRegisterPlayerActionEvent(HandleEvent);
		GameApplication.sGameProxy.UnRegisterGameResultEvent(HandleEvent);
		GameApplication.sGameProxy.UnRegisterOtherComPareEvent(HandleEvent);
		GameApplication.sGameProxy.UnRegisterComPareBackEvent(HandleEvent);
	}

    /// <summary>
    /// This is the one callback for every registered tag. Each branch reads positional args in the
    /// layout that tag delivers, and most branches assume args is non-null and of the expected
    /// types.
    /// </summary>
    public void HandleEvent(int tag, object[] args) {
        if (tag == E_TAG_GET_ROOM_INFO) {
            Debug.LogError("___________________@: Get Room Info From Server");

            Assertor.Assert (args != null);

            Hashtable param0 = args [0] as Hashtable;
            int roomId = GameUtils.GetJsonIntSafely (param0, "roomId" , 0);

            // A mismatch is only logged; the remaining room data is still applied.
            if (_roomInfo.roomid != roomId) {
                Log.Error("The Room is not the one we want to enter, something should be wrong.");
            }

            // baseAnte arrives as a string, so a missing or empty value makes long.Parse throw.
            long baseAnte = long.Parse(GameUtils.GetJsonStringSafely (param0, "baseAnte", string.Empty));
            InGameScreen.baseAnte = baseAnte;
            InGameScreen.blindMaxAnte = GameUtils.GetJsonLongSafely (param0, "blindMaxAnte");
            InGameScreen.potMaxAnte = GameUtils.GetJsonLongSafely (param0, "potMaxAnte");

            Hashtable param1 = args [1] as Hashtable;
            _serverGameState = (GameState)GameUtils.GetJsonIntSafely(param1, "gameState", 0);

            // This is the table has been playing.
            if (_serverGameState > GameState.GS_WAITFORSTART && _serverGameState < GameState.GS_END) {
                _bankerSeat = GameUtils.GetJsonIntSafely (param1, "boss", 0);
            }

            if (IsOutGameScreen) {
                // This is the first time for enter game screen, game info will come with onOpenDoor, record it.
                HashtableExt.AppendRange (cachedGameInfo, param1);
                // Only after a RECONNECT message: the loading scene, if one is found, is told the
                // room was entered.
                if (isReToGame && GameApplication.sInGameScreen == null) {
                    LoadingScene loadScene = GameObject.FindObjectOfType<LoadingScene>();
                    if(loadScene != null)
                        loadScene.OnEnterRoom(roomId.ToString(), ConnectResult.ENTER_OK);
                }
            }
        } else if (tag == E_TAG_GAME_STATE) {
            Assertor.Assert (args != null);

            // args[0] is converted through its string form, so any boxed type that prints as an
            // integer works.
            _serverGameState = (GameState) (int.Parse(args[0].ToString()));

            // The argument layout depends on the state. DEAL carries banker seat, total ante, left
            // time and a uid-to-state map at indexes 1 to 4; WAITFORSTART carries only the left
            // time at index 1.
            if (_serverGameState == GameState.GS_DEAL) {
                _bankerSeat = int.Parse(args[1].ToString());
                _totalAnte = long.Parse (args [2].ToString ());
                // When game state equal to GS_DEAL(2), the argument will not equal null
                CacheOperationLeftTime (args [3].ToString ());
            } else if (_serverGameState == GameState.GS_WAITFORSTART) {
                CacheOperationLeftTime (args [1].ToString ());
            }

            if (_serverGameState == GameState.GS_DEAL) {
                Dictionary<string, int> posDict = args [4] as Dictionary<string, int>;
                // Each uid is mapped to a local slot. Uids that no local player holds give -1 and
                // are skipped.
                foreach (string item in posDict.Keys) {
                    int pos = GetPlayerLocalSeat (item);
                    if (pos >= 0 && pos < PLAYER_MAX_NUM) {
                        InGamePlayerInfo info = _players [pos];
                        int state = posDict [item];
                        Log.Error("state:"+state);
                        info.serverState = state;
                    }
                }
            }
        } else if (tag == E_TAG_GET_PLAYER_INFOS) {
            Debug.LogError("___________________@: Get Player Infos From Server");

            if (args == null || args.Length <= 0) {
                Log.Error ("Maybe no player in this room.");
                return;
            }
			
			Log.Debug("Load Player Infos");
			ArrayList playerInfo = args[0] as ArrayList;
			Assertor.Assert (this, playerInfo != null);
			
			InGamePlayerInfo pInfo = null;
			int playerCount = 1; // The 0 position is myself.
			// The other players fill slots 1 upward in list order; InternalReSeating moves them to
			// their real slots afterwards.
			foreach (object item in playerInfo) {
				Hashtable pItem = item as Hashtable;
				if (pItem == null) {
					Log.Error("Can not parse this playerInfo, something should be wrong.");
					continue;
				}

                string uid = GameUtils.GetJsonStringSafely(pItem, "uid", string.Empty);
                // For the local user the profile is merged first and the server entry second, so
                // server values win on shared keys.
                if (PlayerManager.PlayerInfo.Uid.Equals (uid)) {
                    pInfo = new InGamePlayerInfo();
                    pInfo.FillByPlayer(PlayerManager.PlayerInfo);
                    pInfo.FillByPlayer(InternalParePlayer(pItem));
                    _players[0] = pInfo;
                } else {
                    pInfo = InternalParePlayer(pItem);
                    // A detail query is sent only when the slot is empty or held by a different
                    // uid. The same uid in the same slot is updated in place.
                    if (_players[playerCount] == null || _players[playerCount].Uid != pInfo.Uid) {
                        QueryPlayerDetail(pInfo);
                        _players[playerCount++] = pInfo;
                    }
                    else {
                        _players[playerCount++].FillByPlayer(pInfo);
                    }
                }
			}
			
			// This clears slots left over from a longer earlier list. Example: the user plus two
			// others ends at 3, so slots 3 and 4 are cleared.
			if (playerCount < PLAYER_MAX_NUM) {
				for (; playerCount < PLAYER_MAX_NUM; playerCount++) {
					_players[playerCount] = null;
				}
			}
			
			// Slot 0 must hold a player here, because InternalReSeating reads its seat.
			InternalReSeating();

            InGameScreen inGameScreen = GameApplication.sInGameScreen;
            if (inGameScreen != null) {
                inGameScreen.PostUpdatePlayerInfo();
            }
        } else if (tag == E_TAG_DEAL) {
            // Unlike the other branches, the banker seat here arrives as a boxed int and is cast
            // directly.
            _bankerSeat = (int)args[0];
        } else if (tag == E_TAG_PLAYER_MESSAGE)	{
            Debug.LogError("___________________@: Player Status Change From Server");
            GameMessageType type = (GameMessageType)(int.Parse(args[0].ToString()));
            Hashtable message = args[1] as Hashtable;

            Assertor.Assert(message != null);

            switch (type) {
                case GameMessageType.NEW_PLAYER:
				Debug.LogError ("____新玩家进入房间");
				// The newcomer takes the first empty slot, then InternalReSeating moves it to its
				// seat-offset slot. If all five slots are full, the newcomer is not stored.
				InGamePlayerInfo pInfo = InternalParePlayer(message);
                    for (int p = 0; p < PLAYER_MAX_NUM; p++) {
                        if (_players[p] == null) {
                            _players[p] = pInfo;
                            QueryPlayerDetail(_players[p]);
                            break;
                        }
                    }
				InternalReSeating();
                    break;
                case GameMessageType.LEAVE_ROOM:
				Debug.LogError(" _______#:玩家离开房间");
                    string uid = GameUtils.GetJsonStringSafely (message, "uid", string.Empty);
                    // Every slot with that uid is cleared. The other players keep their slots,
                    // since their offsets from the user are unchanged.
                    for (int p = 0; p < PLAYER_MAX_NUM; p++) {
                        if (_players[p] != null && _players[p].Uid.Equals(uid)) {
                            _players[p] = null;
						}
					}
                    break;
                case GameMessageType.RECONNECT:
                    Log.Error("Reconnect");
                    _serverGameState = (GameState)GameUtils.GetJsonIntSafely(message, "gstate", 0);
                    isReToGame = true;
                    break;
            }
        } else if (tag == E_TAG_PLAYER_TURN) {
            Debug.LogError("___________________@: Server ask for player action.");
            Hashtable param0 = args[0] as Hashtable;
            // This goes through the CurTurnSeat setter so that CallRound is updated; a missing
            // "turn" key reads as seat 0.
            CurTurnSeat = GameUtils.GetJsonIntSafely(param0, "turn" , 0);

            if (IsOutGameScreen) {
                // Only the latest turn args are kept, because each new event overwrites the
                // earlier one.
                if (cachedGameInfo.ContainsKey((int)GameMessage.PLAYER_TURN)) {
                    cachedGameInfo[(int)GameMessage.PLAYER_TURN] = args;
                } else {
                    cachedGameInfo.Add ((int)GameMessage.PLAYER_TURN, args);
                }
            }
        } else if (tag == E_TAG_PLAYER_ACTION) {
            Debug.LogError("___________________@: Player something.");
            if (IsOutGameScreen) {
                if (cachedGameInfo.ContainsKey((int)GameMessage.PLAYER_ACTION)) {
                    cachedGameInfo[(int)GameMessage.PLAYER_ACTION] = args;
                } else {
                    cachedGameInfo.Add ((int)GameMessage.PLAYER_ACTION, args);
                }
            }
        } else if (tag == E_TAG_GAME_OVER) {
            Debug.LogError("___________________@: Game ended. Get its score results.");
            // Only the state changes in this branch; nothing from args is read.
            _serverGameState = GameState.GS_END;
        }
		else if(tag == E_TAG_COMPAREBACK)//请求比牌结果返回
		{
			Debug.LogError("_______请求比牌结果返回____");
			Hashtable param0 = args [0] as Hashtable;
			// Passed straight to the in-game screen, which must exist when this event arrives.
			_gameScreen.CompareCard(param0);
		}
    }

    /// <summary>
    /// Stored under the string key "leftTime", overwriting any earlier value. The null check
    /// recreates the table if it was ever set to null.
    /// </summary>
    private void CacheOperationLeftTime(string leftTime) {
        if (cachedGameInfo == null) {
            cachedGameInfo = new Hashtable();
        }

        if (cachedGameInfo.ContainsKey("leftTime")) {
            cachedGameInfo["leftTime"] = leftTime;
        } else {
            cachedGameInfo.Add ("leftTime" , leftTime);
        }
    }

    /// <summary>
    /// Builds a player from the short server keys; the long "username" and "nickname" keys, when
    /// present, override "un" and "nn". A missing or empty "nCoins" makes long.Parse throw. It also
    /// clears the pending table-change flag and scene-ready flag, so the first player parsed after
    /// a table change resets both.
    /// </summary>
    private InGamePlayerInfo InternalParePlayer(Hashtable pInfo) {
        InGamePlayerInfo player = new InGamePlayerInfo();
		player.luckyValue = GameUtils.GetJsonStringSafely (pInfo, "lk", string.Empty);
        player.badluckyValue = GameUtils.GetJsonStringSafely(pInfo, "blk", string.Empty);
        player.Uid = GameUtils.GetJsonStringSafely (pInfo, "uid", string.Empty);
        player.Sex = GameUtils.GetJsonStringSafely (pInfo, "csex", string.Empty);
        player.Golds = long.Parse(GameUtils.GetJsonStringSafely (pInfo, "nCoins", string.Empty));
        player.Level = GameUtils.GetJsonIntSafely (pInfo, "level", 0);
        player.seat = GameUtils.GetJsonIntSafely(pInfo, "pos", 0);
        player.Username = GameUtils.GetJsonStringSafely(pInfo, "un", string.Empty);
        if (pInfo.ContainsKey("username")) {
            player.Username = GameUtils.GetJsonStringSafely (pInfo, "username" , string.Empty);
        }
        player.nickname = GameUtils.GetJsonStringSafely(pInfo, "nn", string.Empty);
        if (pInfo.ContainsKey("nickname")) {
            player.nickname = GameUtils.GetJsonStringSafely (pInfo, "nickname" , string.Empty);
        }
        player.isVip = GameUtils.GetJsonIntSafely (pInfo, "vip", 0) == 1;
        player.serverState = GameUtils.GetJsonIntSafely (pInfo, "state", 0);
        Debug.Log("playerInfo.serverState==>"+player.serverState);
        // Bet and cards are read only in states after DEAL and before END. A non-empty card string
        // sets the widget-wide isCheckCard flag.
        if (_serverGameState != GameState.GS_END && _serverGameState > GameState.GS_DEAL) {
            player.BetAnte = GameUtils.GetJsonLongSafely (pInfo , "bet" , 0);
            player.CardsSet = GameUtils.GetJsonStringSafely (pInfo , "cs" , string.Empty);

			if (player.CardsSet != null && !player.CardsSet.Equals(string.Empty)) {
				InGamePlayerWidget.isCheckCard = true;
			}
		}
        Debug.Log("InGameScreen ._isChangeTable==>"+InGameScreen ._isChangeTable);
		if(InGameScreen ._isChangeTable)
		{
			InGameScreen._isSceneReady = false;
			InGameScreen ._isChangeTable = false;
		}
        return player;
    }

    private void QueryPlayerDetail(InGamePlayerInfo player) {
        if (player == null) {
            return;
        }

        string url = GameConfigs.sgServerRequestUrl + "?ac=user_info&uid=" + player.Uid + "&sk=" + PlayerManager.cachedSession;
        Debug.Log("url=====>" + GameConfigs.sgServerRequestUrl + "?ac=user_info&uid=" + player.Uid);

        // The profile arrives asynchronously. The callback writes into the same player object that
        // the caller has already stored in _players.
        GameUtils.ExecQuery(url, data => {
            if (data != null) {
                // Golds is saved before FromJson so that the coin count parsed from room data
                // survives the profile load.
                long golds = player.Golds;
                player.FromJson (data.ToString ());

                // Restore player's golds.
                player.Golds = golds;
            }
        }, BGHttpRequest.RequestType.TEXT, false);
    }

    /// <summary>
    /// Moves each player to slot (seat - userSeat) mod 5, while the user stays in slot 0. Example:
    /// user at seat 3 and others at seats 4, 0 and 1 end up in slots 1, 2 and 3.
    /// </summary>
    private void InternalReSeating() {
        int seat = _players[0].seat;
        InGamePlayerInfo[] tmp = new InGamePlayerInfo[PLAYER_MAX_NUM];
        tmp[0] = _players [0];
		for (int p = 1; p < PLAYER_MAX_NUM; p++) {
            if (_players[p] == null) {
                continue;
            }
			
			int pSeat = _players[p].seat  - seat;
			if (pSeat < 0) {
				pSeat += PLAYER_MAX_NUM;
			}
			
			tmp[pSeat] = _players[p];
		}
		
		// Copied back element by element, so the array that GamePlayers returns stays the same
		// instance.
		for (int p = 0; p < PLAYER_MAX_NUM; p++) {
            _players[p] = tmp[p];
		}
	}

    /**
     * Cache the cards for all players for the convenience of replaying the latest round.
     */
    public void StartGameRecord() {
        InGameScreen inGameScreen = GameApplication.sInGameScreen;
        if (inGameScreen == null) {
            return;
        }

        // Only widgets whose IsPlaying is true are recorded, so the cache keys are this round's
        // players.
        PokerCache.Clear ();
        foreach (InGamePlayerWidget item in inGameScreen.playerWidgets) {
            if (item.IsPlaying) {
                // Stores the array that CardsIds returns; EndGameRecord later replaces each entry
                // with a clone of the final cards.
                PokerCache.Add (item.Player, item.cardsSet.CardsIds);
            }
        }
    }
    
    public void EndGameRecord() {
        InGameScreen inGameScreen = GameApplication.sInGameScreen;
        if (inGameScreen == null) {
            return;
        }

        Player winner = null;
        foreach (InGamePlayerWidget item in inGameScreen.playerWidgets) {
            // Only players recorded at the start are updated. A null card array keeps the value
            // stored at the start.
            if (item.Player != null && PokerCache.ContainsKey (item.Player)) {
                string[] itemCards = item.cardsSet.CardsIds;
				if (itemCards != null)
					PokerCache[item.Player] = (string[]) itemCards.Clone();

                // State is a bit set. A widget with the WIN bit becomes the winner, and if several
                // have it, the last one scanned is kept.
                if ((item.State & InGamePlayerWidget.PState.WIN) > 0) {
                    winner = item.Player;
                }
            }
        }

        // winner stays null when no recorded widget has the WIN bit.
        _gameScreen.dealer.RecordLastRoundPokers (winner);
    }

	/// <summary>
	/// Resets the per-round values but keeps the players and the event registrations.
	/// </summary>
	public void CleanCacheData () {
		_bankerSeat = -1;
		_totalAnte = 0;
        CallRound = 0;
	}
	
	public void CleanPlayerInfos () {
		for (int i = 0; i < PLAYER_MAX_NUM; i++) {
			_players[i] = null;
		}
	}
	
	/// <summary>
	/// Full teardown. ChangeTableClean does the same except that it leaves the event handlers
	/// registered.
	/// </summary>
	public void Clean () {
		_pokerCache.Clear();
		CleanCacheData();
		CleanPlayerInfos();
		UnRegisterGameEvent();
	}
	
	public void ChangeTableClean () {
		_pokerCache.Clear();
		CleanCacheData();
		CleanPlayerInfos();
	}
	
	public InGamePlayerInfo GetInGamePlayer (int seat) {
		int localSeat = GetPlayerLocalSeat(seat);
		if (localSeat <= 0 || localSeat >= PLAYER_MAX_NUM) {
			return null;
		}
		
		return _players[localSeat];
	}
	
	public InGamePlayerInfo GetInGamePlayer (string uid) {
		int localSeat = GetPlayerLocalSeat (uid);
		if (localSeat <= 0 || localSeat >= PLAYER_MAX_NUM) {
			return null;
		}
		
		return _players[localSeat];
	}
	
	/// <summary>
	/// Linear scan of the five slots; returns -1 when no player holds that server seat.
	/// </summary>
	public int GetPlayerLocalSeat (int seat) {
		for (int p = 0; p < InGameNotifier.PLAYER_MAX_NUM; p++) {
            InGamePlayerInfo pInfo = _players[p];
            if (pInfo == null) {
                continue;
            }
            if (pInfo.seat == seat) {
				return p;
			}
		}
		
		return -1;
	}
	
	public int GetPlayerLocalSeat (string uid) {
		for (int p = 0; p < InGameNotifier.PLAYER_MAX_NUM; p++) {
            InGamePlayerInfo pInfo = _players[p];
            if (pInfo == null) {
                continue;
            }
            if (pInfo.Uid.Equals(uid)) {
				return p;
			}
		}
		
		return -1;
	}

    /// <summary>
    /// A Player whose extra properties live as keys in the Player's own storage through GET and
    /// SET. Because of this, FillByPlayer copying keys also carries seat, bet, state and cards.
    /// </summary>
    public class InGamePlayerInfo : Player {
        public InGamePlayerInfo() {
        }

        /// <summary>
        /// Copies every key and overwrites existing ones, so the later call wins on shared keys.
        /// The avatar is copied only when the source has one.
        /// </summary>
        public void FillByPlayer(Player player) {
            foreach(string key in player.Keys) {
                if (ContainsKey (key)) {
                    this[key] = player [key];
                } else {
                    Add(key, player[key]);
                }
            }
            if (player.cachedAvatar != null) {
                cachedAvatar = player.cachedAvatar;
            }
        }

        public int seat {
            get { return GET ("seat", 0); }
            set { SET ("seat", value); }
        }
        
        public long BetAnte {
            get { return GET ("bet", 0L); }
            set {
                SET ("bet", value);
				Log.Error("Set Bet Ant:"+value);
			}
        }
        
        public long goldInGame {
            get { return Golds; }
            set { SET ("goldInGame", value); }
        }
        
        public int serverState {
            // Stored under "action"; InternalParePlayer fills it from the server's "state" key.
            get { return GET ("action", 0); }
            set { SET ("action", value); }
        }
        
        public bool isVip {
            get { 
				// An explicit "bVip" key wins; otherwise VIP is inferred from VipLevel > 0.
				if (ContainsKey ("bVip")) {
					return GET("bVip", 0) == 1;
				}
				return VipLevel > 0;
			}
            set { SET ("bVip", value ? 1 : 0); }
        }
        
        public string CardsSet {
			
            get { return GET ("cs", string.Empty); }
            set { SET ("cs", value); }
        }

        public override string ToString() {
            return string.Format ("[Player: nickname={0}, golds={1}, level={2}, vip={3}, seat={4}, avatar={5}]", 
                                  nickname, goldInGame, Level, VipLevel, seat, AvatarUrl);
        }

        //胜率
        public string luckyValue
        {
            get { return GET("lk", string.Empty); }
            set { SET("lk", value); }
        }
		//露底
		public string badluckyValue
		{
			get { return GET("blk", string.Empty); }
			set { SET("blk", value); }
		}

    }
	
}
