using System.Linq;
using UnityEngine;
using Xunit;

public class FriendTests
{
    const string Panel = Game.Hall + "/FriendPanel(Clone)";
    const string Search = Panel + "/searchPage/";
    const string Rows = Panel + "/friendsPage/list/friendsContainer/FriendItem(Clone)";
    const string Detail = Panel + "/friendsPage/friendDetail/";
    const string Alert = "UI Root/Camera/Panel/AlertDialog(Clone)/Dialog/label_msg";

    static StandInServer LogIn()
    {
        PlayerManager.friendList = null;   // kept by the game from the last test's player
        StandInServer server = Game.Start();
        Game.Run("click " + Game.LoginPanel + "/btn_guest");
        Assert.True(Game.InHall());
        return server;
    }

    static PlayerRecord Me(StandInServer server) { return server.Players.FindByUid(PlayerManager.PlayerInfo.Uid); }

    /// <summary>
    /// First throws if no player has that nickname.
    /// </summary>
    static PlayerRecord Other(StandInServer server, string nickname) { return server.Players.All().First(p => p.Nickname == nickname); }

    // The frame is shown (its fade over) before a row or tab is touched.
    static void Open()
    {
        Game.Run("click " + Game.Hall + "/bottomBar/friendPanel");
        Assert.True(Game.Shows(Panel));
        // This condition never holds, so the wait always runs the full half second.
        Game.Until(() => false, 0.5f);
    }

    static void SearchFor(string key)
    {
        Game.Run("click " + Panel + "/tabs/tab_search");
        Assert.True(Game.Shows(Search + "input"));
        Game.Run("type " + Search + "input = " + key);
        Game.Run("click " + Search + "btn_search");
    }

    [Fact]
    public void TheListShowsTheServersFriendsTheFirstSelectedAndAnotherRowsDetailsOnClick()
    {
        using (StandInServer server = LogIn())
        {
            PlayerRecord asha = Other(server, "Asha"), ravi = Other(server, "Ravi");
            ravi.Sign = "Lucky today";
            Me(server).Friends.AddRange(new[] { asha.Uid, ravi.Uid });
            Open();
            // The check waits for a second row, so both friends have loaded.
            Assert.True(Game.Shows(Rows + "#2"));
            Assert.Equal("Asha", Game.Label(Rows + "#1/friendName"));
            // The first row's details show without any click.
            Assert.True(Game.Until(() => Game.Find(Detail + "name") != null && Game.Label(Detail + "name") == "Name: Asha"));

            Game.Run("click " + Rows + "#2");
            Assert.True(Game.Until(() => Game.Label(Detail + "name") == "Name: Ravi"));
            Assert.Equal("ID: " + ravi.Uid, Game.Label(Detail + "id"));
            Assert.Equal("$95,000", Game.Label(Detail + "golds"));
            Assert.Equal("LV.1", Game.Label(Detail + "level"));
            Assert.Equal("Charm: 15", Game.Label(Detail + "charm"));
            Assert.Equal("Lucky today", Game.Label(Detail + "userSignature"));
            Assert.Equal("Win rate: 0.0%", Game.Label(Detail + "winRate"));
        }
    }

    [Fact]
    public void AListThatFailedToLoadIsLoadedWhenTheFrameOpensAndALoadAgainDoesNotRepeatIt()
    {
        using (StandInServer server = LogIn())
        {
            PlayerRecord asha = Other(server, "Asha"), ravi = Other(server, "Ravi");
            Me(server).Friends.AddRange(new[] { asha.Uid, ravi.Uid });
            // the hall's first load of the list gets no answer
            System.Environment.SetEnvironmentVariable("GAME_HTTP_SERVER", "http://127.0.0.1:1");
            Assert.True(Game.Until(() => GameApplication.sHallManager != null && GameApplication.sHallManager.UIIsReady));
            // This gives the failed request time to finish. The list stays unset.
            Game.Until(() => false, 4f);
            Assert.Null(PlayerManager.friendList);
            // The server is restored before the frame opens, so the frame's own load reaches it.
            System.Environment.SetEnvironmentVariable("GAME_HTTP_SERVER", server.HttpUrl);
            Open();
            Assert.True(Game.Shows(Rows + "#2"));

            // The list is loaded again while it is already shown. Reopening must still show two
            // rows, none doubled.
            PlayerManager.LoadFriendList(null);
            Game.Until(() => false, 1f);
            Game.Run("back");
            Assert.True(Game.Until(() => Game.Find(Panel) == null));
            Open();
            Assert.True(Game.Shows(Rows + "#2"));
            Assert.Null(Game.Find(Rows + "#3"));
        }
    }

