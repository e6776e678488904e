using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

public class SwitchTableTests : IDisposable
{
    const string P = "UI Root/Camera/Panel/";

    public void Dispose()
    {
        if (GameApplication.sInGameScreen != null) GameApplication.sInGameScreen.Clean();
    }

    // The other players the seats show: their uids and names.
    static string[] Others()
    {
        // Seat 0 is the player, so only seats 1 to 4 are read. Each seat gives two entries, uid
        // and name, so 4 entries mean two players.
        return Enumerable.Range(1, 4).Select(i => Game.Find(P + "seat" + i)).Where(s => s != null)
            .SelectMany(s => new[] { s.GetComponent<InGamePlayerWidget>().Player.Uid, Game.Label(P + s.name + "/name") }).ToArray();
    }

    [Fact]
    public void SwitchingTableSeatsThePlayerWithOtherPlayersAndTheRoundGoesOnThere()
    {
        using (StandInServer server = Game.EnterTable(new StandInServerOptions { CountdownSeconds = 2, TurnSeconds = 30 }))
        {
            Assert.True(MyTurn());
            string[] before = Others();
            Assert.Equal(4, before.Length);
            Game.Run("click " + P + "btn_switch");
            // None of the old uids or names remain at the new table.
            Assert.True(Game.Until(() => Others().Length == 4 && !Others().Intersect(before).Any(), 5f));
            Assert.True(MyTurn());
            Assert.Equal("$ 100", Game.Label(P + "seat0/bet/anteCounter"));
            // Separators are removed from the label before it is compared with the server's golds.
            Assert.Equal(server.Players.FindByUid(PlayerManager.PlayerInfo.Uid).Golds, long.Parse(Game.Label(P + "seat0/golds").Replace(",", "")));
        }
    }
}
