using System;
using System.Collections;
using System.Linq;
using System.Net;
using System.Reflection;
using UnityEngine;
using Xunit;

public class HallFrameTests
{
    const string Bar = Game.Hall + "/bottomBar/";
    const string Alert = "UI Root/Camera/Panel/AlertDialog(Clone)";
    const string Settings = Game.Hall + "/SettingsPanel(Clone)/";
    const string Help = Game.Hall + "/HelpPanel(Clone)/";

    static void LogIn()
    {
        Game.Run("click " + Game.LoginPanel + "/btn_guest");
        Assert.True(Game.InHall());
        Host.Frames(10);
    }

    static string OpenedUrl(string click)
    {
        string opened = null;
        // The host's handler is restored in a finally block, even if the click throws. The result
        // is null if nothing opened within 2 s.
        Action<string> host = Host.onOpenURL;
        Host.onOpenURL = url => opened = url;
        try
        {
            Game.Run("click " + click);
            Game.Until(() => opened != null, 2f);
        }
        finally
        {
            Host.onOpenURL = host;
        }
        return opened;
    }

    [Fact]
    public void SettingsShowThePlayerKeepTheGesturesAndVolumesMuteAndLogOut()
    {
        using (Game.Start())
        {
            LogIn();
            Game.Run("click " + Bar + "setting");
            Assert.True(Game.Shows(Settings + "userId"));
            Assert.Equal(PlayerManager.PlayerInfo.Uid, Game.Label(Settings + "userId"));
            Assert.Equal(PlayerManager.PlayerInfo.nickname, Game.Label(Settings + "userName"));

            Func<bool>[] gestures = { () => GameConfigs.GameSetting.GestureCall, () => GameConfigs.GameSetting.GestureCheck,
                                      () => GameConfigs.GameSetting.GestureFold, () => GameConfigs.GameSetting.GestureComp };
            // The settings are read before the toggles are clicked. Each click must flip its
            // setting.
            bool[] before = gestures.Select(g => g()).ToArray();
            foreach (string toggle in new[] { "gestureCall", "gestureShow", "gestureFold", "gestureComp" })
                Game.Run("click " + Settings + toggle);
            Game.Run("slide " + Settings + "sliderVolumn = 0.4");
            Game.Run("slide " + Settings + "sliderMusic = 0.3");
            Host.Frames(10);

            // Reloading the prefs checks the values that were saved, not just the ones held in
            // memory.
            PlayerPrefs.Reload();
            Assert.Equal(before.Select(on => !on), gestures.Select(g => g()));
            // The slider values are compared to three decimals.
            Assert.Equal(0.4f, GameConfigs.GameSetting.AudioEffectVolumn, 3);
            Assert.Equal(0.3f, GameConfigs.GameSetting.MusicVolumn, 3);

            Game.Run("click " + Settings + "spriteMusic");
            Game.Run("click " + Settings + "spriteVolumn");
            Host.Frames(6);
            Assert.Equal(0f, GameApplication.AudioController.Volumn);
            Assert.Equal(0f, GameConfigs.GameSetting.AudioEffectVolumn);
            Assert.Equal("btn_music_disable", Game.Find(Settings + "spriteMusic").GetComponent<UISprite>().spriteName);
            Game.Run("click " + Settings + "spriteMusic");
            Game.Run("click " + Settings + "spriteVolumn");
            Host.Frames(6);
            // Unmuting gives full volume 1, not the slider values set above.
            Assert.Equal(1f, GameApplication.AudioController.Volumn);
            Assert.Equal(1f, GameConfigs.GameSetting.AudioEffectVolumn);

            Game.Run("click " + Settings + "btn_logout");
            Assert.True(Game.Until(() => GameApplication.CurScene == "LoginScene" && Game.Find(Game.LoginPanel) != null));
        }
    }

    [Fact]
    public void TheVipFrameBuysThroughTheStore()
    {
        using (Game.Start())
        {
            LogIn();
            Game.Run("click " + Bar + "vip");
            Assert.True(Game.Shows(Game.Hall + "/VIPPanel(Clone)"));
            Game.Run("click " + Game.Hall + "/VIPPanel(Clone)/btn_buy");
            Assert.True(Game.Shows("UI Root/Camera/Panel/StorePanel(Clone)"));
            Assert.Null(Game.Find(Game.Hall + "/VIPPanel(Clone)"));
        }
    }

    static string Reels()
    {
        Transform frame = Game.Find(Game.Hall + "/SlotsPanel(Clone)").transform;
        // The string pairs each reel sprite with its y position, so a change in either shows.
        return string.Join(" ", frame.GetComponentsInChildren<UISprite>().Where(s => s.name.StartsWith("sprite_"))
            .Select(s => s.spriteName + "@" + s.transform.localPosition.y));
    }

    [Fact]
    public void TheSlotsReelsRollAndStop()
    {
        using (Game.Start())
        {
            LogIn();
            Game.Run("click " + Bar + "slots");
            Assert.True(Game.Shows(Game.Hall + "/SlotsPanel(Clone)/btn_spin"));
            Host.Frames(2);
            string still = Reels();
            Game.Run("click " + Game.Hall + "/SlotsPanel(Clone)/btn_spin");
            // Half a second into the spin the reels must have moved. After 2 s more they must stay
            // still.
            Game.Until(() => false, 0.5f);
            Assert.NotEqual(still, Reels());
            Game.Until(() => false, 2f);
            string stopped = Reels();
            Host.Frames(10);
            Assert.Equal(stopped, Reels());
        }
    }

