/*
 * Simulates a game room server for offline play, on a background thread that talks to the client
 * over a named pipe. The thread waits for a connection and then reads messages. A connect command
 * creates the user, a room and four robots, sends the enter-room, room-state and user-list
 * replies, waits two seconds and deals three cards to each seat. SendData frames every reply as a
 * nine-digit message id, the JSON text and a NUL character. The static _curServer tracks one
 * server instance at a time.
 */
using System;
using System.Collections;
using FakePipe;
using System.Threading;
using System.Text;
using UnityEngine;
using Hashtable = System.Collections.Hashtable;
using Random = System.Random;

public class LSRoomInfo
{
    public string roomId;

    public string bossSeat;

    public long blind;
}

//共用IngameStart
public class LocalGameServer
{
    public const string PIPE_NAME = "Game_Pipe_Server";

    ServerPipe _server;
    private bool isStoped = false;

    static LocalGameServer _curServer = null;
    System.Threading.Thread serverThread;
    LSRoomInfo _curRoom;

    LSPlayer _user;
    LSNpc[] _localNPCs;
    int rNameIndex = 0;
    Random _random = new Random();
    ArrayList _deck;

    private LocalGameServer()
    {
        // The pipe work runs on a background thread, which does not keep the process alive on
        // exit.
        serverThread = new System.Threading.Thread(this.SetupServer);
        serverThread.IsBackground = true;
        serverThread.Start();
        
    }
    public static bool IsRunning{
        get{
            return _curServer != null && !_curServer.isStoped;
        }
    }

    public static void SetupLocalServer()
    {
        Log.Debug("Setup Local Server.");
        _curServer = new LocalGameServer();
    }

    public static void ShutDownServer()
    {
        Log.Error("Shun Down Local Server.");

        if (_curServer != null && !_curServer.isStoped)
        {
            _curServer.Stop();
        }
    }
	
	private void SetupServer()
	{
		
        _server = new ServerPipe(PIPE_NAME, 1024);
		
        // Blocks the server thread until a client connects.
        _server.WaitForConnection();
		
		while(true)
		{			
			// isStoped is checked only after each read returns.
			byte[] content = _server.Read();
			//============================
			//我们的处理逻辑
			if(content != null)
			{
                HandleData(Encoding.Default.GetString((content)));
			}
			
			//===========================
			//退出条件			
			if(isStoped)
			{
				break;
			}
		}


	}

    private void HandleData(string data)
    {
        //得到命令码
        string command = data.Substring(0,6);
        // The first six characters are the command code, which IfCase compares with
        // CmdType.GetCommand; the rest is the parameter text.
        string param = data.Substring(6);

        Log.Info("Server HandleData(Cmd: " + command + "|Data: " + param + ")");
        
        //发送准备操作，则广播自己准备以便发牌，然后发牌（本地服务器不对牌做控制，牌的控制在游戏逻辑中实现）
        if (IfCase(CmdType.CMD_CONN, command))
        {
            //创建自己的玩家
            if (string.IsNullOrEmpty(param))
            {
                Log.Error("Can not parse any user info when connecting!");
                return;
            }
            // Only the fourth pipe-separated field, the room id, is used; the user's own details
            // come from PlayerManager.
            string[] userInfo = param.Split('|');

            _user = new LSPlayer();
            // LoadingScene sends key|1|game id|room id|room index|0: the key is the logged-in player's
            Player me = PlayerManager.PlayerInfo;
            _user.playerInfo.uid = int.Parse(me.Uid);
            _user.playerInfo.sex = me.Sex;
            _user.playerInfo.allGolds = me.Golds;
            _user.playerInfo.username = me.Username;

            //注入房间信息
            CreateRoom(userInfo[3]);
            //构造响应：
            //消息名称：游戏房间的状态信息
            Hashtable roomState = new Hashtable();
            // result 0 and the room id form the enter-room reply; roomState is then cleared and
            // reused for the next message.
            roomState.Add("result", 0);
            roomState.Add("rid", _curRoom.roomId);   
            
            SendData(MessageDef.ACK | MessageDef.L_OGID_ROOMSVR_ENTERROOM, MiniJsonExtensions.toJson(roomState));
            roomState.Clear();

            //游戏状态信息
            //发牌后，返回敲定的庄座位
            Hashtable room = new Hashtable();
            room.Add("roomId", _curRoom.roomId);
            room.Add("baseAnte", _curRoom.blind);
            Hashtable game = new Hashtable();
            game.Add("gameState", 1);
            game.Add("boss", "3");
            roomState.Add("room", room);
            roomState.Add("game", game);
            SendData(MessageDef.ACK | MessageDef.L_GLID_ROOMSVR_INFO, MiniJsonExtensions.toJson(roomState));
            roomState.Clear();

            
            ArrayList userInfos = new ArrayList();
            //创建机器人
            CreateRobots(4);
            foreach(LSNpc robot in _localNPCs)
            {
                userInfos.Add(robot.playerInfo);
            }
            
            //玩家自己的座位：客户端需要根据自己的座位对玩家进行排位
            _user.playerInfo.seat = 0;
            _user.playerInfo.golds = me.Golds;
            userInfos.Add(_user.playerInfo);

            //对座位进行一次随机
            int randomOffset = _random.Next(0, 4);

            // The offset is 0 to 3, and ReSeatPlayers adds it modulo 5, so the user's seat 0 with
            // offset 2 becomes 2 and a seat 4 with offset 3 becomes 2.
            _user.playerInfo.seat = ReSeatPlayers(_user.playerInfo.seat, randomOffset);
            foreach (LSNpc robot in _localNPCs)
            {
                robot.playerInfo.seat =  ReSeatPlayers(robot.playerInfo.seat, randomOffset);
            }

            //seet end;
            //服务器返回：入座
            SendData(MessageDef.ACK | MessageDef.L_OGID_GAME_USERLIST, MiniJSON.jsonEncode(userInfos));
            
            // Sleeps the server thread for two seconds before dealing, and no pipe data is read
            // during that time.
            Thread.Sleep(2000);

            //发牌
            StartGame();
            
        }
        else if (IfCase(CmdType.CMD_DEAL_FINISH, command))
        {
            //发牌完成
        }
    }


