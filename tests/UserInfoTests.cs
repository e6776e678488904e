using System.Net;
using UnityEngine;
using Xunit;

public class UserInfoTests
{
    const string Profile = Game.Hall + "/UserInfoPanel(Clone)/";
    const string Chooser = Profile + "avatarUploader/";
    const string Header = Game.Hall + "/header/";

    static StandInServer OpenProfile(StandInServerOptions options = null)
    {
        if (PlayerManager.PlayerInfo != null) PlayerManager.PlayerInfo.cachedAvatar = null;   // kept by the game from the last test's player
        StandInServer server = Game.Start(options);
        Game.Run("click " + Game.LoginPanel + "/btn_guest");
        Assert.True(Game.InHall());
        // the profile shows the avatar the hall has downloaded by then (the server's blank 64x64 one; until then a placeholder)
        Assert.True(Game.Until(() => Texture(Header + "playweAvatar") == "64x64"));
        Game.Run("click " + Game.Hall + "/bottomBar/userInfo");
        Assert.True(Game.Shows(Profile + "btn_close"));
        Host.Frames(5);
        return server;
    }

    static void Click(string path)
    {
        Game.Run("click " + path);
        // Two frames let the click's handler run before the next check.
        Host.Frames(2);
    }

    static PlayerRecord Me(StandInServer server)
    {
        return server.Players.FindByUid(PlayerManager.PlayerInfo.Uid);
    }

    static string Texture(string path)
    {
        Texture texture = Game.Find(path).GetComponent<UITexture>().mainTexture;
        // The size is written as width x height, e.g. "64x64".
        return texture.width + "x" + texture.height;
    }

    [Fact]
    public void TheProfileShowsThePlayerAsTheServerHoldsHim()
    {
        using (StandInServer server = OpenProfile(new StandInServerOptions { Stars = 35, Golds = 123456, Level = 4 }))
        {
            PlayerRecord me = Me(server);
            Assert.Equal(me.Nickname, Game.Label(Profile + "nameInput/userName"));
            Assert.Equal("ID: " + me.Uid, Game.Label(Profile + "userId"));
            // 123456 is shown with a dollar sign and grouping as "$123,456".
            Assert.Equal("$123,456", Game.Label(Profile + "userGolds"));
            Assert.Equal("35", Game.Label(Profile + "userStarMoney"));
            Assert.Equal("LV.4", Game.Label(Profile + "userLevel"));
            Assert.Equal("0", Game.Label(Profile + "userExp"));
            Assert.Equal("/100", Game.Label(Profile + "upgradeExp"));
            Assert.Equal("Charm: 0", Game.Label(Profile + "userCharm"));
            Assert.Equal("VIP0", Game.Label(Profile + "vip/vipLevel"));
            Assert.Equal("Win rate: 0.0%", Game.Label(Profile + "winRate"));
            Assert.True(Game.Find(Profile + "sex/male").GetComponent<UIToggle>().value);
            Assert.NotNull(Game.Find(Profile + "signInput/userSignHint"));
        }
    }

    [Fact]
    public void ProfileChangesAreSavedOnClosing()
    {
        using (StandInServer server = OpenProfile())
        {
            Game.Run("type " + Profile + "nameInput = Aces & eights");
            Click(Profile + "sex/female");
            // Focusing the signature field removes its hint before typing.
            Click(Profile + "signInput");
            Assert.Null(Game.Find(Profile + "signInput/userSignHint"));
            Game.Run("type " + Profile + "signInput = Lucky & seven");
            Click(Profile + "effects/effect2");
            Click(Profile + "btn_close");
            Assert.True(Game.Until(() => Game.Label(Header + "playerName") == "Aces & eights"));

            PlayerRecord me = Me(server);
            // The name, sex, signature and chosen effect (effect2 gives a show type of 2) reach
            // the server only on closing.
            Assert.Equal(new object[] { "Aces & eights", "f", "Lucky & seven", 2 }, new object[] { me.Nickname, me.Sex, me.Sign, me.ShowType });
            string mini = new WebClient().DownloadString(server.HttpUrl + "/request.php?ac=param_mini&sk=" + PlayerManager.cachedSession);
            Assert.Contains("\"nickname\":\"Aces &amp; eights\"", mini);   // in XML
            Assert.Contains("\"sign\":\"Lucky &amp; seven\"", mini);

            // The panel closes after saving; it is reopened to check that the values it loads
            // match.
            Assert.True(Game.Until(() => Game.Find(Profile + "btn_close") == null));
            Game.Run("click " + Game.Hall + "/bottomBar/userInfo");
            Assert.True(Game.Shows(Profile + "btn_close"));
            Host.Frames(5);
            Assert.Equal("Aces & eights", Game.Label(Profile + "nameInput/userName"));
            Assert.True(Game.Find(Profile + "sex/female").GetComponent<UIToggle>().value);
            Assert.Equal("Lucky & seven", Game.Label(Profile + "signInput/userSignature"));
            Assert.NotNull(Game.Find(Profile + "effects/effect2/tick"));
        }
    }

