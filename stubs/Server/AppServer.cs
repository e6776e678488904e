// The stand-in for the game's servers: the HTTP app server. The game's requests (GETs, and one POSTed form) are
// routed by path and by the "ac" query parameter:
//   /api/version/info                    version check (GameApplication.CheckGameVersion)
//   /facebook/mobile.php                 guest login, Facebook-token login, Google SDK login
//   /request.php (no ac, signed)         other SDK (platform) logins (PlatformTools.PlaceHttpLogin)
//   /request.php?ac=param                game info XML (LoginManager.LoadGameMainModule, ReLoadPkey)
//   /request.php?ac=param_mini           user resync XML (PlayerManager.AsyncUserInfoIfNeed)
//   /main/avataragent.php?id=<username>  avatar picture (the uploaded one, else a blank one)
//   /request.php?ac=user_info&uid=U      player U's profile (InGameNotifier.QueryPlayerDetail, for the table's players)
//   /request.php?ac=modify_user_info     profile changes (UserInfoFrame.OnClose); a nickname another player has is refused
//   /request.php?ac=modify_avatar (POST multipart)   a new avatar picture (AvatarUploader, the device's photo upload)
//   /request.php?ac=getProductList       the store's products (PlatformTools.GetProductList)
//   /mobile/payandroid.php               a paid bill's notice from the device's billing: credits the product
//   /main/daily.php, /request.php?ac=turnPlate|level_bonus, /activity/exchange/index.php   bonuses (Bonuses.cs)
//   /main/activity_rank.php              ranking boards (RankingFrame.LoadRankingData)
//   /mobile/rateapp.php                  the rate code (RateFrame)
//   /mobile/feedback_post (POST form)    a bug report (HelpFrame), kept with the player
//   /main/task.php                       the progress of the player's tasks (Tasks.cs; TaskFrame)
//   /main/friendlist.php, /main/mail.php, /request.php?ac=mailList   friends and mail (Social.cs)
// Anything else is answered 404 and logged; later issues add the rest (user data, mail, friends, ranking,
// bonuses, roulette, tasks, store, feedback) in Route.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

public class AppServer
{
    const string AppUrl = "http://www.game-portal.example/download";

    static readonly byte[] AvatarPng = BlankPng.Create(64, 64);

    readonly StandInServerOptions options;
    readonly PlayerStore players;
    readonly string httpUrl;
    readonly int gamePort;
    readonly int chatPort;

    public AppServer(StandInServerOptions options, PlayerStore players, string httpUrl, int gamePort, int chatPort)
    {
        this.chatPort = chatPort;
        this.options = options;
        this.players = players;
        this.httpUrl = httpUrl;
        this.gamePort = gamePort;
    }

    // An answer: HTTP status, content type and body.
    class Answer
    {
        public int Status = 200;
        public string ContentType;
        public byte[] Body;

        public static Answer Text(int status, string contentType, string text)
        {
            return new Answer { Status = status, ContentType = contentType, Body = Encoding.UTF8.GetBytes(text) };
        }

        public static Answer JsonText(string json) { return Text(200, "application/json; charset=utf-8", json); }
        public static Answer XmlText(string xml) { return Text(200, "text/xml; charset=utf-8", xml); }
        public static Answer Error(int status, string message) { return Text(status, "text/plain; charset=utf-8", message); }
    }

    public void Handle(HttpListenerContext context)
    {
        string rawUrl = context.Request.RawUrl;
        Answer answer;
        try
        {
            int mark = rawUrl.IndexOf('?');
            string path = mark < 0 ? rawUrl : rawUrl.Substring(0, mark);
            Query query = new Query((mark < 0 ? string.Empty : rawUrl.Substring(mark + 1)) + "&" + FormOf(context.Request));
            query.File = FileOf(context.Request);
            answer = Route(path, query) ?? Answer.Error(404, "not found");
        }
        catch (Exception e)
        {
            answer = Answer.Error(500, e.Message);
            Console.WriteLine("[server] " + e);
        }

        Console.WriteLine("[server] " + context.Request.HttpMethod + " " + rawUrl + " -> " + answer.Status);
        try
        {
            HttpListenerResponse response = context.Response;
            response.StatusCode = answer.Status;
            response.ContentType = answer.ContentType;
            response.ContentLength64 = answer.Body.Length;
            response.OutputStream.Write(answer.Body, 0, answer.Body.Length);
            response.Close();
        }
        catch (Exception e)
        {
            Console.WriteLine("[server] answer to " + rawUrl + " not sent: " + e.Message);
        }
    }

