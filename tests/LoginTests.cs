using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LoginTests
{
    [Fact]
    public void StartingShowsTheVersionBuildsTheApplicationAndPlaysTheLoginMusic()
    {
        using (Game.Start())
        {
            // The label joins "Version" and the version with no space between them.
            Assert.Equal("Version" + GameConfigs.version, Game.Label(Game.LoginPanel + "/versionInfo"));
            Assert.NotNull(GameApplication.sMonoApplication);
            Assert.NotNull(GameApplication.AudioController);
            Assert.NotNull(GameApplication.sRoomData);
            Assert.NotNull(GameApplication.sGameProxy as SocketGameProxy);
            AudioSource music = GameApplication.AudioController.GetComponent<AudioSource>();
            Assert.True(music.isPlaying);
            Assert.Equal("Main_Bg", music.clip.name);
            // With no newer version on the server, the update panel never appears.
            Assert.False(Game.Shows("UI Root/Camera/Panel/CheckVerPanel(Clone)", 1f));
            GameApplication.AudioController.Stop();
            // Music stopped by hand must start again from this call on the same source.
            GameApplication.AudioController.PlayerMainBgAudio();
            Assert.True(music.isPlaying);
        }
    }

    [Fact]
    public void ANewerVersionOffersAnUpdateThatLaterClosesAndAForcedOneQuits()
    {
        const string panel = "UI Root/Camera/Panel/CheckVerPanel(Clone)";
        using (Game.Start(new StandInServerOptions { LatestVersion = "1.3.0" }))
        {
            Assert.True(Game.Shows(panel));
            Assert.Equal("ver 1.3.0", Game.Label(panel + "/newVersion"));
            Game.Run("click " + panel + "/btn_later");
            // "Later" on an optional update closes the panel and does not quit.
            Assert.True(Game.Until(() => Game.Find(panel) == null));
            Assert.False(Host.quit);
        }
        using (Game.Start(new StandInServerOptions { LatestVersion = "1.3.0", ForceUpdate = true }))
        {
            Assert.True(Game.Shows(panel));
            // When the update is forced, "later" leads to an alert instead of closing the panel.
            Game.Run("click " + panel + "/btn_later");
            Assert.True(Game.Shows("UI Root/Camera/Panel/AlertDialog(Clone)"));
            Host.Frames(30);
            Game.Run("click UI Root/Camera/Panel/AlertDialog(Clone)/Dialog/btn_positive");
            Assert.True(Game.Until(() => Host.quit));
            // the program would end here: the next test starts it again
            Host.quit = false;
            MonoApplication.IsApplicationRunning = true;
        }
    }

    [Fact]
    public void TheGuestButtonLogsInToTheHall()
    {
        using (Game.Start())
        {
            Game.Run("click " + Game.LoginPanel + "/btn_guest");
            Assert.True(Game.InHall());
            Assert.False(string.IsNullOrEmpty(PlayerManager.cachedSession));
        }
    }

    [Fact]
    public void TheSdkButtonSignsInOnTheDeviceThenLogsInToTheHall()
    {
        using (Game.Start())
        {
            Game.Run("click " + Game.LoginPanel + "/btn_sdk");
            Assert.True(Game.InHall());
            Assert.Equal(LoginManager.LoginType.LOGIN_PLATFORM, GameApplication.loginType);
        }
    }

    [Fact]
    public void AFacebookTokenFromNativeCodeLogsInToTheHall()
    {
        using (Game.Start())
        {
            // This delivers the login message the way native code would, with status 1 and a
            // token.
            Game.Find(Game.LoginPanel).SendMessage("handleLogin", "{\"status\":1,\"token\":\"fb-token-7\"}");
            Assert.True(Game.InHall());
        }
    }

    [Fact]
    public void AFailedLoginClosesTheProgressAndLetsThePlayerTryAgain()
    {
        using (StandInServer server = Game.Start())
        {
            // The HTTP server now points at a port where nothing listens, so the guest login
            // fails.
            System.Environment.SetEnvironmentVariable("GAME_HTTP_SERVER", "http://127.0.0.1:1");
            Game.Run("click " + Game.LoginPanel + "/btn_guest");
            Assert.True(Game.Shows(Game.LoginPanel + "/loginProgress"));
            // After the failure the progress dialog must close while the game stays on the login
            // scene.
            Assert.True(Game.Until(() => Game.Find(Game.LoginPanel + "/loginProgress") == null));
            Assert.Equal("LoginScene", GameApplication.CurScene);

            // With the real server back, the same button has to work again.
            System.Environment.SetEnvironmentVariable("GAME_HTTP_SERVER", server.HttpUrl);
            Game.Run("click " + Game.LoginPanel + "/btn_guest");
            Assert.True(Game.InHall());
        }
    }

    [Fact]
    public void AFailedGameInfoClosesTheProgressAndLetsThePlayerTryAgain()
    {
        using (StandInServer server = Game.Start())
        {
            Game.Run("click " + Game.LoginPanel + "/btn_guest");
            Assert.True(Game.Shows(Game.LoginPanel + "/loginProgress"));
            // no frame runs until the server has answered the login: its answer then asks a server that is not there
            Assert.True(System.Threading.SpinWait.SpinUntil(() => server.Players.All().Exists(p => !p.Other && p.GameKey != null), 10000));
            // The address is swapped only after the login answer, so the failing request is the
            // one for game info.
            System.Environment.SetEnvironmentVariable("GAME_HTTP_SERVER", "http://127.0.0.1:1");
            Assert.True(Game.Until(() => Game.Find(Game.LoginPanel + "/loginProgress") == null));
            Assert.Equal("LoginScene", GameApplication.CurScene);

            System.Environment.SetEnvironmentVariable("GAME_HTTP_SERVER", server.HttpUrl);
            Game.Run("click " + Game.LoginPanel + "/btn_guest");
            Assert.True(Game.InHall());
        }
    }

    [Fact]
    public void CancellingFromTheProgressDialogStopsTheLogin()
    {
        using (Game.Start())
        {
            Game.Run("click " + Game.LoginPanel + "/btn_guest");
            // Two frames let the progress dialog appear before its cancel button is clicked.
            Host.Frames(2);
            Game.Run("click " + Game.LoginPanel + "/loginProgress/btn_cancel");
            Host.Frames(2);
            Assert.False(Game.Until(() => GameApplication.IsInHall, 3f));
            Assert.Equal("LoginScene", GameApplication.CurScene);
        }
    }

    [Fact]
    public void ALockedAccountShowsTheNoticeWhoseHelpButtonOpensTheHelpPage()
    {
        string opened = null;
        // The test keeps the host's URL handler and restores it in finally, even when an assert
        // fails, so later tests see the original.
        System.Action<string> openURL = Host.onOpenURL;
        Host.onOpenURL = url => opened = url;
        try
        {
            // This locks the account name that the guest login uses here.
            using (Game.Start(new StandInServerOptions { LockedAccounts = new List<string> { "guest10001" } }))
            {
                Game.Run("click " + Game.LoginPanel + "/btn_guest");
                Assert.True(Game.Shows("UI Root/Camera/Panel/AlertDialog(Clone)"));
                Host.Frames(30);
                Game.Run("click UI Root/Camera/Panel/AlertDialog(Clone)/Dialog/btn_positive");
                Assert.True(Game.Until(() => opened != null));
                Assert.StartsWith("http://www.helpcenter.example/mobile/help?", opened);
                Assert.False(Game.Until(() => GameApplication.IsInHall, 2f));
            }
        }
        finally
        {
            Host.onOpenURL = openURL;
        }
    }

    [Fact]
    public void TheTestLoginFormWantsBothFieldsThenSavesAndPrefillsTheAccount()
    {
        using (Game.Start())
        {
            const string form = Game.LoginPanel + "/Login4Test(Clone)";
            // Deleting the saved session makes the first form open empty.
            PlayerPrefs.DeleteKey("alpha_test_login_session");
            UIFrame.ShowFrame(Res.Prefabs.LOGIN_FOR_ALPHA_TEST, Game.Find(Game.LoginPanel).transform, UIFrame.ShowStyle.STYLE_NONE);
            Host.Frames(2);
            // The form checks its fields in order: the username first, then the password, with one
            // hint per click.
            Game.Run("click " + form + "/loginBtn");
            Host.Frames(3);
            Assert.Equal("用户名不能为空", Game.Label(form + "/LoginHint"));
            Game.Run("type " + form + "/username = tester");
            Game.Run("click " + form + "/loginBtn");
            Host.Frames(3);
            Assert.Equal("您还尚未输入密码", Game.Label(form + "/LoginHint"));
            Game.Run("type " + form + "/password = secret");
            Game.Run("click " + form + "/loginBtn");
            Assert.True(Game.Until(() => Game.Find(form) == null));
            // The saved session has to hold the account name.
            Assert.Contains("tester", PlayerPrefs.GetString("alpha_test_login_session"));

            UIFrame.ShowFrame(Res.Prefabs.LOGIN_FOR_ALPHA_TEST, Game.Find(Game.LoginPanel).transform, UIFrame.ShowStyle.STYLE_NONE);
            Host.Frames(2);
            // The second form fills both fields from the session saved above.
            Game.Run("click " + form + "/username");
            Host.Frames(3);
            Assert.Equal("tester", Game.Find(form + "/username").GetComponent<UIInput>().value);
            Assert.Equal("secret", Game.Find(form + "/password").GetComponent<UIInput>().value);
        }
    }

    [Fact]
    public void TheBackKeyAsksBeforeLeavingAndCancelKeepsTheGameRunning()
    {
        using (Game.Start())
        {
            Game.Run("back");
            Assert.True(Game.Shows(Game.LoginPanel + "/AlertDialog(Clone)"));
            Assert.Equal(Localization.Get("exit_game_confirm"), Game.Label(Game.LoginPanel + "/AlertDialog(Clone)/Dialog/label_msg"));
            Host.Frames(30);
            // Closing the dialog this way leaves the game running and on the login scene.
            Game.Run("click " + Game.LoginPanel + "/AlertDialog(Clone)/Dialog/btn_positive");
            Assert.True(Game.Until(() => Game.Find(Game.LoginPanel + "/AlertDialog(Clone)") == null));
            Host.Frames(10);
            Assert.False(Host.quit);
            Assert.Equal("LoginScene", GameApplication.CurScene);
        }
    }

    [Fact]
    public void TheDevicePriceListFillsThePayInfos()
    {
        using (Game.Start())
        {
            // Clearing first means that a non-zero count can only come from loadAppPayInfoList.
            LoginManager.payinfos.Clear();
            LoginManager.intance.loadAppPayInfoList();
            Assert.True(Game.Until(() => LoginManager.payinfos.Count > 0));
            foreach (LoginManager.LocalPayInfo info in LoginManager.payinfos.Values)
            {
                Assert.False(string.IsNullOrEmpty(info.productid));
                Assert.False(string.IsNullOrEmpty(info.price));
            }
        }
    }

    [Fact]
    public void ReLoadPkeyRefreshesTheGameConnectionKey()
    {
        using (Game.Start())
        {
            Game.Run("click " + Game.LoginPanel + "/btn_guest");
            Assert.True(Game.InHall());
            string key = GameApplication.sGameConnKey;
            Assert.False(string.IsNullOrEmpty(key));
            // ReLoadPkey has to replace the stale key with the same key the login gave.
            GameApplication.sGameConnKey = "stale";
            LoginManager.intance.ReLoadPkey();
            Assert.True(Game.Until(() => GameApplication.sGameConnKey != "stale"));
            Assert.Equal(key, GameApplication.sGameConnKey);
        }
    }
}
