using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

// The sideshow, all-in and auto-call at the table. The player sits at seat 0 and the server's two players at
// seats 1 and 2, each dealt the hand --hands gives (a trail of kings for the player); turns go 1, 2, 0.
public class SideshowTests : IDisposable
{
    const string P = "UI Root/Camera/Panel/";
    /// <summary>
    /// The names give the order the tests rely on: Kings beats each of the other hands.
    /// </summary>
    const string Kings = "1k2k3k", AceHigh = "112539", AceHigh2 = "31472j", PairOfQueens = "4q1q27", Low = "223549";

    public void Dispose()
    {
        // This setting is global and one test turns it on, so it is reset after every test.
        GameConfigs.GameSetting.GestureComp = false;
        if (GameApplication.sInGameScreen != null) GameApplication.sInGameScreen.Clean();
    }

    static StandInServer Enter(int turnSeconds, params string[] hands)
    {
        // Hands go to seats 0, 1 and 2 in order. The 1000 golds fix the all-in arithmetic.
        return Game.EnterTable(new StandInServerOptions { CountdownSeconds = 2, DealSeconds = 4, TurnSeconds = turnSeconds,
            ResultSeconds = 8, Hands = new List<string>(hands), Golds = 1000 });
    }

    // The first turn: see the cards, then chaal (a seen player's stake is twice the blind).
    static void SeeAndChaal()
    {
        Assert.True(MyTurn());
        Game.Run("click " + P + "btn_see");
        // The seen cards must show and the turn must come back before chaal is clicked.
        Assert.True(Game.Until(() => Game.Find(P + "seat0/cards/checked/c2") != null && MyTurn()));
        Game.Run("click " + P + "OptButtons/btn_chaal");
        // 100 boot plus a seen chaal of 200 makes 300.
        Assert.True(Game.Until(() => Bet(0) == 300));
    }

    static bool Hint(string text, float seconds = 10f)
    {
        return Game.Until(() => Game.Find(P + "Dealer/actionHint/content") != null && Game.Label(P + "Dealer/actionHint/content").Contains(text), seconds);
    }

    static bool Lost(int seat, float seconds = 10f)
    {
        // A lost seat shows a badge whose sprite name starts with bg_card_lost.
        return Game.Until(() => Game.Find(P + "seat" + seat + "/badge") != null
            && Game.Find(P + "seat" + seat + "/badge").GetComponent<UISprite>().spriteName.StartsWith("bg_card_lost"), seconds);
    }

    [Fact]
    public void AnAcceptedSideshowShowsTheVsAnimationAndTheLowerHandLoses()
    {
        using (Enter(30, Kings, AceHigh, PairOfQueens))
        {
            SeeAndChaal();
            Assert.True(MyTurn());
            Assert.Equal("SIDE SHOW", Game.Label(P + "OptButtons/btn_show/Label"));
            Game.Run("click " + P + "OptButtons/btn_show");
            Assert.True(Game.Until(() => Game.Find(P + "Dealer/compare") != null));
            Assert.True(Lost(2));
            Assert.False(Lost(0, 0f));
        }
    }

    [Fact]
    public void ARefusedSideshowAskedByADoubleTapOnTheOpponentShowsTheRefusalHint()
    {
        // Gestures are on, so a double tap on a seat asks that player for a sideshow.
        GameConfigs.GameSetting.GestureComp = true;
        using (Enter(30, Kings, AceHigh, AceHigh2))
        {
            SeeAndChaal();
            Assert.True(MyTurn());
            Game.Run("doubletap " + P + "seat2/tap");
            string asked = Game.Label(P + "seat2/name");
            // "[-]" closes the colour markup around the asked player's name in the hint.
            Assert.True(Hint(asked + "[-] refused"));
            Assert.False(Lost(2, 1f));
        }
    }

    [Fact]
    public void AskedForASideshowThePlayerAcceptsAndTheAskerLoses()
    {
        // Seat 1 holds the queens and asks the player. The kings beat them, so the asker loses.
        using (Enter(30, Kings, PairOfQueens, AceHigh))
        {
            SeeAndChaal();
            Assert.True(Game.Shows(P + "requestCompare/btn_ok", 10f));
            Assert.Equal(Game.Label(P + "seat1/name") + "  requested you for sideshow.", Game.Label(P + "requestCompare/DESClabel"));
            Game.Run("click " + P + "requestCompare/btn_ok");
            Assert.True(Game.Until(() => Game.Find(P + "requestCompare") == null));
            Assert.True(Lost(1));
        }
    }

    [Fact]
    public void ASideshowLeftUnansweredIsRefusedWhenItsTimeRunsOut()
    {
        // A 6 second turn lets the request run out unanswered, which counts as a refusal.
        using (Enter(6, Kings, PairOfQueens, AceHigh))
        {
            SeeAndChaal();
            Assert.True(Game.Shows(P + "requestCompare/btn_ok", 10f));
            Assert.True(Hint("refused", 10f));
            Assert.True(Game.Until(() => Game.Find(P + "requestCompare") == null, 5f));
            Assert.False(Lost(1, 1f));
        }
    }

    [Fact]
    public void AllInStakesTheRestOfTheChipsShowsTheBannerAndTheRoundEnds()
    {
        using (StandInServer server = Enter(30, Kings, Low, AceHigh2))
        {
            Assert.True(MyTurn());
            // All-in is not offered on the first turn; it shows after a chaal and a round of
            // turns.
            Assert.Null(Game.Find(P + "OptButtons/btn_allin"));
            Game.Run("click " + P + "OptButtons/btn_chaal");
            Assert.True(Game.Until(() => Game.Find(P + "OptButtons/btn_allin") != null && MyTurn(), 20f));
            Game.Run("click " + P + "OptButtons/btn_allin");
            Assert.True(Game.Until(() => Game.Find(P + "Dealer/allin") != null));
            Assert.True(Game.Until(() => Game.Find(P + "Dealer/winAnim/Win_Num") != null, 15f));
            // 1000 less the boot, a blind chaal and the 800 left; the kings win the pot of 1600
            Assert.Equal(1600, server.Players.All().Single(p => !p.Other).Golds);
        }
    }

    [Fact]
    public void AutoCallCallsEachTurnByItselfUntilTurnedOff()
    {
        using (Enter(30, Low, AceHigh, AceHigh2))
        {
            Assert.True(MyTurn());
            Game.Run("click " + P + "OptButtons/btn_autoCall");
            Assert.True(Game.Until(() => Bet(0) == 200));
            Assert.True(MyTurn());
            // Still blind, each call adds 100: boot 100, then 200, then 300.
            Assert.True(Game.Until(() => Bet(0) == 300, 5f));
            Game.Run("click " + P + "OptButtons/btn_autoCall");
            Assert.True(MyTurn());
            // With auto-call off and a 30 second turn, nothing is staked within 4 seconds.
            Assert.False(Game.Until(() => Bet(0) != 300, 4f));
            Game.Run("click " + P + "OptButtons/btn_chaal");
            Assert.True(Game.Until(() => Bet(0) == 400));
        }
    }
}
