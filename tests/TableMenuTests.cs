using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TableMenuTests : IDisposable
{
    const string P = "UI Root/Camera/Panel/";

    public void Dispose()
    {
        if (GameApplication.sInGameScreen != null) GameApplication.sInGameScreen.Clean();
    }

    // a long countdown: the player is at the table, not in a round
    static StandInServer Enter()
    {
        return Game.EnterTable(new StandInServerOptions { CountdownSeconds = 30 });
    }

    [Fact]
    public void TheCompetitionRankingAndTheJackpotIntroductionOpenAndClose()
    {
        using (Enter())
        {
            // Each entry holds the button name and the panel it opens, separated by ':'.
            foreach (string frame in new[] { "btn_competition:CompetionRankPanel(Clone)", "btn_jackpot:Jackpot_Intro(Clone)" })
            {
                string[] parts = frame.Split(':');
                Game.Run("click " + P + parts[0]);
                Assert.True(Game.Shows(P + parts[1] + "/btn_close"));
                Game.Run("click " + P + parts[1] + "/btn_close");
                Assert.True(Game.Until(() => Game.Find(P + parts[1]) == null));
            }
            // Closing either panel keeps the player at the table.
            Assert.True(GameApplication.IsInGame);
        }
    }

    [Fact]
    public void TheHandRankingIntroductionSlidesInAndClosesOnATap()
    {
        using (Enter())
        {
            Game.Run("click " + P + "btn_pokerIntro");
            Assert.True(Game.Shows(P + "pokerIntro/pokers/highCard"));
            Assert.Equal("Trail", Game.Label(P + "pokerIntro/pokers/trail"));
            // The tap is made only after the slide-in reaches its end position.
            Assert.True(Game.Until(() => Game.Find(P + "pokerIntro/pokers/highCard").transform.localPosition.x == 100));
            Game.Run("click " + P + "pokerIntro/pokers");
            Assert.True(Game.Until(() => Game.Find(P + "pokerIntro/pokers") == null));
        }
    }

    [Fact]
    public void AnUnpaidPurchaseInTheTablesStoreShowsPayFailedAndTheBackKeyClosesItAtTheTable()
    {
        using (Enter())
        {
            const string Store = P + "StorePanel(Clone)";
            const string Alert = P + "AlertDialog(Clone)/Dialog";
            Game.Run("click " + P + "btn_store");
            Assert.True(Game.Shows(Store + "/jettonCarrier/GoodsItem(Clone)(Clone)/btn_buy"));
            Game.Run("click " + Store + "/jettonCarrier/GoodsItem(Clone)(Clone)/btn_buy");
            Assert.True(Game.Shows(Alert));
            Assert.Equal(Localization.Get("pay_failed"), Game.Label(Alert + "/label_msg"));
            // During the 30 s countdown no boot has been taken, and the failed purchase charges
            // nothing, so the full 50,000 remains.
            Assert.Equal(50000, PlayerManager.PlayerInfo.Golds);
            Game.Run("click " + Alert + "/btn_positive");
            Assert.True(Game.Until(() => Game.Find(Alert) == null));
            // Back closes the store and keeps the player at the table.
            Game.Run("back");
            Assert.True(Game.Until(() => Game.Find(Store) == null));
            Assert.True(GameApplication.IsInGame);
        }
    }

    [Fact]
    public void TheSettingsLogoutLeavesTheTableAndTheServerFreesTheSeat()
    {
        using (StandInServer server = Enter())
        {
            // The own record is the one that is not an other player and holds a game key.
            PlayerRecord me = server.Players.All().First(p => !p.Other && p.GameKey != null);
            // While seated the record's room type is 1; the server resets it to 0 when it frees
            // the seat.
            Assert.Equal(1, me.RoomType);
            Game.Run("click " + P + "btn_setting");
            Assert.True(Game.Shows(P + "SettingsPanel(Clone)/btn_logout"));
            Game.Run("click " + P + "SettingsPanel(Clone)/btn_logout");
            Assert.True(Game.InHall());
            // Logging out also drops the game socket.
            Assert.NotEqual(GameNativeProxy.ConnState.CONNECTED, GameApplication.sGameProxy.State);
            Assert.True(Game.Until(() => me.RoomType == 0));
        }
    }
}