    // null: not found.
    Answer Route(string path, Query query)
    {
        switch (path)
        {
            case "/api/version/info":
                return VersionInfo(query);
            case "/facebook/mobile.php":
                return MobileLogin(query);
            case "/request.php":
                switch (query["ac"])
                {
                    case null:
                        return query.Has("ssid") ? SdkLogin(query) : null;
                    case "param":
                        return GameInfoXml(query, false);
                    case "param_mini":
                        return GameInfoXml(query, true);
                    case "getProductList":
                        return ProductList(query);
                    case "turnPlate":
                        return Bonus(query, player => Bonuses.Spin(player, Math.Max(1, Number(query["stones"]))));
                    case "level_bonus":
                        return Bonus(query, player => Bonuses.ClaimLevelBonus(player, query["level"]));
                    case "user_info":
                        return UserInfo(query);
                    case "modify_user_info":
                        return ModifyUserInfo(query);
                    case "modify_avatar":
                        return ModifyAvatar(query);
                    case "mailList":
                        return Bonus(query, Social.MailList);
                    default:
                        return null;
                }
            case "/main/avataragent.php":
                PlayerRecord owner = players.All().Find(player => player.Username == query["id"]);
                return new Answer { ContentType = "image/png", Body = owner != null && owner.Avatar != null ? owner.Avatar : AvatarPng };
            case "/mobile/payandroid.php":
                return PayNotice(query);
            case "/main/daily.php":
                switch (query["ac"])
                {
                    case "config": return Bonus(query, Bonuses.DailyConfig);
                    case "getbonus": return Bonus(query, Bonuses.DailyBonus);
                    case "turnplate": return Bonus(query, player => Bonuses.Spin(player, 0));
                    default: return null;
                }
            case "/activity/exchange/index.php":
                return query["ac"] == "exchange" ? Bonus(query, player => Bonuses.ExchangeKey(player, query["code"])) : null;
            case "/main/activity_rank.php":
                return RankingBoards(query);
            case "/mobile/rateapp.php":
                return RateCode(query);
            case "/mobile/feedback_post":
                return BugReport(query);
            case "/main/task.php":
                return Bonus(query, Tasks.PhpJson);
            case "/main/friendlist.php":
                switch (query["ac"])
                {
                    case "list": return Bonus(query, player => Social.FriendList(player, players));
                    case "search": return Bonus(query, player => Social.Search(players.All(), query["item"]));
                    case "addfriend": return Bonus(query, player => Social.AddFriend(player, players.FindByUid(query["uid"])));
                    case "delinfriend": return Bonus(query, player => Social.DeleteFriend(player, query["uid"]));
                    default: return null;
                }
            case "/main/mail.php":
                switch (query["ac"])
                {
                    case "read": return Bonus(query, player => Social.ReadMail(player, query["pid"]));
                    case "delete": return Bonus(query, player => Social.DeleteMails(player, query["pids"]));
                    case "getgolds": return Bonus(query, player => Social.TakeGolds(player, query["pid"]));
                    case "sendout": return Bonus(query, player => Social.SendMail(player, players.FindByUid(query["toid"]), query["title"], query["ps"]));
                    default: return null;
                }
            default:
                return null;
        }
    }

