using System;
using UnityEngine;
using Xunit;
using static Game;

public class TableLifeTests : IDisposable
{
    const string P = "UI Root/Camera/Panel/";

    public void Dispose()
    {
        // Gesture switches are global settings, so they are reset here or they would apply to
        // every later test.
        GameConfigs.GameSetting.GestureCall = GameConfigs.GameSetting.GestureFold = GameConfigs.GameSetting.GestureCheck = false;
        if (GameApplication.sInGameScreen != null) GameApplication.sInGameScreen.Clean();
    }

    static StandInServer Enter(int churn = 0)
    {
        // A churn of 100 is passed to the server options; the default 0 leaves the seats unchanged
        // between rounds.
        return Game.EnterTable(new StandInServerOptions { CountdownSeconds = 2, DealSeconds = 4, TurnSeconds = 30, ResultSeconds = 8, ChurnPercent = churn });
    }

    static float TurnLeft()
    {
        // This reads the remaining time of the turn ticker on the dealer.
        return Game.Find(P + "Dealer").GetComponent<Dealer>().ticker.LeftTime;
    }

    [Fact]
    public void WithGesturesOnADoubleTapSeesASwipeUpCallsAndASwipeDownPacks()
    {
        GameConfigs.GameSetting.GestureCall = GameConfigs.GameSetting.GestureFold = GameConfigs.GameSetting.GestureCheck = true;
        using (Enter())
        {
            Assert.True(MyTurn());
            Game.Run("doubletap " + P + "seat0/tap");
            // The double tap has seen the hand once its third checked card exists.
            Assert.True(Game.Until(() => Game.Find(P + "seat0/cards/checked/c2") != null));
            Assert.True(MyTurn());
            Game.Run("swipe up");
            // Swipe up is a chaal at the seen stake of 200, so the bet rises from the 100 boot to
            // 300.
            Assert.True(Game.Until(() => Bet(0) == 300));
            Assert.True(MyTurn(60f));
            Game.Run("swipe down");
            Assert.True(Game.Until(() => Text(P + "seat0/action/label") == "PACKED"));
        }
    }

    [Fact]
    public void AGestureTurnedOffDoesNothing()
    {
        GameConfigs.GameSetting.GestureFold = true;
        GameConfigs.GameSetting.GestureCall = false;
        using (Enter())
        {
            Assert.True(MyTurn());
            Game.Run("swipe up");
            Host.Frames(50);
            // A zero wait checks that the turn is still ours now, since the disabled swipe-up must
            // not have acted.
            Assert.True(MyTurn(0f));
            // The bet stays at the 100 boot.
            Assert.Equal(100, Bet(0));
        }
    }

    [Fact]
    public void AShortPauseRewindsTheTickerAndALongOneReentersTheTableAsItStands()
    {
        using (Enter())
        {
            Assert.True(MyTurn());
            float left = TurnLeft();
            Game.Run("pause 2");
            Host.Frame();
            // A 2 s pause takes about 2 s off the ticker. The range allows for frame timing.
            Assert.InRange(TurnLeft(), left - 3f, left - 1.5f);
            Assert.Equal("GameScene", GameApplication.CurScene);
            string pot = Text(P + "Dealer/pot/chipsCount");
            Game.Run("pause 6");
            // A 6 s pause reloads the table through the loading screen rather than resuming it.
            Assert.True(Game.Until(() => Game.Find("Loading Root") != null));
            Assert.True(MyTurn());
            // The reloaded table shows the same pot and bet it had before the pause.
            Assert.Equal(pot, Text(P + "Dealer/pot/chipsCount"));
            Assert.Equal(100, Bet(0));
        }
    }

    [Fact]
    public void BetweenRoundsALeavingPlayersSeatEmptiesAndANewPlayerSitsDown()
    {
        using (Enter(churn: 100))
        {
            Assert.True(MyTurn());
            InGamePlayerWidget seat1 = Game.Find(P + "seat1").GetComponent<InGamePlayerWidget>();
            string leaving = seat1.Player.Uid;
            // Before the churn, seat 3 is empty.
            Assert.Null(Game.Find(P + "seat3"));
            Game.Run("click " + P + "OptButtons/btn_pack");
            Assert.True(Game.Until(() => Game.Find(P + "seat3") != null, 60f));
            Assert.True(Game.Until(() => Game.Find(P + "seat1") == null));
            // The widget reference survives the seat's removal, so its cleared player and dead
            // state can still be checked.
            Assert.Null(seat1.Player);
            Assert.False(seat1.IsAlive);
            // The newcomer is a different player from the one who left.
            Assert.NotEqual(leaving, Game.Find(P + "seat3").GetComponent<InGamePlayerWidget>().Player.Uid);
            Assert.NotEqual("", Game.Label(P + "seat3/name"));
            Assert.NotEqual("", Game.Label(P + "seat3/golds"));
            Assert.NotNull(Game.Find(P + "seat3/avatar").GetComponent<UITexture>().mainTexture);
        }
    }
}
