// The stand-in for the game's servers: each player's friends and mailbox, each answer a JSON text computed from
// the players' state, which it changes:
//   /main/friendlist.php?ac=list               the player's friends ("list", nickname as "name")
//   /main/friendlist.php?ac=search&item=KEY    the players whose nickname contains KEY
//   /main/friendlist.php?ac=addfriend&uid=U    U becomes the player's friend ("data": U)
//   /main/friendlist.php?ac=delinfriend&uid=U  U is no longer the player's friend
//   /request.php?ac=mailList                   the player's mails ("maillist")
//   /main/mail.php?ac=read&pid=P               mail P is read ("read": the mail)
//   /main/mail.php?ac=delete&pids=["P",...]    the mails leave the box
//   /main/mail.php?ac=getgolds&pid=P           the golds attached to mail P, once ("usergolds": the player's golds)
//   /main/mail.php?ac=sendout&toid=U&title=T&ps=C   a mail to player U
// "state"/"status" 0 is success; 1 not allowed (unknown player, already a friend or not one, golds already taken).
// A new player finds a welcome mail from the system ("fromid" 0) with golds attached.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

public class Mail
{
    public string Pid;
    public PlayerRecord From;   // null: the system
    public string Title;
    public string Content;
    public long SendTime;       // seconds since 1970
    public long ReadTime;
    public long Golds;
    public bool Read;
    public bool GoldsTaken;
}

public static class Social
{
    public const long WelcomeGolds = 5000;

    static int nextPid = 1;

    static long Now() { return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds; }

    static void Deliver(PlayerRecord to, PlayerRecord from, string title, string content, long golds)
    {
        var mail = new Mail { Pid = Interlocked.Increment(ref nextPid).ToString(), From = from, Title = title, Content = content, SendTime = Now(), Golds = golds };
        lock (to.Mails) to.Mails.Add(mail);
    }

    public static void Welcome(PlayerRecord player)
    {
        Deliver(player, null, "Welcome to Teen Patti", "Welcome, " + player.Nickname + "! Here are some golds to start with.", WelcomeGolds);
    }

    // The fields Player reads, and "name", which the friend list reads as the nickname.
    static string PlayerJson(PlayerRecord player)
    {
        return Json.Object("uid", player.Uid, "username", player.Username, "name", player.Nickname, "nickname", player.Nickname,
            "sex", player.Sex, "golds", player.Golds, "level", player.Level, "charms", player.Charms, "sign", player.Sign,
            "rounds", player.Rounds, "wins", player.Wins);
    }

    public static string FriendList(PlayerRecord player, PlayerStore players)
    {
        return Json.Object("list", new Json.Raw(Json.Array(player.Friends.Select(players.FindByUid).Where(f => f != null).Select(PlayerJson))));
    }

    public static string Search(List<PlayerRecord> all, string key)
    {
        var found = all.Where(p => !string.IsNullOrEmpty(key) && p.Nickname.IndexOf(key, StringComparison.OrdinalIgnoreCase) >= 0);
        return Json.Object("list", new Json.Raw(Json.Array(found.Select(p =>
            Json.Object("uid", p.Uid, "username", p.Username, "nickname", p.Nickname, "gender", p.Sex)))));
    }

    public static string AddFriend(PlayerRecord player, PlayerRecord friend)
    {
        if (friend == null || friend == player || player.Friends.Contains(friend.Uid)) return Json.Object("state", 1);
        player.Friends.Add(friend.Uid);
        return Json.Object("state", 0, "data", new Json.Raw(PlayerJson(friend)));
    }

    public static string DeleteFriend(PlayerRecord player, string uid)
    {
        return Json.Object("state", player.Friends.Remove(uid) ? 0 : 1);
    }

    // The fields MailController.MailBean reads; "state" 0 is unread.
    static string MailJson(Mail mail)
    {
        return Json.Object("pid", mail.Pid, "title", mail.Title, "ps", mail.Content,
            "fromid", mail.From == null ? "0" : mail.From.Uid,
            "username", mail.From == null ? "system" : mail.From.Username,
            "nickname", mail.From == null ? "System" : mail.From.Nickname,
            "gender", mail.From == null ? "m" : mail.From.Sex,
            "sendtime", mail.SendTime, "readtime", mail.ReadTime, "golds", mail.Golds, "state", mail.Read ? 1 : 0);
    }

    static Mail Find(PlayerRecord player, string pid)
    {
        lock (player.Mails) return player.Mails.FirstOrDefault(m => m.Pid == pid);
    }

    public static string MailList(PlayerRecord player)
    {
        lock (player.Mails) return Json.Object("maillist", new Json.Raw(Json.Array(player.Mails.Select(MailJson))));
    }

    public static string ReadMail(PlayerRecord player, string pid)
    {
        Mail mail = Find(player, pid);
        if (mail == null) return Json.Object("status", 1);
        if (!mail.Read) mail.ReadTime = Now();
        mail.Read = true;
        return Json.Object("status", 0, "read", new Json.Raw(MailJson(mail)));
    }

    // pids: a JSON array of mail ids, e.g. ["3","4"].
    public static string DeleteMails(PlayerRecord player, string pids)
    {
        var ids = (pids ?? string.Empty).Trim('[', ']').Split(',').Select(id => id.Trim().Trim('"'));
        int removed;
        lock (player.Mails) removed = player.Mails.RemoveAll(m => ids.Contains(m.Pid));
        return Json.Object("status", removed > 0 ? 0 : 1);
    }

    public static string TakeGolds(PlayerRecord player, string pid)
    {
        Mail mail = Find(player, pid);
        if (mail == null || mail.Golds <= 0 || mail.GoldsTaken) return Json.Object("status", 1);
        mail.GoldsTaken = true;
        player.Golds += mail.Golds;
        return Json.Object("status", 0, "usergolds", player.Golds);
    }

    public static string SendMail(PlayerRecord player, PlayerRecord to, string title, string content)
    {
        if (to == null || string.IsNullOrEmpty(title)) return Json.Object("status", 1);
        Deliver(to, player, title, content ?? string.Empty, 0);
        return Json.Object("status", 0);
    }
}
