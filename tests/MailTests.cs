using System.Linq;
using UnityEngine;
using Xunit;

public class MailTests
{
    const string Box = Game.Hall + "/mailController/mailPanel/";
    const string Rows = Box + "listPage/mailContainer/MailItem(Clone)";
    const string Viewer = Box + "listPage/mailViewer/";
    const string Send = Box + "sendPage/";
    const string Badge = Game.Hall + "/bottomBar/emailPanel/newMailHint";
    const string Alert = "UI Root/Camera/Panel/AlertDialog(Clone)/Dialog/";

    static StandInServer LogIn()
    {
        PlayerManager.friendList = null;   // kept by the game from the last test's player
        StandInServer server = Game.Start();
        Game.Run("click " + Game.LoginPanel + "/btn_guest");
        Assert.True(Game.InHall());
        return server;
    }

    static PlayerRecord Me(StandInServer server) { return server.Players.FindByUid(PlayerManager.PlayerInfo.Uid); }

    static PlayerRecord Other(StandInServer server, string nickname) { return server.Players.All().First(p => p.Nickname == nickname); }

    static void Open()
    {
        Game.Run("click " + Game.Hall + "/bottomBar/emailPanel");
        Assert.True(Game.Shows(Rows));
    }

    static void Read(string row)
    {
        Game.Run("click " + row);
        Assert.True(Game.Shows(Viewer + "mailContent"));
    }

    static void Answer(string button)
    {
        Host.Frames(30);   // the alert's show animation
        Game.Run("click " + Alert + button);
    }

    static void Poll() { Host.Frames(1500); }   // the mail list is asked for every 30 s

    [Fact]
    public void TheBadgeShowsUnreadMailAndReadingItShowsTheMailAndClearsTheBadge()
    {
        using (StandInServer server = LogIn())
        {
            // One poll period has to pass before the badge reflects the unread mail on the server.
            Poll();
            Assert.True(Game.Shows(Badge));
            Open();
            Read(Rows);
            Assert.Equal("System", Game.Label(Viewer + "senderName"));
            Assert.Equal("Welcome to Teen Patti", Game.Label(Viewer + "mailTitle"));
            Assert.Equal("Welcome, " + PlayerManager.PlayerInfo.nickname + "! Here are some golds to start with.", Game.Label(Viewer + "mailContent"));
            Assert.Equal("Attached: 5000 golds", Game.Label(Viewer + "mailGolds"));
            Assert.NotNull(Game.Find(Viewer + "acceptBtn"));
            Assert.Null(Game.Find(Viewer + "replyBtn"));
            // Reading a mail in the viewer marks it read on the server.
            Assert.True(Me(server).Mails.Single().Read);

            Game.Run("click " + Viewer + "btn_back");
            Assert.True(Game.Shows(Rows));
            // The badge clears only after the next poll has fetched the list.
            Poll();
            Assert.True(Game.Until(() => Game.Find(Badge) == null));
            Game.Run("click " + Box + "btn_close");
            Assert.True(Game.Until(() => Game.Find(Box) == null));
            Open();
            // The back key closes the mail box and leaves the player in the hall.
            Game.Run("back");
            Assert.True(Game.Until(() => Game.Find(Box) == null));
            Assert.True(GameApplication.IsInHall);
        }
    }

    [Fact]
    public void UnreadMailComesFirstThenTheNewest()
    {
        using (StandInServer server = LogIn())
        {
            // With the welcome mail marked read, the order shows unread mail before read mail.
            Me(server).Mails.Single().Read = true;
            Social.SendMail(Other(server, "Asha"), Me(server), "First", "one");
            Social.SendMail(Other(server, "Ravi"), Me(server), "Second", "two");
            // Moving the second mail 60 s later makes it strictly the newest, even if both were
            // sent in the same second.
            Me(server).Mails.Last().SendTime += 60;
            Open();
            Assert.True(Game.Shows(Rows + "#3"));
            // The rows are numbered #1 to #3 in the order shown: the two unread mails newest
            // first, then the read welcome mail.
            Assert.Equal(new[] { "Second", "First", "Welcome to Teen Patti" }, Enumerable.Range(1, 3).Select(i => Game.Label(Rows + "#" + i + "/mailTitle")));
        }
    }

