using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TableChatTests : IDisposable
{
    const string P = "UI Root/Camera/Panel/";
    const string Speaker = P + "SpeakerChat/";
    const string Toast = "UI Root/Camera/Toast(Clone)/contentLabel";

    public void Dispose()
    {
        if (GameApplication.sInGameScreen != null) GameApplication.sInGameScreen.Clean();
    }

    static StandInServer Enter(long speakers = 3)
    {
        StandInServer server = Game.Start(new StandInServerOptions { CountdownSeconds = 30, Speakers = speakers });
        Game.Run("click " + Game.LoginPanel + "/btn_guest");
        Assert.True(Game.InHall());
        // The chat server login can take up to 20 seconds.
        Assert.True(Game.Until(() => GameApplication.sHasLoginToChatServer, 20f));
        // The daily bonus dialog is closed before the room list is clicked.
        Assert.True(Game.Shows(Game.Hall + "/dailyBonus/btn_close"));
        Game.Run("click " + Game.Hall + "/dailyBonus/btn_close");
        Host.Frames(5);
        Game.Run("click " + Game.Hall + "/rooms/tradRoomList/room1");
        Assert.True(Game.AtTable(server, 1));
        return server;
    }

    static PlayerRecord Me(StandInServer server)
    {
        // The player at the table is the record that is not another player and holds a game key.
        return server.Players.All().First(p => !p.Other && p.GameKey != null);
    }

    static string Board()
    {
        // The "from" label ends with a colon, as in "Asha K: big pot tonight".
        return Game.Label(P + "Dealer/board/from") + " " + Game.Label(P + "Dealer/board/content");
    }

    [Fact]
    public void AnEmojiPickedInTheChooserPlaysOnTheSendersSeat()
    {
        using (Enter())
        {
            // an expression sent before it plays its own frames, then goes
            Game.Run("click " + P + "btn_emoji");
            Assert.True(Game.Shows(P + "expressions/faces/list/expression_2"));
            Game.Run("click " + P + "expressions/faces/list/expression_2");
            Assert.True(Game.Until(() => Game.Find(P + "seat0/Expression Anim") != null));
            // A face plays frames named from expression_anim_2_.
            Assert.Equal("expression_anim_2_", Game.Find(P + "seat0/Expression Anim").GetComponent<UISpriteAnimation>().namePrefix);
            // The test waits for the face to go, so the next Find sees the emoji's animation.
            Assert.True(Game.Until(() => Game.Find(P + "seat0/Expression Anim") == null));
            Game.Run("click " + P + "btn_emoji");
            Assert.True(Game.Shows(P + "expressions/emojis/list/emoji_2"));
            Game.Run("click " + P + "expressions/emojis/list/emoji_2");
            Assert.True(Game.Until(() => Game.Find(P + "seat0/Expression Anim") != null));
            // emoji_2 plays frames named from "1_".
            Assert.Equal("1_", Game.Find(P + "seat0/Expression Anim").GetComponent<UISpriteAnimation>().namePrefix);
        }
    }

    [Fact]
    public void APhrasePickedInTheChooserShowsInTheSendersBubble()
    {
        using (Enter())
        {
            Game.Run("click " + P + "btn_chat");
            // The phrase list has entries 0 to 7.
            Assert.True(Game.Shows(P + "messages/list/7"));
            Assert.Equal("Hello, everyone!", Game.Label(P + "messages/list/0"));
            Game.Run("click " + P + "messages/list/2");
            Assert.True(Game.Until(() => Game.Find(P + "seat0/chat") != null));
            Assert.Equal("Nice hand!", Game.Label(P + "seat0/chat"));
        }
    }

    [Fact]
    public void ASpeakerMessageCostsASpeakerAndArrivesInTheListAndOnTheBoard()
    {
        using (StandInServer server = Enter())
        {
            Game.Run("click " + P + "btn_speaker");
            Assert.True(Game.Shows(Speaker + "btn_send"));
            Assert.Equal("3", Game.Label(Speaker + "count"));
            // The type command sets the input's text to everything after "= ".
            Game.Run("type " + Speaker + "input = who plays blind?");
            Game.Run("click " + Speaker + "btn_send");
            Assert.True(Game.Until(() => Game.Label(P + "Dealer/board/content") == "who plays blind?"));
            Assert.Equal(Me(server).Nickname + ":", Game.Label(P + "Dealer/board/from"));
            // One speaker is taken both on the server and in the client: 3 becomes 2.
            Assert.Equal(2, Me(server).Speakers);
            Assert.Equal(2, PlayerManager.PlayerInfo.Speakers);
            Game.Run("wait 1");
            Game.Run("click " + P + "btn_speaker");
            Assert.True(Game.Shows(Speaker + "btn_send"));
            Assert.Equal("2", Game.Label(Speaker + "count"));
            Assert.Contains(Me(server).Nickname + ": who plays blind?", Game.Label(Speaker + "list"));
        }
    }

    [Fact]
    public void AnEmptySpeakerTextShowsItsToastAndSendsNothing()
    {
        using (StandInServer server = Enter())
        {
            Game.Run("click " + P + "btn_speaker");
            Assert.True(Game.Shows(Speaker + "btn_send"));
            Game.Run("click " + Speaker + "btn_send");
            Assert.True(Game.Shows(Toast));
            Assert.Equal("Please type a message first.", Game.Label(Toast));
            Host.Frames(10);
            // The empty text cost no speaker, so the count is still 3.
            Assert.Equal(3, Me(server).Speakers);
        }
    }

    [Fact]
    public void WithNoSpeakersLeftTheToastShowsAndNothingIsSent()
    {
        using (StandInServer server = Enter(speakers: 0))
        {
            Game.Run("click " + P + "btn_speaker");
            Assert.True(Game.Shows(Speaker + "btn_send"));
            Game.Run("type " + Speaker + "input = anyone?");
            Game.Run("click " + Speaker + "btn_send");
            Assert.True(Game.Shows(Toast));
            Assert.Equal("You have no speakers left. Buy some in the store.", Game.Label(Toast));
            Host.Frames(10);
            // Nothing reached the board with no speakers left.
            Assert.NotEqual("anyone?", Game.Label(P + "Dealer/board/content"));
        }
    }

    [Fact]
    public void AnotherPlayersSpeakerMessageShowsWithItsDecodedName()
    {
        using (StandInServer server = Enter())
        {
            Game.Run("click " + P + "btn_speaker");
            Assert.True(Game.Shows(Speaker + "btn_send"));
            PlayerRecord other = server.Players.All().First(p => p.Other);
            // The nickname has a space; both the board and the list show it as set.
            other.Nickname = "Asha K";
            server.Chat.Speaker(other, "big pot tonight");
            Assert.True(Game.Until(() => Game.Label(P + "Dealer/board/content") == "big pot tonight"));
            Assert.Equal("Asha K:", Game.Label(P + "Dealer/board/from"));
            Assert.Contains("Asha K: big pot tonight", Game.Label(Speaker + "list"));
        }
    }
}