    [Fact]
    public void ANameAnotherPlayerHasShowsTheErrorAndKeepsTheOldName()
    {
        using (StandInServer server = OpenProfile())
        {
            string old = Me(server).Nickname;
            Game.Run("type " + Profile + "nameInput = Asha");
            Click(Profile + "btn_close");
            Assert.True(Game.Shows("UI Root/Camera/Panel/ChangeNameError(Clone)/btn_ok"));
            // The server refuses the taken name, so the client returns to the old one.
            Assert.True(Game.Until(() => PlayerManager.PlayerInfo.nickname == old));
            Assert.Equal(old, Me(server).Nickname);
            Assert.Equal(old, Game.Label(Header + "playerName"));
            Host.Frames(30);
            Click("UI Root/Camera/Panel/ChangeNameError(Clone)/btn_ok");
            Assert.True(Game.Until(() => Game.Find("UI Root/Camera/Panel/ChangeNameError(Clone)") == null));
        }
    }

    [Fact]
    public void APresetOrThePhotoBecomesTheAvatarAndCancelLeavesIt()
    {
        using (StandInServer server = OpenProfile())
        {
            Click(Profile + "avatarChangebtn");
            Click(Chooser + "avatar1");
            Assert.NotNull(Game.Find(Chooser + "avatar1/selectionIndicator"));
            Click(Chooser + "btn_cancel");
            Assert.Null(Game.Find(Chooser + "btn_cancel"));
            // Cancel keeps the server's 64x64 avatar and sends nothing to the server.
            Assert.Equal("64x64", Texture(Profile + "userAvatar"));
            Assert.Null(Me(server).Avatar);

            Click(Profile + "avatarChangebtn");
            Click(Chooser + "avatar1");
            Click(Chooser + "avatar2");
            Assert.NotNull(Game.Find(Chooser + "avatar2/selectionIndicator"));
            Click(Chooser + "btn_ok");
            Assert.True(Game.Until(() => Game.Find(Chooser + "btn_ok") == null));
            // The chosen preset is a 2x2 texture, shown both in the profile and in the header.
            Assert.Equal("2x2", Texture(Profile + "userAvatar"));
            Assert.Equal("2x2", Texture(Header + "playweAvatar"));
            byte[] served = new WebClient().DownloadData(server.HttpUrl + "/main/avataragent.php?id=" + PlayerManager.PlayerInfo.Username);
            // The avatar agent serves the same bytes the server stored.
            Assert.Equal(Me(server).Avatar, served);

            Click(Profile + "avatarChangebtn");
            Click(Chooser + "btn_photo");
            // The photo upload gives a 48x48 avatar.
            Assert.True(Game.Until(() => Texture(Header + "playweAvatar") == "48x48"));
            Assert.Equal("48x48", Texture(Profile + "userAvatar"));

            // With the server stopped, the next photo upload fails and raises the alert.
            server.Stop();
            Click(Profile + "avatarChangebtn");
            Click(Chooser + "btn_photo");
            Assert.True(Game.Shows("UI Root/Camera/Panel/AlertDialog(Clone)"));
            Assert.Equal("Upload Failed", Game.Label("UI Root/Camera/Panel/AlertDialog(Clone)/Dialog/label_msg"));
        }
    }
}
