using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class ChatTests : IDisposable
{
    // the table's tests end at the table: leave it, as the table tests do
    public void Dispose()
    {
        if (GameApplication.sInGameScreen != null) GameApplication.sInGameScreen.Clean();
    }

    const string Rooms = Game.Hall + "/rooms/tradRoomList/";
    const string TaskPanel = Game.Hall + "/TaskPanel(Clone)";
    const string Daily = TaskPanel + "/scrollView/dailyTask";
    const string Loading = "Loading Root/Camera/Panel/Loading";

    static PlayerRecord LogIn(StandInServer server)
    {
        Game.Run("click " + Game.LoginPanel + "/btn_guest");
        Assert.True(Game.InHall());
        // the notifier's connect may wait for its 5 s reconnect interval, and once for its 5 s guard
        Assert.True(Game.Until(() => GameApplication.sHasLoginToChatServer, 20f));
        return server.Players.FindByUid(PlayerManager.PlayerInfo.Uid);
    }

    // The chat server pushes the player's tasks on login, and the hall lights the task button: then open the frame.
    static void OpenTasks()
    {
        Assert.True(Game.Until(() => Game.Find(Game.Hall + "/bottomBar/task").GetComponent<UISprite>().spriteName == "btn_task_normal_light"));
        Game.Run("click " + Game.Hall + "/bottomBar/task");
        Assert.True(Game.Shows(Daily + "/TaskItem(Clone)(Clone)"));
    }

    static string Item(Transform item, string child)
    {
        return item.FindChild(child).GetComponent<UILabel>().text;
    }

    static float Fill(string room, int head)
    {
        return Game.Find(Rooms + room + "/lineHeads" + head).GetComponent<UISprite>().fillAmount;
    }

    [Fact]
    public void TheHallLogsInToTheChatServerAndLogsInAgainAfterItWasDown()
    {
        using (StandInServer server = Game.Start())
        {
            LogIn(server);
            server.Chat.Stop();
            Assert.True(Game.Until(() => !GameApplication.sHasLoginToChatServer));
            Game.Run("click " + Game.Hall + "/bottomBar/setting");
            Assert.True(Game.Shows(Game.Hall + "/SettingsPanel(Clone)"));

            server.Chat.Start();
            Assert.True(Game.Until(() => GameApplication.sHasLoginToChatServer, 20f));
        }
    }

    [Fact]
    public void AnUnknownLoginKeyIsRefusedByTheChatServer()
    {
        using (StandInServer server = Game.Start())
        {
            Game.Run("click " + Game.LoginPanel + "/btn_guest");
            Assert.True(Game.InHall());
            server.Players.FindByUid(PlayerManager.PlayerInfo.Uid).GameKey = "a key of another session";
            var proxy = (SocketGameProxy)GameApplication.sGameProxy;
            Assert.True(Game.Until(() => proxy.ChatSocState == GameNativeProxy.ConnState.CONNECTED, 20f));
            Assert.False(Game.Until(() => GameApplication.sHasLoginToChatServer, 1f));
        }
    }

    [Fact]
    public void TheRoomTilesShowWhoIsOnlineAndFollowAPlayerSittingDown()
    {
        using (StandInServer server = Game.Start())
        {
            PlayerRecord player = LogIn(server);
            // Ravi and Meera sit in room 2 (shown with 5 more), Asha in room 3 (1 more), no one in room 4
            Assert.True(Game.Until(() => Fill("room2", 1) == 0.5f));
            Assert.Equal(1f, Fill("room2", 0));
            Assert.Equal(0.5f, Fill("room3", 0));
            Assert.Equal(0f, Fill("room4", 0));

            server.Players.SetRoom(player, 4);
            Assert.True(Game.Until(() => Fill("room4", 0) == 0.5f));
        }
    }

    [Fact]
    public void APlayerLeavingARoomLowersItsCountAndItsHotMark()
    {
        var options = new StandInServerOptions { OtherPlayers = Enumerable.Range(1, 11).Select(i => "P" + i + ":1000:0:0:1").ToList() };
        using (StandInServer server = Game.Start(options))
        {
            LogIn(server);
            Assert.True(Game.Shows(Rooms + "room1/hotObj"));
            Assert.Equal(0.5f, Fill("room1", 3));

            server.Players.SetRoom(server.Players.All().First(p => p.Nickname == "P1"), 0);
            Assert.True(Game.Until(() => Game.Find(Rooms + "room1/hotObj") == null));
            Assert.Equal(0f, Fill("room1", 3));
            Assert.Equal(1f, Fill("room1", 2));
        }
    }

    [Fact]
    public void TheTaskFrameListsTheDailyAndSystemTasksAndATabSwitchResetsTheScroll()
    {
        using (StandInServer server = Game.Start())
        {
            PlayerRecord player = LogIn(server);
            OpenTasks();
            Transform daily = Game.Find(Daily).transform;
            Assert.Equal(2, daily.childCount);
            Assert.Equal("Daily login", Item(daily.GetChild(0), "taskTitle"));
            Assert.Equal("Log in today: +2,000 golds", Item(daily.GetChild(0), "taskDesc"));
            Assert.Equal("1/1", Item(daily.GetChild(0), "progressLabel"));
            Assert.Equal("Claim", Item(daily.GetChild(0), "goAheadTask/actionDesc"));
            Assert.Equal("0/5", Item(daily.GetChild(1), "progressLabel"));
            Assert.Equal("Go", Item(daily.GetChild(1), "goAheadTask/actionDesc"));

            UIScrollView scroll = Game.Find(TaskPanel + "/scrollView").GetComponent<UIScrollView>();
            scroll.MoveRelative(new Vector3(0f, 80f, 0f));
            Game.Run("click " + TaskPanel + "/tabs/tab_system");
            Assert.True(Game.Shows(TaskPanel + "/scrollView/sysTask/TaskItem(Clone)(Clone)"));
            Transform system = Game.Find(TaskPanel + "/scrollView/sysTask").transform;
            Assert.Equal("Winner", Item(system.GetChild(0), "taskTitle"));
            Assert.Equal("Win 3 rounds: +5 stars", Item(system.GetChild(0), "taskDesc"));
            Assert.Equal("img_star", system.GetChild(0).FindChild("bonusIcon").GetComponent<UISprite>().spriteName);
            Vector3 afterSwitch = scroll.transform.localPosition;
            scroll.ResetPosition();
            Assert.Equal(afterSwitch, scroll.transform.localPosition);

            // reopened, the frame shows the server's answer, not the list of the first opening
            Game.Run("back");
            Assert.True(Game.Until(() => Game.Find(TaskPanel) == null));
            player.Rounds += 5;
            Game.Run("click " + Game.Hall + "/bottomBar/task");
            Assert.True(Game.Until(() => Game.Find(Daily) != null && Game.Find(Daily).transform.childCount == 2
                && Item(Game.Find(Daily).transform.GetChild(1), "progressLabel") == "5/5"));
            Assert.Equal("Claim", Item(Game.Find(Daily).transform.GetChild(1), "goAheadTask/actionDesc"));
        }
    }

    [Fact]
    public void ClaimingADoneTaskPaysItsRewardOnceAndASecondClaimChangesNothing()
    {
        using (StandInServer server = Game.Start())
        {
            PlayerRecord player = LogIn(server);
            OpenTasks();
            Game.Run("click " + Daily + "/TaskItem(Clone)(Clone)/goAheadTask");
            Assert.True(Game.Until(() => Game.Label(Daily + "/TaskItem(Clone)(Clone)/goAheadTask/actionDesc") == "Claimed"));
            Assert.Equal("+2000 golds", Game.Label(Game.Hall + "/obtainGoldAnim/goldDesc"));
            Assert.True(Game.Until(() => Game.Label(Game.Hall + "/header/playerGolds") == "$52,000"));
            Assert.Equal(52000, player.Golds);

            Assert.True(Game.Until(() => Game.Find(Game.Hall + "/obtainGoldAnim") == null));
            Game.Find(TaskPanel).GetComponent<TaskFrame>().AcceptReward(1001);
            Assert.False(Game.Until(() => player.Golds != 52000 || Game.Find(Game.Hall + "/obtainGoldAnim") != null, 1.5f));
            Assert.Equal(new List<int> { 1001 }, player.TasksPaid);
            Assert.Equal("Claimed", Game.Label(Daily + "/TaskItem(Clone)(Clone)/goAheadTask/actionDesc"));
        }
    }

    [Fact]
    public void GoingToAnUnfinishedTaskClosesTheFrameAndOpensTheRoomSelectorOrTheRoom()
    {
        using (StandInServer server = Game.Start())
        {
            LogIn(server);
            OpenTasks();
            Host.Touch(Game.Find(Daily).transform.GetChild(1).FindChild("goAheadTask").gameObject);
            Assert.True(Game.Shows(Game.Hall + "/rooms/recrRoomContent"));
            Assert.True(Game.Until(() => Game.Find(TaskPanel) == null));

            Game.Run("click " + Game.Hall + "/bottomBar/task");
            Assert.True(Game.Shows(Daily + "/TaskItem(Clone)(Clone)"));
            Game.Run("click " + TaskPanel + "/tabs/tab_system");
            Assert.True(Game.Shows(TaskPanel + "/scrollView/sysTask/TaskItem(Clone)(Clone)"));
            Game.Run("click " + TaskPanel + "/scrollView/sysTask/TaskItem(Clone)(Clone)/goAheadTask");
            Assert.True(Game.Shows(Loading));
            Assert.True(Game.AtTable(server, 2));
        }
    }

    [Fact]
    public void TheTaskButtonGlowsWhileADoneTaskWaitsAndStopsOnceNoneDoes()
    {
        using (StandInServer server = Game.Start(new StandInServerOptions { CountdownSeconds = 30 }))
        {
            PlayerRecord player = LogIn(server);
            GameObject task = Game.Find(Game.Hall + "/bottomBar/task");
            OpenTasks();
            Assert.True(task.GetComponent<Animation>().isPlaying);

            Game.Run("click " + Daily + "/TaskItem(Clone)(Clone)/goAheadTask");
            Assert.True(Game.Until(() => task.GetComponent<UISprite>().spriteName == "btn_task_normal"));
            Assert.False(task.GetComponent<Animation>().isPlaying);

            // a task done at the table: back in the hall, the button glows again
            Game.Run("back");
            Game.Run("click " + Rooms + "room1");
            Assert.True(Game.AtTable(server, 1));
            player.Rounds += 5;
            Game.Run("back");
            Assert.True(Game.InHall());
            task = Game.Find(Game.Hall + "/bottomBar/task");
            Assert.True(Game.Until(() => task.GetComponent<UISprite>().spriteName == "btn_task_normal_light"));
        }
    }

    [Fact]
    public void AChannelSendsFromItsConnectedCallbackAndDisconnectsOnlyAfterSixPingsInARowGoUnanswered()
    {
        Stage.Open();
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        List<string> got = new List<string>();
        int pings = 0;
        // a chat server that answers every second ping of the first fourteen, then none
        Thread serve = new Thread(() =>
        {
            using (TcpClient client = listener.AcceptTcpClient())
            {
                NetworkStream stream = client.GetStream();
                List<byte> command = new List<byte>();
                for (int b = stream.ReadByte(); b >= 0; b = stream.ReadByte())
                {
                    if (b != 0) { command.Add((byte)b); continue; }
                    string text = System.Text.Encoding.UTF8.GetString(command.ToArray());
                    command.Clear();
                    lock (got) got.Add(text);
                    if (!text.StartsWith("01PING")) continue;
                    int ping = Interlocked.Increment(ref pings);
                    if (ping % 2 == 1 || ping > 14) continue;
                    byte[] pong = System.Text.Encoding.UTF8.GetBytes("_pong");
                    stream.Write(BitConverter.GetBytes(pong.Length), 0, 4);
                    stream.Write(pong, 0, pong.Length);
                }
            }
        });
        serve.IsBackground = true;
        serve.Start();
        GameApplication.sRoomData.LoadChatServerAddrs("[{\"host\":\"127.0.0.1\",\"port\":\"" + ((IPEndPoint)listener.LocalEndpoint).Port + "\"}]");
        SocketChannel channel = SocketChannel.CreateInstance(SocketChannel.Type.CHAT_CHANNEL);
        bool disconnected = false;
        channel.onConnectedCb = () => channel.SendCmdToServer("99HELOhello");
        channel.onDisconnectedCb = () => disconnected = true;
        float step = Host.step;
        try
        {
            channel.ConnectToSever();
            Assert.True(Game.Until(() => { lock (got) return got.Contains("99HELOhello"); }));

            channel.StartHeartBeat();
            Host.step = 1f;   // a ping each 25 frames
            for (int i = 0; i < 1000 && pings < 15; i++) { Host.Frame(); Thread.Sleep(2); }
            Assert.Equal(15, pings);
            Assert.False(disconnected);
            for (int i = 0; i < 400 && !disconnected; i++) { Host.Frame(); Thread.Sleep(2); }
            Assert.True(disconnected);
            Assert.Equal(SocketChannel.State.DISCONNECTED, channel.SocketState);
        }
        finally
        {
            Host.step = step;
            channel.Clean();
            UnityEngine.Object.Destroy(channel.gameObject);
            Host.Frame();
            listener.Stop();
        }
    }
}