    [Fact]
    public void ClaimingTheGoldsPaysOnceAndASecondClaimIsRefused()
    {
        using (StandInServer server = LogIn())
        {
            long golds = Me(server).Golds;
            Open();
            Read(Rows);
            Game.Run("click " + Viewer + "acceptBtn");
            Assert.True(Game.Shows(Alert + "label_msg"));
            Assert.Equal(Localization.Get("email_accept_gold"), Game.Label(Alert + "label_msg"));
            // The server credits exactly WelcomeGolds, one time.
            Assert.Equal(golds + Social.WelcomeGolds, Me(server).Golds);
            // The header shows "$" and the golds with thousands separators, so 55000 shows as
            // "$55,000".
            Assert.True(Game.Until(() => Game.Label(Game.Hall + "/header/playerGolds") == "$" + (golds + Social.WelcomeGolds).ToString("#,###")));
            Answer("btn_positive");
            Assert.True(Game.Until(() => Game.Find(Viewer + "acceptBtn") == null));

            Game.Run("click " + Viewer + "btn_back");
            Assert.True(Game.Until(() => Game.Find(Viewer) == null));
            // Reopening the same mail and claiming again must be refused and leave the server's
            // golds unchanged.
            Read(Rows);
            Game.Run("click " + Viewer + "acceptBtn");
            Assert.True(Game.Until(() => Game.Find(Alert + "label_msg") != null && Game.Label(Alert + "label_msg") == Localization.Get("email_accept_failed1")));
            Assert.Equal(golds + Social.WelcomeGolds, Me(server).Golds);
        }
    }

    [Fact]
    public void AMailIsDeletedFromEditModeAndFromTheViewerThenTheNoMailHintShows()
    {
        using (StandInServer server = LogIn())
        {
            Social.SendMail(Other(server, "Asha"), Me(server), "Hi", "A round tonight?");
            Open();
            Assert.True(Game.Shows(Rows + "#2"));
            // Edit mode shows a delete button on each row.
            Game.Run("click " + Box + "enditObj");
            Assert.True(Game.Shows(Rows + "#1/deleteObj"));
            Game.Run("click " + Rows + "#1/deleteObj");
            // This waits for both the list and the server, so the deletion is known to have
            // reached both.
            Assert.True(Game.Until(() => Game.Find(Rows + "#2") == null && Me(server).Mails.Count == 1));

            Read(Rows);
            Game.Run("click " + Viewer + "btn_delete");
            Assert.True(Game.Until(() => Game.Find(Rows) == null && Me(server).Mails.Count == 0));
            Game.Run("click " + Box + "btn_close");
            Assert.True(Game.Until(() => Game.Find(Box) == null));
            Game.Run("click " + Game.Hall + "/bottomBar/emailPanel");
            Assert.True(Game.Shows(Box + "listPage/noMailHint"));
        }
    }

