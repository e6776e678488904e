using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TableFrameTests : IDisposable
{
    /// <summary>
    /// Every seat widget lies under this panel, so paths are built by appending the seat or control
    /// name.
    /// </summary>
    const string P = "UI Root/Camera/Panel/";
    const string Toast = "UI Root/Camera/Toast(Clone)/contentLabel";

    public void Dispose()
    {
        // Leaves the table after each test so its events and socket do not carry into the next
        // test.
        if (GameApplication.sInGameScreen != null) GameApplication.sInGameScreen.Clean();
    }

    static StandInServer Enter(StandInServerOptions options = null)
    {
        // The short countdown and deal let the round start within a few seconds.
        return Game.EnterTable(options ?? new StandInServerOptions { CountdownSeconds = 2, DealSeconds = 4 });
    }

    // The first other seat whose player's nickname is given (any other player for null).
    static string Seat(string nickname = null)
    {
        string seat = null;
        // Retries until one of seats 1 to 4 has a player (and the given nickname, if one was
        // passed), because the widgets fill in only after entry.
        Game.Until(() => (seat = Enumerable.Range(1, 4).Select(i => "seat" + i).FirstOrDefault(s =>
        {
            GameObject go = Game.Find(P + s);
            InGameNotifier.InGamePlayerInfo p = go == null ? null : go.GetComponent<InGamePlayerWidget>().Player;
            return p != null && (nickname == null || p.nickname == nickname);
        })) != null);
        return seat;
    }

    [Fact]
    public void APropFromTheFanPlaysFromTheSenderAndCostsHimWhileTheReceiversCharmChanges()
    {
        using (StandInServer server = Enter())
        {
            string seat = Seat();
            // The starting 50,000 less the 100 boot shows the round has begun before the prop is
            // sent.
            Assert.True(Game.Until(() => PlayerManager.PlayerInfo.Golds == 49900));
            InGameNotifier.InGamePlayerInfo to = Game.Find(P + seat).GetComponent<InGamePlayerWidget>().Player;
            // Read before sending, so the server side's change can be measured.
            int charms = server.Players.FindByUid(to.Uid).Charms;
            Game.Run("click " + P + seat + "/prop");
            Assert.True(Game.Shows(P + seat + "/prop/flower"));
            // Frames pass between opening the prop menu and tapping the flower.
            Host.Frames(40);
            Game.Run("click " + P + seat + "/prop/flower");
            Assert.True(Game.Until(() => Game.Find(P + "propAnim") != null));
            Assert.StartsWith("flower_", Game.Find(P + "propAnim").GetComponent<UISprite>().spriteName);
            // A flower costs the sender 200 (49,900 to 49,700), and the seat label must show the
            // same amount with its grouping comma.
            Assert.True(Game.Until(() => PlayerManager.PlayerInfo.Golds == 49700 && Game.Label(P + "seat0/golds") == "49,700"));
            Assert.Equal(charms + 2, server.Players.FindByUid(to.Uid).Charms);
            // Both the server record and the client widget must show the same +2 charm.
            Assert.Equal(to.Charms, charms + 2);
        }
    }

    [Fact]
    public void APropToAPlayerAtTheRoomsLowMarkShowsTheToastAndSendsNothing()
    {
        using (StandInServer server = Enter(new StandInServerOptions { CountdownSeconds = 2, DealSeconds = 4, OtherPlayers = new System.Collections.Generic.List<string> { "Low:1000:0:0" } }))
        {
            string seat = Seat("Low");
            Game.Run("click " + P + seat + "/prop");
            Assert.True(Game.Shows(P + seat + "/prop/flower"));
            Host.Frames(40);
            Game.Run("click " + P + seat + "/prop/flower");
            Assert.True(Game.Shows(Toast));
            Assert.Equal(Localization.Get("prop_send_limit_1"), Game.Label(Toast));
            Host.Frames(20);
            // The refused prop never reached the server, so the receiver keeps a charm of 0.
            Assert.Equal(0, server.Players.All().First(p => p.Nickname == "Low").Charms);
            // the toast (4 s, then a 5 s fade) goes before the next test: it holds the loaded Toast prefab
            Assert.True(Game.Until(() => Game.Find("UI Root/Camera/Toast(Clone)") == null, 12f));
        }
    }
}
