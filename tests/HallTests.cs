using UnityEngine;
using Xunit;

public class HallTests
{
    /// <summary>
    /// Room rows are found by appending a room name such as room1 or room4 to this path.
    /// </summary>
    const string Rooms = Game.Hall + "/rooms/tradRoomList/";

    static void LogIn()
    {
        Game.Run("click " + Game.LoginPanel + "/btn_guest");
        Assert.True(Game.InHall());
        // Ten frames let the hall settle before the tests read its labels.
        Host.Frames(10);
    }

    [Fact]
    public void TheHeaderShowsThePlayerAndTheListShowsEachRoom()
    {
        using (Game.Start())
        {
            LogIn();
            Player player = PlayerManager.PlayerInfo;
            Assert.Equal(player.nickname, Game.Label(Game.Hall + "/header/playerName"));
            Assert.Equal("$50,000", Game.Label(Game.Hall + "/header/playerGolds"));
            Assert.Equal("Lv.1", Game.Label(Game.Hall + "/header/playerLevel"));
            Assert.Null(Game.Find(Game.Hall + "/header/vipIcon"));
            // The avatar texture is set some frames after the hall shows, so this polls rather
            // than checking once.
            Assert.True(Game.Until(() => Game.Find(Game.Hall + "/header/playweAvatar").GetComponent<UITexture>().mainTexture != null));

            Assert.Equal("BOOT VALUE : 100", Game.Label(Rooms + "room1/baseAnte"));
            Assert.Equal("Min 1K", Game.Label(Rooms + "room1/goldsLimit"));
            Assert.Equal("BOOT VALUE : 10000", Game.Label(Rooms + "room4/baseAnte"));
            Assert.Equal("Min 500K", Game.Label(Rooms + "room4/goldsLimit"));
        }
    }

    [Fact]
    public void EnteringARoomOutsideItsGoldLimitsShowsTheLimitAlert()
    {
        const string alert = Game.Hall + "/AlertDialog(Clone)";
        using (Game.Start())
        {
            LogIn();
            // The player holds $50,000 and room4 asks for at least 500K, so entering is refused.
            Game.Run("click " + Rooms + "room4");
            Assert.True(Game.Shows(alert));
            Assert.Equal(Localization.Localize("enter_room_limit"), Game.Label(alert + "/Dialog/label_msg"));
            // These thirty frames let the alert's show animation finish before its button is
            // clicked.
            Host.Frames(30);
            Game.Run("click " + alert + "/Dialog/btn_positive");
            Assert.True(Game.Shows(Game.Hall + "/StorePanel(Clone)"));
            Game.Run("back");
            Assert.True(Game.Until(() => Game.Find(Game.Hall + "/StorePanel(Clone)") == null));

            // 200,000 golds is well above room1's 1K minimum, so this refusal comes from the other
            // bound and has its own message.
            PlayerManager.PlayerInfo.Golds = 200000;
            Game.Run("click " + Rooms + "room1");
            Assert.True(Game.Shows(alert));
            Assert.Equal(Localization.Localize("enter_room_limit3"), Game.Label(alert + "/Dialog/label_msg"));
            Assert.True(GameApplication.IsInHall);
        }
    }

    [Fact]
    public void TheBackKeyInTheHallLogsOutAndCleansTheSession()
    {
        using (Game.Start())
        {
            LogIn();
            Game.Run("back");
            // Logging out is asynchronous, so this waits for both the scene name and the login
            // panel.
            Assert.True(Game.Until(() => GameApplication.CurScene == "LoginScene" && Game.Find(Game.LoginPanel) != null));
            Assert.True(string.IsNullOrEmpty(GameApplication.sGameConnKey));
            Assert.True(string.IsNullOrEmpty(PlayerManager.cachedSession));
        }
    }
}
