using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class OfflineTests
{
    // What the listeners GameNativeProxy registers for the offline ids got, by tag.
    class Received
    {
        public List<object[]> enter = new List<object[]>(), room = new List<object[]>(), players = new List<object[]>(), deals = new List<object[]>();

        public Received(GameNativeProxy proxy)
        {
            // Each listener gets its own tag, 0 to 3, and only collects the arguments it receives.
            proxy.RegisterEnterRoomEvent(0, (tag, args) => enter.Add(args));
            proxy.RegisterGetRoomInfoEvent(1, (tag, args) => room.Add(args));
            proxy.RegisterGetPlayerInfosEvent(2, (tag, args) => players.Add(args));
            proxy.RegisterOpenDoorEvent(3, (tag, args) => deals.Add(args));
        }
    }

    // Logs a guest in, creates the offline proxy and enters room 2 with the CONN command LoadingScene sends.
    static void Offline(System.Action<GameNativeProxy, Received, string> check)
    {
        using (Game.Start())
        {
            Game.Run("click " + Game.LoginPanel + "/btn_guest");
            Assert.True(Game.InHall());
            GameNativeProxy proxy = GameNativeProxy.CreateGameProxy(GameNativeProxy.Mode.OFF_LINE);
            try
            {
                Assert.True(LocalGameServer.IsRunning);
                Assert.Equal(GameNativeProxy.Mode.OFF_LINE, proxy.ServerMode);
                Received got = new Received(proxy);
                proxy.ConnectToServer();
                Assert.True(Game.Until(() => proxy.State == GameNativeProxy.ConnState.CONNECTED));
                // The room field is 2, which is the value the enter answer echoes back as "2".
                proxy.SendCmdToServer(CmdType.CMD_CONN, GameApplication.sGameConnKey + "|1|" + GameConfigs.game_id + "|2|1|0");
                // The first deal follows the CONN command after the server's own wait.
                Assert.True(Game.Until(() => got.deals.Count == 1, 5f));
                check(proxy, got, PlayerManager.PlayerInfo.Uid);
            }
            finally
            {
                // The proxy and the local server are stopped even if a check fails, so no server
                // is left running into the next test.
                proxy.Disconnect();
                LocalGameServer.ShutDownServer();
            }
            Assert.False(LocalGameServer.IsRunning);
        }
    }

    static List<int> Cards(object[] deal)
    {
        // deal[1] is a list of hands, and each hand holds "cardIds". The ids of all hands are
        // flattened into one list of ints.
        return ((ArrayList)deal[1]).Cast<Hashtable>().SelectMany(hand => ((ArrayList)hand["cardIds"]).Cast<object>()).Select(System.Convert.ToInt32).ToList();
    }

    [Fact]
    public void AnOfflineRoomAnswersTheEntrySeatsThePlayerAndFourRobotsAndDeals()
    {
        Offline((proxy, got, uid) =>
        {
            Assert.Equal("2", got.enter.Single()[0]);
            Assert.Equal(ConnectResult.ENTER_OK, (ConnectResult)(int)got.enter[0][1]);

            Hashtable room = (Hashtable)got.room.Single()[0], game = (Hashtable)got.room[0][1];
            Assert.Equal(2, GameUtils.GetJsonIntSafely(room, "roomId"));
            Assert.Equal(20, long.Parse(GameUtils.GetJsonStringSafely(room, "baseAnte")));
            Assert.Equal(GameState.GS_WAITFORSTART, (GameState)GameUtils.GetJsonIntSafely(game, "gameState"));

            List<Hashtable> players = ((ArrayList)got.players.Single()[0]).Cast<Hashtable>().ToList();
            Assert.Equal(5, players.Count);
            // Each of the seats 0 to 4 is taken exactly once.
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, players.Select(p => GameUtils.GetJsonIntSafely(p, "pos")).OrderBy(s => s));
            Hashtable me = players.Single(p => GameUtils.GetJsonStringSafely(p, "uid") == uid);
            Assert.Equal(PlayerManager.PlayerInfo.Golds, long.Parse(GameUtils.GetJsonStringSafely(me, "nCoins")));
            Assert.Equal(PlayerManager.PlayerInfo.Username, GameUtils.GetJsonStringSafely(me, "un"));
            foreach (Hashtable robot in players.Where(p => p != me))
            {
                Assert.StartsWith("WTFHole_", GameUtils.GetJsonStringSafely(robot, "un"));
                Assert.InRange(long.Parse(GameUtils.GetJsonStringSafely(robot, "nCoins")), 10000, 90000);
            }

            object[] deal = got.deals[0];
            int banker = (int)deal[0];
            // The banker is always one of the robots' seats, never the player's.
            Assert.Contains(banker, players.Where(p => p != me).Select(p => GameUtils.GetJsonIntSafely(p, "pos")));
            ArrayList hands = (ArrayList)deal[1];
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, hands.Cast<Hashtable>().Select(h => GameUtils.GetJsonIntSafely(h, "seat")).OrderBy(s => s));
            List<int> cards = Cards(deal);
            // Five hands of three cards make 15, and no card appears twice in one deal.
            Assert.Equal(15, cards.Count);
            Assert.Equal(15, cards.Distinct().Count());
            // A card is the quotient by 16 (0 to 3) and the remainder (1 to 13). For example, 45
            // is 2 * 16 + 13.
            Assert.All(cards, c => { Assert.InRange(c / 16, 0, 3); Assert.InRange(c % 16, 1, 13); });
        });
    }

    [Fact]
    public void OfflineDealsComeFromTheWholeDeckAndAnyRobotCanBeBanker()
    {
        Offline((proxy, got, uid) =>
        {
            // The local server deals again, as after its CONN, without the wait before it.
            object server = typeof(LocalGameServer).GetField("_curServer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            MethodInfo startGame = typeof(LocalGameServer).GetMethod("StartGame", BindingFlags.NonPublic | BindingFlags.Instance);
            // 59 more deals plus the first one make 60.
            for (int i = 0; i < 59; i++) startGame.Invoke(server, null);
            Assert.True(Game.Until(() => got.deals.Count == 60, 5f));

            Assert.All(got.deals, deal => Assert.Equal(15, Cards(deal).Distinct().Count()));
            List<int> all = got.deals.SelectMany(Cards).ToList();
            // Across 60 deals, all four quotients and all 13 remainders turn up.
            Assert.Equal(new[] { 0, 1, 2, 3 }, all.Select(c => c / 16).Distinct().OrderBy(s => s));
            Assert.Equal(Enumerable.Range(1, 13), all.Select(c => c % 16).Distinct().OrderBy(r => r));
            // Both deals come from StartGame, so a fixed deal would fail this check.
            Assert.NotEqual(Cards(got.deals[1]), Cards(got.deals[2]));

            int mySeat = ((ArrayList)got.players[0][0]).Cast<Hashtable>().Where(p => GameUtils.GetJsonStringSafely(p, "uid") == uid).Select(p => GameUtils.GetJsonIntSafely(p, "pos")).Single();
            // Over 60 deals, every seat except the player's has been banker, and the player's seat
            // never has.
            Assert.Equal(Enumerable.Range(0, 5).Where(s => s != mySeat), got.deals.Select(d => (int)d[0]).Distinct().OrderBy(s => s));
        });
    }

    [Fact]
    public void AfterAMalformedMessageOneReaderReadsOn()
    {
        Offline((proxy, got, uid) =>
        {
            object server = typeof(LocalGameServer).GetField("_curServer", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            FakePipe.ServerPipe pipe = (FakePipe.ServerPipe)typeof(LocalGameServer).GetField("_server", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server);
            FieldInfo reader = typeof(OfflineGameProxy).GetField("clientThread", BindingFlags.NonPublic | BindingFlags.Instance);
            System.Threading.Thread first = (System.Threading.Thread)reader.GetValue(proxy);
            // These bytes are not a message the proxy can read.
            pipe.Write(System.Text.Encoding.Default.GetBytes("bad"));
            // The proxy replaces its reader thread, and the first one ends.
            Assert.True(Game.Until(() => reader.GetValue(proxy) != first, 5f));
            Assert.True(first.Join(5000));

            typeof(LocalGameServer).GetMethod("StartGame", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(server, null);
            // A second deal arrives, so the new reader reads on.
            Assert.True(Game.Until(() => got.deals.Count == 2, 5f));
        });
    }
}