    [Fact]
    public void AMailIsSentToTheChosenFriendAndAPlayersMailIsRepliedTo()
    {
        using (StandInServer server = LogIn())
        {
            PlayerRecord asha = Other(server, "Asha"), ravi = Other(server, "Ravi");
            Me(server).Friends.AddRange(new[] { asha.Uid, ravi.Uid });
            Social.SendMail(asha, Me(server), "Hi", "A round tonight?");
            // Moving this mail 60 s later places it first, so row #1 is the other player's mail
            // when it is read below.
            Me(server).Mails.Last().SendTime += 60;
            Open();
            Game.Run("click " + Box + "tabs/tab_send");
            Assert.True(Game.Until(() => Game.Find(Send + "receiverInfo/toName") != null && Game.Label(Send + "receiverInfo/toName") == "Asha"));
            Game.Run("click " + Send + "receiverInfo");
            Assert.True(Game.Shows(Send + "receiverChooser/receiverList/MailSenderItem(Clone)#2"));
            // The second row of the chooser picks the second friend.
            Game.Run("click " + Send + "receiverChooser/receiverList/MailSenderItem(Clone)#2");
            Assert.True(Game.Until(() => Game.Label(Send + "receiverInfo/toName") == "Ravi"));
            Game.Run("type " + Send + "title = Hello");
            Game.Run("type " + Send + "content = See you at the table");
            Game.Run("click " + Send + "sendBtn");
            Assert.True(Game.Shows(Alert + "label_msg"));
            Assert.Equal(Localization.Get("mail_send_suc"), Game.Label(Alert + "label_msg"));
            Mail sent = ravi.Mails.Single();
            // The server stores the title, the content and the player's uid as the sender.
            Assert.Equal(new[] { "Hello", "See you at the table", PlayerManager.PlayerInfo.Uid }, new[] { sent.Title, sent.Content, sent.From.Uid });
            Answer("btn_positive");
            // Confirming the sent alert clears both input fields.
            Assert.True(Game.Until(() => Game.Find(Send + "title").GetComponent<UIInput>().value == "" && Game.Find(Send + "content").GetComponent<UIInput>().value == ""));

            Game.Run("click " + Box + "tabs/tab_mails");
            Assert.True(Game.Shows(Rows));
            Read(Rows + "#1");
            Assert.Equal("Asha", Game.Label(Viewer + "senderName"));
            // Reply opens the send page addressed to the sender of the mail.
            Game.Run("click " + Viewer + "replyBtn");
            Assert.True(Game.Shows(Send + "receiverInfo/toName"));
            Assert.Equal("Asha", Game.Label(Send + "receiverInfo/toName"));
        }
    }

    [Fact]
    public void AnEmptyTitleSendsNothingAnEmptyContentAsksFirstAndAFailedSendIsNotReportedSent()
    {
        using (StandInServer server = LogIn())
        {
            PlayerRecord asha = Other(server, "Asha");
            Me(server).Friends.Add(asha.Uid);
            Open();
            Game.Run("click " + Box + "tabs/tab_send");
            Assert.True(Game.Until(() => Game.Find(Send + "receiverInfo/toName") != null && Game.Label(Send + "receiverInfo/toName") == "Asha"));
            Game.Run("type " + Send + "content = No title");
            Game.Run("click " + Send + "sendBtn");
            // A mail with no title sends nothing and only shows a toast.
            Assert.True(Game.Shows("UI Root/Camera/Toast(Clone)"));
            Assert.Equal(Localization.Get("mail_send_failed_without_title"), Game.Label("UI Root/Camera/Toast(Clone)/contentLabel"));
            Host.Frames(500);   // the toast's time runs out
            Assert.Null(Game.Find("UI Root/Camera/Toast(Clone)"));

            Game.Run("type " + Send + "title = No content");
            Game.Run("type " + Send + "content = ");
            Game.Run("click " + Send + "sendBtn");
            Assert.True(Game.Shows(Alert + "label_msg"));
            Assert.Equal(Localization.Get("mail_send_hint_without_content"), Game.Label(Alert + "label_msg"));
            // The negative answer declines to send a mail with no content.
            Answer("btn_negative");
            // This only runs frames for one second, so a send, if one were made, would have
            // arrived before the check.
            Game.Until(() => false, 1f);
            Assert.Empty(asha.Mails);

            server.Stop();   // a send that gets no answer is not reported as sent
            bool? sent = null;
            // SendMail is called directly so its result callback can be read while the server is
            // stopped.
            Game.Find(Game.Hall + "/mailController").GetComponent<MailController>().SendMail(asha.Uid, "Hi", "Again", result => sent = result);
            Assert.True(Game.Until(() => sent != null));
            Assert.False(sent.Value);
        }
    }
}