    //测试case
    bool IfCase(CmdType target,string cmd)
    {
        return target.GetCommand().Equals(cmd);
    }

    void StartGame()
    {
        ArrayList playersCards = new ArrayList();
        _deck = new ArrayList();
        for (int card = 0; card < 52; card++)
        {
            // Builds 52 card values as suit times 16 plus a rank from 1 to 13: card 0 gives 1,
            // card 13 gives 17, and card 51 gives 61.
            _deck.Add(card / 13 * 16 + card % 13 + 1);
        }

        //自己的
        Hashtable seatCard = new Hashtable();
        seatCard.Add("seat", _user.playerInfo.seat);
        seatCard.Add("cardIds", GetCards());
        playersCards.Add(seatCard);

        //机器人的
        foreach (LSNpc robot in _localNPCs)
        {
            seatCard = new Hashtable();
            seatCard.Add("seat", robot.playerInfo.seat);
            seatCard.Add("cardIds", GetCards());
            playersCards.Add(seatCard);
        }

        //敲定庄座位
        seatCard = new Hashtable();
        // The banker seat and every seat's cards go out together in one message, sent without the
        // ACK flag.
        seatCard.Add("banker", ChooseBanker());
        seatCard.Add("cards", playersCards);

        SendData(MessageDef.L_GLID_OPEN_DOOR, MiniJsonExtensions.toJson(seatCard));
    }
    
    byte[] GetBytes(string s)
    {
        return Encoding.Default.GetBytes(s);
    }

    void SendData(int message,string data)
    {
        if(data == null)
        {
            data = string.Empty;
        }

        // Each message ends with a NUL character and is led by the id zero-padded to nine digits,
        // so id 5 is sent as 000000005.
        data += (char)0;
        _server.Write(GetBytes(message.ToString().PadLeft(9, '0') + data));
    }


    void Stop()
    {
        // Setting the flag lets the read loop exit; the method then closes the pipe and aborts the
        // thread.
        isStoped = true;
        _server.Close();
        serverThread.Abort();
    }

    #region Robot

    void CreateRobots(int num)
    {
        int index = 0;
        _localNPCs = new LSNpc[num];

        while (index < num)
        {
            // The third argument sees index after the increment, so the robots in slots 0 to 3
            // receive 1 to 4.
            _localNPCs[index++] = new LSNpc(RandomRobotName(), RandomRobotGolds(),index);
        }
    }

    string RandomRobotName()
    {
        return "WTFHole_" + (rNameIndex++);
    }

    long RandomRobotGolds()
    {
        // Next(1, 10) yields 1 to 9, which gives 10000 to 90000.
        return 10000 * _random.Next(1,10);
    }

    int ReSeatPlayers(int seat,int offset)
    {
        seat += offset;
        seat %= 5;
        return seat;
    }
    #endregion


    void CreateRoom(string id)
    {
        _curRoom = new LSRoomInfo();
        _curRoom.roomId = id;
        _curRoom.blind = 20;//默认20倍bet
    }

    int ChooseBanker()
    {
        // Returns a random robot's seat; the fallback of 0 to 3 applies only when the chosen slot
        // is empty.
        int index = _random.Next(0, _localNPCs.Length);

        LSNpc npc = _localNPCs[index];

        if (npc != null)
        {
            return npc.playerInfo.seat;
        }

        return _random.Next(0, 4);
    }

    ArrayList GetCards()
    {
        ArrayList cards = new ArrayList();

        // Draws three cards from _deck without replacement, so five seats take 15 of the 52.
        for (int index = 0; index < 3; index++)
        {
            //生成卡牌值:colar type + number, drawn from the deck
            int random = _random.Next(0, _deck.Count);
            cards.Add(_deck[random]);
            _deck.RemoveAt(random);
        }

        return cards;
    }
}
