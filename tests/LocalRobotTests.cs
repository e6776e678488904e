using System;
using System.Collections;
using UnityEngine;
using Xunit;
using static Game;

public class LocalRobotTests : IDisposable
{
    const string P = "UI Root/Camera/Panel/";

    public void Dispose()
    {
        // The robot is killed here so it cannot act at the next test's table.
        Game.Run("call robot kill");
        if (GameApplication.sInGameScreen != null) GameApplication.sInGameScreen.Clean();
    }

    static Hashtable Turn(int actions)
    {
        return new Hashtable { { "turn", GameApplication.sInGameNotifier.UserMeSeat }, { "actions", actions } };
    }

    [Fact]
    public void TheRobotSeesOrCallsWhenItMayCallFoldsWhenItMayNotAndIsStoppedByKill()
    {
        using (Game.EnterTable(new StandInServerOptions { CountdownSeconds = 2, DealSeconds = 3, TurnSeconds = 12, ResultSeconds = 8 }))
        {

            // told each turn by the table, the robot sees or calls; the server echoes the call to the seat's bet
            Game.Run("call robot");
            // Seat 0's bet rises above 100 only once the robot's see or call has come back from
            // the server.
            Assert.True(Game.Until(() => Bet(0) > 100, 30f));

            // killed, it no longer acts on a turn, nor on one told to it before the kill; created again, with no call allowed it packs
            // (the next turn may wait for a sideshow asked of the player to run out, or for the next round)
            Game.Run("call robot kill");
            Assert.True(MyTurn(60f));
            LocalRobot.CreateRobot();
            LocalRobot.TellRobotAction(Turn(2 | 64));
            LocalRobot.KillRobot();
            // This turn was told to the robot before the kill, so the player's turn must still be
            // open four seconds later.
            Assert.False(Game.Until(() => !MyTurn(0f), 4f));
            LocalRobot.CreateRobot();
            LocalRobot.TellRobotAction(Turn(64));
            Assert.True(Game.Until(() => Text(P + "seat0/action/label") == "PACKED", 10f));
        }
    }
}
