using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RoomAndRankingTests : IDisposable
{
    // the table's tests end at the table: leave it, as the table tests do
    public void Dispose()
    {
        if (GameApplication.sInGameScreen != null) GameApplication.sInGameScreen.Clean();
    }

    const string Rooms = Game.Hall + "/rooms/";
    const string Ranking = Game.Hall + "/RankingPanel(Clone)/";
    const string Loading = "Loading Root/Camera/Panel/Loading";

    static void LogIn()
    {
        Game.Run("click " + Game.LoginPanel + "/btn_guest");
        Assert.True(Game.InHall());
        Host.Frames(10);
    }

    static string Label(Transform item, string child)
    {
        return item.FindChild(child).GetComponent<UILabel>().text;
    }

    [Fact]
    public void TheRankingTabsShowTheServersPlayersAndAnEmptyBoardShowsTheHint()
    {
        var options = new StandInServerOptions { OtherPlayers = new List<string> { "Asha:180000:25:0", "Ravi:95000:12:0" } };
        using (Game.Start(options))
        {
            LogIn();
            // the boards are kept for the program's life: load this server's, as the loading screen does
            Hashtable before = RankingFrame.RankingData;
            int answers = 0;
            RankingFrame.LoadRankingData(null);
            RankingFrame.LoadRankingData(() => answers++);   // asked again before the answer: one request, one answer
            Assert.True(Game.Until(() => RankingFrame.RankingData != before));
            // A further second of frames leaves time for a second answer to arrive.
            Game.Until(() => false, 1f);
            Assert.Equal(1, answers);

            Game.Run("click " + Game.Hall + "/bottomBar/rankingList");
            Assert.True(Game.Shows(Ranking + "goldsRanking/RankingItem(Clone)(Clone)"));
            Transform golds = Game.Find(Ranking + "goldsRanking").transform;
            // The server has only the two other players, so the gold board has two items.
            Assert.Equal(2, golds.childCount);
            Assert.Equal("Asha", Label(golds.GetChild(0), "nickname"));
            Assert.Equal("Golds: $130,000", Label(golds.GetChild(0), "record"));
            // Avatars load after the labels, so the test waits for the texture.
            Assert.True(Game.Until(() => golds.GetChild(1).FindChild("avatar").GetComponent<UITexture>().mainTexture != null));

            Game.Run("click " + Ranking + "tabSelector/tab_wins");
            Assert.True(Game.Shows(Ranking + "winsRanking"));
            Transform wins = Game.Find(Ranking + "winsRanking").transform;
            Assert.Equal("Ravi", Label(wins.GetChild(1), "nickname"));
            Assert.Equal("Wins: 12", Label(wins.GetChild(1), "record"));
            // The hint shows only on a board with no items.
            Assert.Null(Game.Find(Ranking + "noDataHint"));

            Game.Run("click " + Ranking + "tabSelector/tab_charm");
            Assert.True(Game.Shows(Ranking + "noDataHint"));
            Assert.Equal(0, Game.Find(Ranking + "charmRanking").transform.childCount);
            RankingFrame.RankingData["winner_gold_list"] = new ArrayList();   // opened again on an empty gold board, it shows the hint
            // Closed at once, so the next click builds the panel from the changed data.
            Game.Find(Ranking).GetComponent<RankingFrame>().CloseImmediately();
            Game.Run("click " + Game.Hall + "/bottomBar/rankingList");
            Assert.True(Game.Shows(Ranking + "noDataHint"));
        }
    }

    [Fact]
    public void QuickStartLoadsTheTableForTheFirstRoomTheGoldsFit()
    {
        using (StandInServer server = Game.Start(new StandInServerOptions { Golds = 200000 }))
        {
            LogIn();
            // With no stored room record, the room follows from the golds alone.
            PlayerPrefs.DeleteKey("room_record");
            Game.Run("click " + Game.Hall + "/bottomBar/startGame");
            Assert.True(Game.Shows(Loading));
            Assert.True(Game.AtTable(server, 2));   // above room 1's upper limit
        }
    }

    [Fact]
    public void QuickStartWithGoldsForNoRoomShowsTheLimitAlert()
    {
        const string alert = Game.Hall + "/AlertDialog(Clone)";
        using (Game.Start(new StandInServerOptions { Golds = 500 }))
        {
            LogIn();
            Game.Run("click " + Game.Hall + "/bottomBar/startGame");
            // 500 golds fit no room, so the alert shows and no loading screen opens.
            Assert.True(Game.Shows(alert));
            Assert.Equal(Localization.Get("enter_room_limit2"), Game.Label(alert + "/Dialog/label_msg"));
            Assert.Null(Game.Find(Loading));
        }
    }

    [Fact]
    public void TheRoomSelectorSwitchesViewsAndItsFastStartLoadsRoomOne()
    {
        using (StandInServer server = Game.Start())
        {
            LogIn();
            Game.Run("click " + Rooms + "roomSelector/recommended");
            // GameObject.Find sees only active objects, so null means the other view is gone or
            // hidden.
            Assert.True(Game.Until(() => Game.Find(Rooms + "tradRoomContent") == null));
            Assert.NotNull(Game.Find(Rooms + "recrRoomContent"));

            Game.Run("click " + Rooms + "roomSelector/traditional");
            Assert.True(Game.Until(() => Game.Find(Rooms + "recrRoomContent") == null));
            Assert.NotNull(Game.Find(Rooms + "tradRoomContent"));

            Game.Run("click " + Rooms + "roomSelector/recommended");
            Assert.True(Game.Until(() => Game.Find(Rooms + "tradRoomContent") == null));
            Game.Run("click " + Rooms + "recrRoomContent/fastStart");
            Assert.True(Game.Shows(Loading));
            // The recommended view's fast start enters room 1.
            Assert.True(Game.AtTable(server, 1));
        }
    }
}