    // A new version is on offer when LatestVersion differs from the client's "nowver".
    Answer VersionInfo(Query query)
    {
        string latest = options.LatestVersion;
        string current = query["nowver"] ?? string.Empty;
        if (string.IsNullOrEmpty(latest) || latest == current)
        {
            return Answer.JsonText(Json.Object("status", 0));
        }
        return Answer.JsonText(Json.Object(
            "status", 1,
            "newversion", latest,
            "noticetitle", "New version",
            "noticebody", "Version " + latest + " is available.",
            "appurl", AppUrl,
            "mustupdate", options.ForceUpdate ? 1 : 0));
    }

    // /facebook/mobile.php: "platform"="mobile" is a guest, known by its device id; "platform"="facebook" logs
    // in with "access_token" (a Facebook token, or the Google SDK's when "type" is "pf_google").
    Answer MobileLogin(Query query)
    {
        if (!query.SignatureMatches()) return Answer.Error(403, "bad ssid");

        if (query["platform"] == "mobile")
        {
            string deviceId = query["duid"] ?? query["pid"];
            if (string.IsNullOrEmpty(deviceId)) return Answer.Error(400, "no device id");
            PlayerRecord guest = players.FindOrCreate("device:" + deviceId, "guest", null);
            return LoginAnswer(guest, string.Empty, deviceId);
        }

        string token = query["access_token"];
        if (string.IsNullOrEmpty(token)) return Answer.Error(400, "no access token");
        PlayerRecord player = players.FindOrCreate("token:" + token, "player", null);
        return LoginAnswer(player, token, token);
    }

    // /request.php without "ac": an SDK login by the platform's user id.
    Answer SdkLogin(Query query)
    {
        if (!query.SignatureMatches()) return Answer.Error(403, "bad ssid");

        string userId = query["user_id"];
        if (string.IsNullOrEmpty(userId)) return Answer.Error(400, "no user id");
        string userName = query["user_name"];
        PlayerRecord player = players.FindOrCreate("sdk:" + query["platform"] + ":" + userId, "player", userName);
        return LoginAnswer(player, query["token"] ?? string.Empty, userId, userName);
    }

    // The fields PlayerManager.LoadLoginInfo and PlatformTools read, or, for a locked account, the fields
    // LockAccountManager shows ("error" and "action" together mark it).
    Answer LoginAnswer(PlayerRecord player, string accessToken, params string[] loginIds)
    {
        var names = new List<string> { player.Uid, player.Username, player.Nickname };
        names.AddRange(loginIds);
        List<string> locked = options.LockedAccounts ?? new List<string>();
        if (names.Any(name => !string.IsNullOrEmpty(name) && locked.Contains(name)))
        {
            return Answer.JsonText(Json.Object(
                "error", "This account has been locked.",
                "action", "Please contact customer service.",
                "state", "2",
                "nickname", player.Nickname,
                "uid", player.Uid));
        }

        string session = players.OpenSession(player);
        bool isNew = player.IsNew;
        if (isNew)
        {
            player.Golds = options.Golds;
            player.Stones = options.Stars;
            player.Speakers = options.Speakers;
            player.Level = options.Level;
            player.ShowCDKey = options.ShowCDKey;
            Social.Welcome(player);
        }
        player.IsNew = false;
        long expires = (long)(DateTime.UtcNow.AddDays(1) - new DateTime(1970, 1, 1)).TotalSeconds;
        return Answer.JsonText(Json.Object(
            "pid", player.Uid,
            "name", player.Username,
            "sex", player.Sex,
            "golds", player.Golds.ToString(CultureInfo.InvariantCulture),
            "cdnserver", httpUrl,
            "appserver", httpUrl,
            "sessionKey", session,
            "newplayer", isNew ? "1" : "0",
            "param", "/request.php?ac=param&sk=" + session,
            "access_token", accessToken,
            "expires", expires.ToString(CultureInfo.InvariantCulture)));
    }

    Answer GameInfoXml(Query query, bool mini)
    {
        PlayerRecord player = players.FindBySession(query["sk"]);
        if (player == null) return Answer.Error(403, "unknown session");
        return Answer.XmlText(mini ? GameInfo.MiniXml(player, httpUrl) : GameInfo.FullXml(player, httpUrl, gamePort, chatPort, options.MobileNotice));
    }

