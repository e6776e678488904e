using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TableProfileTests : IDisposable
{
    const string P = "UI Root/Camera/Panel/";

    public void Dispose()
    {
        if (GameApplication.sInGameScreen != null) GameApplication.sInGameScreen.Clean();
    }

    [Fact]
    public void TappingAWidgetShowsTheOwnProfileOrTheOpponentsDetailsFromWhichHeIsAddedAsFriend()
    {
        using (StandInServer server = Game.EnterTable(new StandInServerOptions { CountdownSeconds = 30, OtherPlayers = new List<string> { "Asha:20000:7:12" } }))
        {
            string seat = null;
            // Waits for the seat whose player shows 12 charm, which appears only after the
            // user_info reply.
            Assert.True(Game.Until(() => (seat = Enumerable.Range(1, 4).Select(i => "seat" + i).FirstOrDefault(s =>
                Game.Find(P + s) != null && Game.Find(P + s).GetComponent<InGamePlayerWidget>().Player != null
                && Game.Find(P + s).GetComponent<InGamePlayerWidget>().Player.Charms == 12)) != null));   // user_info answered
            PlayerRecord asha = server.Players.All().First(p => p.Nickname == "Asha");

            Game.Run("click " + P + "seat0/avatar");
            Assert.True(Game.Shows(P + "UserInfoPanel(Clone)/btn_close"));
            // Tapping the own avatar opens the own profile, not the opponent view.
            Assert.Equal(string.Format(Localization.Get("user_id"), PlayerManager.PlayerInfo.Uid), Game.Label(P + "UserInfoPanel(Clone)/userId"));
            Game.Run("click " + P + "UserInfoPanel(Clone)/btn_close");
            Assert.True(Game.Until(() => Game.Find(P + "UserInfoPanel(Clone)") == null));

            const string View = P + "EnemyInfoPanel(Clone)/frame/";
            Game.Run("click " + P + seat + "/avatar");
            Assert.True(Game.Shows(View + "addBtn"));
            Assert.Equal("Asha", Game.Label(View + "userName"));
            Assert.Equal(string.Format(Localization.Get("user_charm"), 12), Game.Label(View + "userCharm"));
            Game.Run("click " + View + "addBtn");
            Assert.True(Game.Shows("UI Root/Camera/Toast(Clone)", 15f));
            Assert.Equal(Localization.Get("add_friend_suc"), Game.Label("UI Root/Camera/Toast(Clone)/contentLabel"));
            // The server's record for the own player now lists the opponent as a friend.
            Assert.Contains(asha.Uid, server.Players.All().First(p => !p.Other && p.GameKey != null).Friends);
            Host.Frames(300);   // the toast's time runs out
            Assert.Null(Game.Find("UI Root/Camera/Toast(Clone)"));
        }
    }

    [Fact]
    public void TheMusicAndEffectsButtonsSwitchThemOffAndOnAndTheSettingsKeepIt()
    {
        using (Game.EnterTable(new StandInServerOptions { CountdownSeconds = 30 }))
        {
            // One click on each button turns its volume to 0, and a second click after the lock
            // turns it back to 1.
            Game.Run("click " + P + "btn_music");
            Game.Run("click " + P + "btn_effects");
            Assert.True(Game.Until(() => GameApplication.AudioController.Volumn == 0f && GameConfigs.GameSetting.AudioEffectVolumn == 0f));
            Assert.Equal(0f, GameConfigs.GameSetting.MusicVolumn);   // kept in PlayerPrefs
            Host.Frames(30);   // the buttons' click lock (0.5 s)
            Game.Run("click " + P + "btn_music");
            Game.Run("click " + P + "btn_effects");
            Assert.True(Game.Until(() => GameApplication.AudioController.Volumn == 1f && GameConfigs.GameSetting.AudioEffectVolumn == 1f));
            Assert.Equal(1f, GameConfigs.GameSetting.MusicVolumn);
        }
    }
}