    [Fact]
    public void TheRateNoticeOpensTheRateFrameWithTheServersCode()
    {
        using (StandInServer server = Game.Start(new StandInServerOptions { MobileNotice = "RateStar" }))
        {
            LogIn();
            const string rate = "UI Root/RatePanel(Clone)/";
            Assert.True(Game.Shows(rate + "rateCode"));
            // The test asks the server directly with the game's session. The code shown must be
            // among the quoted values of its answer.
            string answer = new WebClient().DownloadString(server.HttpUrl + "/mobile/rateapp.php?sk=" + PlayerManager.cachedSession);
            // The check polls frames, since the label may be filled after the frame shows.
            Assert.True(Game.Until(() => answer.Contains("\"" + Game.Label(rate + "rateCode") + "\"")));
            Assert.Equal(GameInfo.RateUrl, OpenedUrl(rate + "btn_rate"));
        }
    }

    [Fact]
    public void ABugReportIsPostedAndTheHelpCentreOpens()
    {
        using (StandInServer server = Game.Start())
        {
            LogIn();
            Game.Run("click " + Bar + "helpPanel");
            Assert.True(Game.Shows(Help + "bugContent"));
            Game.Run("type " + Help + "bugContent = The cards froze.");
            Game.Run("click " + Help + "btn_send");
            Assert.True(Game.Shows(Alert));
            Assert.Equal(Localization.Localize("bug_report_succ"), Game.Label(Alert + "/Dialog/label_msg"));
            Assert.Equal(new[] { "The cards froze." }, server.Players.FindByUid(PlayerManager.PlayerInfo.Uid).BugReports);
            Host.Frames(30);
            Game.Run("click " + Alert + "/Dialog/btn_positive");
            Assert.True(Game.Until(() => Game.Find(Alert) == null));
            // A report that was sent clears the input.
            Assert.Equal("", Game.Find(Help + "bugContent").GetComponent<UIInput>().value);

            string url = OpenedUrl(Help + "btn_help");
            Assert.StartsWith("http://www.feedback-site.example/mobile/help?", url);
            Assert.Contains("uid=" + PlayerManager.PlayerInfo.Uid, url);
        }
    }

    [Fact]
    public void AnEmptyBugReportIsNotSent()
    {
        using (StandInServer server = Game.Start())
        {
            LogIn();
            Game.Run("click " + Bar + "helpPanel");
            Assert.True(Game.Shows(Help + "btn_send"));
            Game.Run("click " + Help + "btn_send");
            Assert.True(Game.Shows(Alert));
            Assert.Equal(Localization.Localize("empty_bug_hint"), Game.Label(Alert + "/Dialog/label_msg"));
            // This gives a request time to reach the server, had one been sent anyway.
            Game.Until(() => false, 0.5f);
            Assert.Empty(server.Players.FindByUid(PlayerManager.PlayerInfo.Uid).BugReports);
        }
    }

    [Fact]
    public void ABugReportWithTheServerStoppedFails()
    {
        using (StandInServer server = Game.Start())
        {
            LogIn();
            Game.Run("click " + Bar + "helpPanel");
            Assert.True(Game.Shows(Help + "bugContent"));
            // The server stops only after the panel has shown, so only the post fails.
            server.Stop();
            Game.Run("type " + Help + "bugContent = The cards froze.");
            Game.Run("click " + Help + "btn_send");
            Assert.True(Game.Shows(Alert));
            Assert.Equal(Localization.Localize("bug_report_failed"), Game.Label(Alert + "/Dialog/label_msg"));
        }
    }

    [Fact]
    public void WithNoTaskTheTaskFrameShowsItsHint()
    {
        using (StandInServer server = Game.Start())
        {
            LogIn();
            Assert.True(Game.Until(() => GameApplication.sHasLoginToChatServer, 20f));
            server.Chat.Stop();   // the task list is answered below, as the chat server would for a player with no task
            // The test waits until the game has noticed the chat server is gone, so no late answer
            // from it can race the one given below.
            Assert.True(Game.Until(() => !GameApplication.sHasLoginToChatServer));
            typeof(TaskFrame).GetField("msTaskList", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);   // none yet, as when the game starts
            Game.Run("click " + Bar + "task");
            Assert.True(Game.Shows(Game.Hall + "/TaskPanel(Clone)"));
            // The frame stays open for a second with no list before the answer comes.
            Game.Until(() => false, 1f);
            TaskFrame.LoadTaskDataAsync(new Hashtable { { "count", 0 } });
            Assert.True(Game.Shows(Game.Hall + "/TaskPanel(Clone)/noTaskHint"));
        }
    }

    [Fact]
    public void TheMatchInfoPanelOpensAndCloses()
    {
        using (Game.Start())
        {
            LogIn();
            Game.Run("click " + Bar + "matchInfo");
            Assert.True(Game.Shows(Game.Hall + "/MatchPanel(Clone)/btn_close"));
            Host.Frames(30);
            Game.Run("click " + Game.Hall + "/MatchPanel(Clone)/btn_close");
            Assert.True(Game.Until(() => Game.Find(Game.Hall + "/MatchPanel(Clone)") == null));
        }
    }
}