    // The code the player quotes in a store rating: from the player and the session.
    Answer RateCode(Query query)
    {
        PlayerRecord player = players.FindBySession(query["sk"]);
        if (player == null) return Answer.Error(403, "unknown session");
        return Answer.JsonText(Json.Object("sign", Query.Sha1Hex(player.Uid + ":" + query["sk"]).Substring(0, 8).ToUpperInvariant()));
    }

    // A bug report: kept with the player the form names; "status" 1 when kept.
    Answer BugReport(Query query)
    {
        PlayerRecord player = players.FindByUid(query["uid"]);
        if (player == null) return Answer.JsonText(Json.Object("status", 0, "msg", "Unknown player."));
        lock (player.BugReports) player.BugReports.Add(query["txtText"]);
        return Answer.JsonText(Json.Object("status", 1));
    }

    // Another player's profile, the fields Player reads, to a logged-in player.
    Answer UserInfo(Query query)
    {
        if (players.FindBySession(query["sk"]) == null) return Answer.Error(403, "unknown session");
        PlayerRecord player = players.FindByUid(query["uid"]);
        return player == null ? Answer.Error(404, "unknown player") : Answer.JsonText(GameInfo.UserJson(player, httpUrl));
    }

    // The profile's changes (the session is "sessionKey"): "error" 0, or 1 when the nickname is another player's
    // (then nothing changes).
    Answer ModifyUserInfo(Query query)
    {
        PlayerRecord player = players.FindBySession(query["sessionKey"]);
        if (player == null) return Answer.Error(403, "unknown session");
        string nickname = query["nickname"];
        if (nickname != null && players.All().Exists(other => other != player && other.Nickname == nickname))
            return Answer.JsonText(Json.Object("error", 1));
        if (!string.IsNullOrEmpty(nickname)) player.Nickname = nickname;
        if (query["sex"] == "m" || query["sex"] == "f") player.Sex = query["sex"];
        if (query.Has("sign")) player.Sign = query["sign"];
        if (query.Has("show_type")) player.ShowType = Number(query["show_type"]);
        return Answer.JsonText(Json.Object("error", 0));
    }

    // A new avatar, the PNG file of the POSTed form, kept for the session's player.
    Answer ModifyAvatar(Query query)
    {
        PlayerRecord player = players.FindBySession(query["sessionKey"]);
        if (player == null) return Answer.Error(403, "unknown session");
        if (query.File == null) return Answer.Error(400, "no picture");
        player.Avatar = query.File;
        return Answer.JsonText(Json.Object("status", 0));
    }

    // The first file of a POSTed multipart/form-data body; null when there is none.
    static byte[] FileOf(HttpListenerRequest request)
    {
        string type = request.ContentType ?? string.Empty;
        int at = type.IndexOf("boundary=", StringComparison.Ordinal);
        if (!request.HasEntityBody || !type.StartsWith("multipart/form-data") || at < 0) return null;
        var body = new System.IO.MemoryStream();
        request.InputStream.CopyTo(body);
        byte[] bytes = body.ToArray();
        string text = Encoding.GetEncoding(28591).GetString(bytes);   // one char a byte
        string boundary = "--" + type.Substring(at + 9).Trim('"');
        int file = text.IndexOf("filename=", StringComparison.Ordinal);
        int start = file < 0 ? -1 : text.IndexOf("\r\n\r\n", file, StringComparison.Ordinal);
        int end = start < 0 ? -1 : text.IndexOf("\r\n" + boundary, start, StringComparison.Ordinal);
        if (end < 0) return null;
        return bytes.Skip(start + 4).Take(end - start - 4).ToArray();
    }

    // The fields of a POSTed form (application/x-www-form-urlencoded), as query text.
    static string FormOf(HttpListenerRequest request)
    {
        if (!request.HasEntityBody || request.ContentType != "application/x-www-form-urlencoded") return string.Empty;
        using (var reader = new System.IO.StreamReader(request.InputStream, Encoding.UTF8)) return reader.ReadToEnd();
    }

