// The stand-in for the game's servers: its small in-memory state, the players and their sessions.
// A player is found by how it logs in (a device id, a Facebook token, an SDK user id); each new one gets a
// new player id, names and a starting purse. Every method may be called from any server thread.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public class PlayerRecord
{
    public const long StartingGolds = 50000;

    public string Uid;
    public string Username;     // account name, also the avatar id
    public string Nickname;     // the name shown in the game
    public string Sex = "m";
    public string Sign = "";    // the profile's signature
    public int ShowType = 0;    // the comparison effect chosen in the profile
    public byte[] Avatar;       // the uploaded avatar picture (PNG); null: the blank one
    public long Golds = StartingGolds;
    public long Stones = 20;
    public long Speakers = 3;
    public int Level = 1;
    public long Exps = 0;
    public long UpExp = 100;
    public int Vip = 0;
    public long VipDeadline = 0; // seconds since 1970
    public int Charms = 0;
    public int Rounds = 0;
    public int Wins = 0;
    public bool IsNew = true;   // until its first login has been answered
    public int RoomType;        // the room (type) of the game port's table the player sits at; 0: none
    public bool Other;          // one of the server's own players, who fill the game port's tables
    public readonly List<string> BugReports = new List<string>();   // sent to the feedback address
    public readonly List<string> Friends = new List<string>();      // the friends' player ids (Social.cs)
    public readonly List<Mail> Mails = new List<Mail>();            // the mailbox (Social.cs)

    // Bonuses: the day of the last daily bonus and free roulette spin, the next level gift, the CD keys used.
    public DateTime DailyBonusDay;
    public DateTime FreeSpinDay;
    public int GiftLevel = Bonuses.GiftStep;
    public bool ShowCDKey;
    public List<string> UsedKeys = new List<string>();

    // Tasks (Tasks.cs): the rewards paid, by task id, and the day the daily tasks count from, with the rounds before it.
    public List<int> TasksPaid = new List<int>();
    public DateTime TaskDay;
    public int TaskRoundsBefore;

    // The keys the game and chat servers are logged in with (game info "pkey" and "shortpkey").
    public string GameKey;
    public string ChatKey;
}

public class PlayerStore
{
    readonly object gate = new object();
    readonly Dictionary<string, PlayerRecord> byLogin = new Dictionary<string, PlayerRecord>();
    readonly Dictionary<string, PlayerRecord> bySession = new Dictionary<string, PlayerRecord>();
    int nextUid = 10001;
    int nextOtherUid = 90001;

    // The player who logs in with loginKey ("device:<id>", "token:<token>", "sdk:<platform>:<user id>"),
    // made on first use: user name namePrefix + id ("guest10001"), nickname as given or else from the prefix
    // ("Guest 10001").
    public PlayerRecord FindOrCreate(string loginKey, string namePrefix, string nickname)
    {
        lock (gate)
        {
            PlayerRecord player;
            if (byLogin.TryGetValue(loginKey, out player)) return player;

            int uid = nextUid++;
            player = new PlayerRecord();
            player.Uid = uid.ToString();
            player.Username = namePrefix + uid;
            player.Nickname = string.IsNullOrEmpty(nickname)
                ? char.ToUpperInvariant(namePrefix[0]) + namePrefix.Substring(1) + " " + uid
                : nickname;
            byLogin.Add(loginKey, player);
            return player;
        }
    }

    // A new session for the player, with new game and chat keys; returns the session key ("sk").
    public string OpenSession(PlayerRecord player)
    {
        lock (gate)
        {
            string session = NewKey();
            bySession[session] = player;
            player.GameKey = NewKey();
            player.ChatKey = NewKey().Substring(0, 16);
            return session;
        }
    }

    // Another player, who has played already: "NICKNAME:GOLDS:WINS:CHARMS[:ROOM]", ROOM the room type he sits in.
    public PlayerRecord AddOther(string description)
    {
        string[] parts = description.Split(':');
        lock (gate)
        {
            var player = new PlayerRecord { Uid = (nextOtherUid++).ToString(), Nickname = parts[0], IsNew = false, Other = true };
            player.Username = "player" + player.Uid;
            player.Golds = long.Parse(parts[1]);
            player.Wins = int.Parse(parts[2]);
            player.Charms = int.Parse(parts[3]);
            if (parts.Length > 4) player.RoomType = int.Parse(parts[4]);
            byLogin.Add("other:" + player.Uid, player);
            return player;
        }
    }

    public List<PlayerRecord> All()
    {
        lock (gate)
        {
            return new List<PlayerRecord>(byLogin.Values);
        }
    }

    // Raised when a player sits down at a table or leaves it, with the room type it sat in before.
    public event Action<PlayerRecord, int> RoomChanged;

    // The game server seats the player in a room (type), or takes him out of it (0).
    public void SetRoom(PlayerRecord player, int roomType)
    {
        int before;
        lock (gate)
        {
            before = player.RoomType;
            player.RoomType = roomType;
        }
        Action<PlayerRecord, int> changed = RoomChanged;
        if (before != roomType && changed != null) changed(player, before);
    }

    public PlayerRecord FindBySession(string session)
    {
        if (string.IsNullOrEmpty(session)) return null;
        lock (gate)
        {
            PlayerRecord player;
            return bySession.TryGetValue(session, out player) ? player : null;
        }
    }

    public PlayerRecord FindByUid(string uid)
    {
        lock (gate)
        {
            foreach (PlayerRecord player in byLogin.Values)
            {
                if (player.Uid == uid) return player;
            }
            return null;
        }
    }

    // For the game and chat servers (later issues): the player whose game key this is.
    public PlayerRecord FindByGameKey(string key)
    {
        if (string.IsNullOrEmpty(key)) return null;
        lock (gate)
        {
            foreach (PlayerRecord player in bySession.Values)
            {
                if (player.GameKey == key) return player;
            }
            return null;
        }
    }

    static string NewKey()
    {
        byte[] bytes = new byte[16];
        using (var random = RandomNumberGenerator.Create())
        {
            random.GetBytes(bytes);
        }
        var hex = new StringBuilder(32);
        foreach (byte b in bytes) hex.Append(b.ToString("x2"));
        return hex.ToString();
    }
}
