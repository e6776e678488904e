// The stand-in for the game's servers: the hall's bonuses, each answer a JSON text computed from the player's
// state, which it changes:
//   /main/daily.php?ac=config            "DailyLogin": islogin (daily bonus claimed today), turn_plate (free spin used today)
//   /main/daily.php?ac=getbonus          the daily bonus, once a day (twice as much for a VIP)
//   /main/daily.php?ac=turnplate         the free roulette spin, once a day
//   /request.php?ac=turnPlate&stones=N   a paid spin: N stars for N times the prize
//   /request.php?ac=level_bonus&level=L  the level gift of level L, once the player has reached it; a gift every 5 levels
//   /activity/exchange/index.php?ac=exchange&code=K   a CD key, once a player
// "ret" 0 is success; 1 not allowed (already claimed, too few stars, level not reached, unknown key); 2 key used.
using System;
using System.Collections.Generic;
using System.Globalization;

public static class Bonuses
{
    public const long DailyGolds = 2000;
    public const int GiftStep = 5;

    // The prize of each roulette index ("num", 0..15), all different.
    public static readonly long[] RoulettePrizes = { 100, 200, 300, 500, 800, 1000, 1200, 1500, 2000, 2500, 3000, 4000, 5000, 6000, 8000, 10000 };

    public static readonly Dictionary<string, long> CdKeys = new Dictionary<string, long>
    {
        { "WELCOME", 5000 }, { "TEENPATTI", 10000 }, { "LUCKY7", 7777 },
    };

    static readonly Random random = new Random();

    public static string DailyConfig(PlayerRecord player)
    {
        return Json.Object("DailyLogin", new Json.Raw(Json.Object(
            "islogin", player.DailyBonusDay == DateTime.Today ? 1 : 0,
            "turn_plate", player.FreeSpinDay == DateTime.Today ? 1 : 0)));
    }

    public static string DailyBonus(PlayerRecord player)
    {
        if (player.DailyBonusDay == DateTime.Today) return Json.Object("ret", 1);
        player.DailyBonusDay = DateTime.Today;
        long golds = player.Vip > 0 ? 2 * DailyGolds : DailyGolds;
        player.Golds += golds;
        return Json.Object("ret", 0, "golds", golds);
    }

    // stones 0: the free spin.
    public static string Spin(PlayerRecord player, int stones)
    {
        if (stones == 0 && player.FreeSpinDay == DateTime.Today) return Json.Object("ret", 1);
        if (stones < 0 || player.Stones < stones) return Json.Object("ret", 1);
        if (stones == 0) player.FreeSpinDay = DateTime.Today;
        player.Stones -= stones;
        int num;
        lock (random) num = random.Next(RoulettePrizes.Length);
        long golds = RoulettePrizes[num] * Math.Max(stones, 1);
        player.Golds += golds;
        return Json.Object("ret", 0, "golds", golds, "num", num);
    }

    // The next gift ("levelBonus", as PlayerManager.LoadBonusData reads it): its level and what it holds.
    public static string LevelBonus(PlayerRecord player)
    {
        int level = player.GiftLevel;
        return Json.Object(
            "level", level,
            "Show_CDKey", player.ShowCDKey ? 1 : 0,
            "list", new Json.Raw(Json.Array(new[] { Json.Quote(GiftGolds(level).ToString("#,0", CultureInfo.InvariantCulture) + " golds"), Json.Quote(level + " stars") })),
            "desc", "Reach level " + level + " to open this gift.");
    }

    public static string ClaimLevelBonus(PlayerRecord player, string level)
    {
        if (level != player.GiftLevel.ToString(CultureInfo.InvariantCulture) || player.Level < player.GiftLevel) return Json.Object("ret", 1);
        player.Golds += GiftGolds(player.GiftLevel);
        player.Stones += player.GiftLevel;
        player.GiftLevel += GiftStep;
        return Json.Object("ret", 0, "levelBonus", new Json.Raw(LevelBonus(player)));
    }

    static long GiftGolds(int level) { return level * 2000L; }

    public static string ExchangeKey(PlayerRecord player, string code)
    {
        long golds;
        if (code == null || !CdKeys.TryGetValue(code, out golds)) return Json.Object("ret", 1);
        if (player.UsedKeys.Contains(code)) return Json.Object("ret", 2);
        player.UsedKeys.Add(code);
        player.Golds += golds;
        return Json.Object("ret", 0, "golds", golds);
    }
}