    Answer ProductList(Query query)
    {
        if (players.FindBySession(query["sk"]) == null) return Answer.Error(403, "unknown session");
        return Answer.JsonText(Products.ListJson());
    }

    // The billing's notice of a paid bill: the player (uid) gets the product (product_id).
    Answer PayNotice(Query query)
    {
        PlayerRecord player = players.FindByUid(query["uid"]);
        Product product = Products.Find(query["product_id"]);
        if (player == null || product == null) return Answer.Error(400, "unknown player or product");
        Products.Credit(player, product);
        return Answer.JsonText(Json.Object("status", 1, "order_id", query["order_id"]));
    }

    // A bonus request's JSON answer for the session's player.
    Answer Bonus(Query query, Func<PlayerRecord, string> answer)
    {
        PlayerRecord player = players.FindBySession(query["sk"]);
        if (player == null) return Answer.Error(403, "unknown session");
        return Answer.JsonText(answer(player));
    }

    static int Number(string text)
    {
        int n;
        return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : 0;
    }

    // The three boards RankingFrame reads, best first: the players' golds won (above the starting golds),
    // rounds won and charms; a player with none is not on that board.
    Answer RankingBoards(Query query)
    {
        if (players.FindBySession(query["sk"]) == null) return Answer.Error(403, "unknown session");
        List<PlayerRecord> all = players.All();
        return Answer.JsonText(Json.Object("result", new Json.Raw(Json.Object(
            "winner_gold_list", new Json.Raw(Board(all, "changes", player => player.Golds - options.Golds)),
            "win_list", new Json.Raw(Board(all, "wins", player => player.Wins)),
            "charms_list", new Json.Raw(Board(all, "charms", player => player.Charms))))));
    }

    static string Board(List<PlayerRecord> all, string key, Func<PlayerRecord, long> value)
    {
        return Json.Array(all.Where(player => value(player) > 0).OrderByDescending(value).Take(10).Select(player =>
            Json.Object("username", player.Username, "nickname", player.Nickname, key, value(player).ToString(CultureInfo.InvariantCulture))));
    }

    // The query's key=value pairs in their order, values decoded ('+' is a space).
    class Query
    {
        readonly List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();

        // The file of a POSTed multipart form, or null.
        public byte[] File;

        public Query(string raw)
        {
            foreach (string part in raw.Split('&'))
            {
                if (part.Length == 0) continue;
                int eq = part.IndexOf('=');
                string key = eq < 0 ? part : part.Substring(0, eq);
                string value = eq < 0 ? string.Empty : part.Substring(eq + 1);
                pairs.Add(new KeyValuePair<string, string>(Decode(key), Decode(value)));
            }
        }

        // The first value of key; null when absent.
        public string this[string key]
        {
            get
            {
                foreach (KeyValuePair<string, string> pair in pairs)
                {
                    if (pair.Key == key) return pair.Value;
                }
                return null;
            }
        }

        public bool Has(string key) { return this[key] != null; }

        // StringTools.EncryptLoginVars: the pairs before "ssid", sorted by key and escaped, joined with '&';
        // "ssid" is the SHA-1 (hex) of that text. Pairs after it (the client's "_nocache") are not signed.
        public bool SignatureMatches()
        {
            int at = pairs.FindIndex(pair => pair.Key == "ssid");
            if (at < 0) return false;
            IEnumerable<string> signed = pairs.Take(at)
                .OrderBy(pair => pair.Key, StringComparer.Ordinal)
                .Select(pair => Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value));
            return Sha1Hex(string.Join("&", signed)) == pairs[at].Value;
        }

        static string Decode(string text)
        {
            return Uri.UnescapeDataString(text.Replace('+', ' '));
        }

        public static string Sha1Hex(string text)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(text));
                var hex = new StringBuilder(hash.Length * 2);
                foreach (byte b in hash) hex.Append(b.ToString("x2"));
                return hex.ToString();
            }
        }
    }
}
