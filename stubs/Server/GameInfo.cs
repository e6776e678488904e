// The stand-in for the game's servers: the game info the client loads after login (request.php?ac=param,
// read by LoginManager.LoadGameMainModule and ReLoadPkey) and the user resync (ac=param_mini, read by
// PlayerManager.AsyncUserInfoIfNeed): XML <config><options><item key="...">text</item>...</options></config>,
// most item texts being JSON. Also the rooms on offer, which the game server (later issues) plays by.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

public class RoomConfig
{
    public int RoomType;        // also the room id
    public string Name;
    public long Boot;           // the boot (base ante) of a round
    public long MinGolds;       // golds needed to enter
    public long MaxGolds;       // 0: no upper limit
    public string EntryText;    // the entry condition as the hall shows it
}

public static class GameInfo
{
    public static readonly RoomConfig[] Rooms =
    {
        new RoomConfig { RoomType = 1, Name = "Beginner", Boot = 100, MinGolds = 1000, MaxGolds = 100000, EntryText = "Min 1K" },
        new RoomConfig { RoomType = 2, Name = "Regular", Boot = 500, MinGolds = 10000, MaxGolds = 1000000, EntryText = "Min 10K" },
        new RoomConfig { RoomType = 3, Name = "Pro", Boot = 2000, MinGolds = 50000, MaxGolds = 10000000, EntryText = "Min 50K" },
        new RoomConfig { RoomType = 4, Name = "Royal", Boot = 10000, MinGolds = 500000, MaxGolds = 0, EntryText = "Min 500K" },
    };

    // The rooms holding a competition (the game info's "roomMatch": "1" for those, "0" for the others).
    public static readonly int[] MatchRooms = { 3 };

    // The store page the rate frame opens.
    public const string RateUrl = "http://www.game-portal.example/rate";

    // ac=param: everything the hall needs.
    public static string FullXml(PlayerRecord player, string httpUrl, int gamePort, int chatPort, string mobileNotice)
    {
        return Xml(new[]
        {
            Item("user", UserJson(player, httpUrl)),
            Item("initdata", InitDataJson(player)),
            Item("RoomServices", Json.Array(new[] { Json.Object("host", StandInServer.Host, "port", gamePort.ToString()) })),
            Item("Channels", Json.Array(Rooms.Select(RoomJson))),
            Item("ChatServices", Json.Array(new[] { Json.Object("host", StandInServer.Host, "port", chatPort.ToString()) })),
            Item("pkey", player.GameKey),
            Item("shortpkey", player.ChatKey),
            Item("is_ver", "0"),
            Item("levelBonus", Bonuses.LevelBonus(player)),
            Item("dailyBonus", Json.Object(
                "general", "Log in every day for " + Bonuses.DailyGolds.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture) + " golds",
                "vip", "VIP players get twice as much")),
            Item("rateurl", RateUrl),
            Item("mobile_notice", mobileNotice),
            Item("roomMatch", Json.Object(Rooms.SelectMany(r => new object[] { r.RoomType, MatchRooms.Contains(r.RoomType) ? "1" : "0" }).ToArray())),
        });
    }

    // ac=param_mini: the player, the game key and the speakers.
    public static string MiniXml(PlayerRecord player, string httpUrl)
    {
        return Xml(new[]
        {
            Item("user", UserJson(player, httpUrl)),
            Item("initdata", InitDataJson(player)),
            Item("pkey", player.GameKey),
        });
    }

    // The fields Player reads (Player.cs).
    public static string UserJson(PlayerRecord player, string httpUrl)
    {
        return Json.Object(
            "uid", player.Uid,
            "username", player.Username,
            "nickname", player.Nickname,
            "sex", player.Sex,
            "golds", player.Golds,
            "stones", player.Stones,
            "speakers", player.Speakers,
            "level", player.Level,
            "exps", player.Exps,
            "up_exp", player.UpExp,
            "charms", player.Charms,
            "vip", player.Vip,
            "vip_point", 0,
            "vip_up_point", 100,
            "vipdeadline", player.VipDeadline,
            "avatar", httpUrl + "/main/avataragent.php?id=" + player.Username,
            "sign", player.Sign,
            "show_type", player.ShowType,
            "rounds", player.Rounds,
            "wins", player.Wins,
            "roundwingolds", 0,
            "pumpingrate", 0,
            "Show_CDKey", player.ShowCDKey ? 1 : 0);
    }

    // "amount" items by product id; 16 is the speakers.
    static string InitDataJson(PlayerRecord player)
    {
        return Json.Object("amount", new Json.Raw(Json.Array(new[] { Json.Object("pid", 16, "amount", player.Speakers) })));
    }

    // The fields RoomInfo reads (RoomData.cs); the gold amounts it parses as strings.
    static string RoomJson(RoomConfig room)
    {
        return Json.Object(
            "roomtype", room.RoomType,
            "room_name", room.Name,
            "roomidx", room.RoomType.ToString(),
            "goldslimit", room.MinGolds.ToString(),
            "base", room.EntryText,
            "goldsmax", room.MaxGolds.ToString(),
            "unit", room.Boot.ToString());
    }

    static KeyValuePair<string, string> Item(string key, string text)
    {
        return new KeyValuePair<string, string>(key, text);
    }

    static string Xml(IEnumerable<KeyValuePair<string, string>> items)
    {
        var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false) };
        var buffer = new MemoryStream();
        using (XmlWriter xml = XmlWriter.Create(buffer, settings))
        {
            xml.WriteStartElement("config");
            xml.WriteStartElement("options");
            foreach (KeyValuePair<string, string> item in items)
            {
                xml.WriteStartElement("item");
                xml.WriteAttributeString("key", item.Key);
                xml.WriteString(item.Value ?? string.Empty);
                xml.WriteEndElement();
            }
            xml.WriteEndElement();
            xml.WriteEndElement();
        }
        return new UTF8Encoding(false).GetString(buffer.ToArray());
    }
}