    [Fact]
    public void ASearchedPlayerAddedJoinsTheFriendsList()
    {
        using (StandInServer server = LogIn())
        {
            // The key below holds '&' and a space, which a query string must escape. The search
            // must still find exactly this one player.
            Other(server, "Meera").Nickname = "Meera & Jo";
            Open();
            Assert.True(Game.Shows(Panel + "/friendsPage/noFriendHint"));
            SearchFor("& Jo");
            Assert.True(Game.Shows(Search + "searchContainer/FriendSearchItem(Clone)"));
            Assert.Equal("Meera & Jo", Game.Label(Search + "searchContainer/FriendSearchItem(Clone)/nickName"));
            Assert.Null(Game.Find(Search + "searchContainer/FriendSearchItem(Clone)#2"));

            Game.Run("click " + Search + "searchContainer/FriendSearchItem(Clone)/addButton");
            // The condition reads the server's record each frame until the add has reached it.
            Assert.True(Game.Until(() => Me(server).Friends.Contains(Other(server, "Meera & Jo").Uid)));
            Game.Run("click " + Panel + "/tabs/tab_friends");
            Assert.True(Game.Shows(Rows));
            Assert.Equal("Meera & Jo", Game.Label(Rows + "/friendName"));
            Assert.Equal("Name: Meera & Jo", Game.Label(Detail + "name"));
        }
    }

    [Fact]
    public void DeletingAFriendRemovesTheRowSelectsTheNextAndLeavesTheServersList()
    {
        using (StandInServer server = LogIn())
        {
            PlayerRecord asha = Other(server, "Asha"), ravi = Other(server, "Ravi");
            Me(server).Friends.AddRange(new[] { asha.Uid, ravi.Uid });
            Open();
            Assert.True(Game.Shows(Rows + "#2"));
            Game.Run("click " + Panel + "/friendsPage/optButtons/btn_delete");
            Assert.True(Game.Until(() => Game.Find(Rows + "#2") == null));
            Assert.Equal("Ravi", Game.Label(Rows + "/friendName"));
            Assert.Equal("Name: Ravi", Game.Label(Detail + "name"));
            // The first row, Asha, was deleted, so only Ravi is left on the server.
            Assert.Equal(new[] { ravi.Uid }, Me(server).Friends);
        }
    }

    [Fact]
    public void AnEmptyOrUnmatchedSearchKeyShowsItsAlert()
    {
        using (LogIn())
        {
            Open();
            SearchFor("");
            Assert.True(Game.Shows(Alert));
            Assert.Equal(Localization.Get("seatch_error_without_key"), Game.Label(Alert));
            Game.Run("click UI Root/Camera/Panel/AlertDialog(Clone)/Dialog/btn_positive");
            Assert.True(Game.Until(() => Game.Find(Alert) == null));

            SearchFor("nobody");
            Assert.True(Game.Shows(Alert));
            Assert.Equal(Localization.Get("friend_no_find"), Game.Label(Alert));
            Assert.Null(Game.Find(Search + "searchContainer/FriendSearchItem(Clone)"));
        }
    }

    // The table opens an opponent's details through UserInfoFrame.ShowEnemyDetail and hands it the seat's player.
    [Fact]
    public void AnOpponentIsAddedAsFriendFromTheEnemyDetailView()
    {
        using (StandInServer server = LogIn())
        {
            PlayerRecord asha = Other(server, "Asha");
            Host.Frames(150);   // the hall has loaded the (empty) friends list
            var opponent = new Player();
            opponent.FromJson(MiniJSON.jsonEncode(new System.Collections.Hashtable { { "uid", asha.Uid }, { "username", asha.Username }, { "nickname", "Asha" }, { "golds", 180000 } }));
            UserInfoFrame frame = UserInfoFrame.ShowEnemyDetail();
            frame.UserInfo = opponent;
            const string View = "UI Root/Camera/Panel/EnemyInfoPanel(Clone)/frame/";
            Assert.True(Game.Shows(View + "addBtn"));
            Assert.Equal("Asha", Game.Label(View + "userName"));

            Me(server).Friends.Add(asha.Uid);   // added meanwhile on another device: the server refuses the request
            Game.Run("click " + View + "addBtn");
            // No toast may appear within 2 s, and the button stays pressable for another try.
            Assert.False(Game.Shows("UI Root/Camera/Toast(Clone)", 2f));
            Assert.True(Game.Enabled(View + "addBtn"));
            Me(server).Friends.Remove(asha.Uid);

            Game.Run("click " + View + "addBtn");
            Assert.True(Game.Shows("UI Root/Camera/Toast(Clone)"));
            Assert.Equal(Localization.Get("add_friend_suc"), Game.Label("UI Root/Camera/Toast(Clone)/contentLabel"));
            // After a success the button is disabled, so the same player cannot be requested
            // twice.
            Assert.False(Game.Find(View + "addBtn").GetComponent<BoxCollider>().enabled);
            Assert.Equal(UIButtonColor.State.Disabled, Game.Find(View + "addBtn").GetComponent<UIButton>().state);
            Assert.Contains(asha.Uid, Me(server).Friends);
            Assert.Contains(PlayerManager.friendList, f => f.Uid == asha.Uid);
            Host.Frames(300);   // the toast's time runs out
            Assert.Null(Game.Find("UI Root/Camera/Toast(Clone)"));
        }
    }
}
