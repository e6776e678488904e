using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The last-round button at the table: each player's hand of the round before, the winner's row marked.
public class LastRoundTests : IDisposable
{
    const string P = "UI Root/Camera/Panel/";
    const string Rows = P + "Dealer/pokerRecorder/rows/";

    public void Dispose()
    {
        // This closes any table left open so the next test starts without one.
        if (GameApplication.sInGameScreen != null) GameApplication.sInGameScreen.Clean();
    }

    static string Sprite(string path)
    {
        return Game.Find(path).GetComponent<UISprite>().spriteName;
    }

    [Fact]
    public void TheLastRoundButtonShowsEachHandAndMarksTheWinner()
    {
        // Turns go 1, 2, 0: seat 1 (ace high) calls, seat 2 (low) packs, the player packs his kings: seat 1 wins.
        using (Game.EnterTable(new StandInServerOptions { CountdownSeconds = 2, DealSeconds = 3, TurnSeconds = 30, ResultSeconds = 8,
            Hands = new List<string> { "1k2k3k", "112539", "223549" } }))
        {
            // This waits for the player's own turn: the ticker is on seat0 and the pack button is
            // clickable.
            Assert.True(Game.Until(() => Game.Find(P + "seat0/ticker") != null && Game.Find(P + "OptButtons/btn_pack").GetComponent<Collider>().enabled, 20f));
            Game.Run("click " + P + "OptButtons/btn_pack");
            Assert.True(Game.Until(() => Game.Find(P + "Dealer/winAnim/Win_Num") != null, 20f));
            Game.Run("click " + P + "btn_lastRound");
            // There are three players, so the rows run from r0 to r2 and there is no r3.
            Assert.True(Game.Shows(Rows + "r2"));
            Assert.Null(Game.Find(Rows + "r3"));
            // Row r0 belongs to the player, because its name matches seat0.
            Assert.Equal(Game.Label(P + "seat0/name"), Game.Label(Rows + "r0/Name"));
            Assert.Equal("gt_1k", Sprite(Rows + "r0/PokerType/c0"));
            Assert.Equal("bg_poker_type", Sprite(Rows + "r0"));
            Assert.Equal(Game.Label(P + "seat1/name"), Game.Label(Rows + "r1/Name"));
            // Only the winner's row gets the win background; the others keep bg_poker_type.
            Assert.Equal("bg_poker_recorde_win", Sprite(Rows + "r1"));
            Assert.Equal("bg_poker_type", Sprite(Rows + "r2"));
        }
    }
}
