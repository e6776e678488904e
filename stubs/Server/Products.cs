// The stand-in for the game's servers: the store's product table. From it come the product list the store
// shows (request.php?ac=getProductList: the lists "pay" (golds), "star", "diamond" (VIP cards) and "props"
// (speakers), read by PlatformTools.ParseProductList into PayItem) and what a paid product gives the player,
// credited when the device's billing notifies the bill's notify_uri (/mobile/payandroid.php).
using System;
using System.Linq;

public class Product
{
    public string Id;
    public string List;         // "pay", "star", "diamond" or "props"
    public string Name;
    public string Price;        // in dollars
    public long Amount;         // golds, stars, VIP days or speakers
    public string Description;  // for a VIP card, its lines separated by '|'
}

public static class Products
{
    static readonly string[] Lists = { "pay", "star", "diamond", "props" };

    public static readonly Product[] Table =
    {
        new Product { Id = "golds_100k", List = "pay", Name = "100,000 Golds", Price = "0.99", Amount = 100000, Description = "A pile of golds" },
        new Product { Id = "golds_600k", List = "pay", Name = "600,000 Golds", Price = "4.99", Amount = 600000, Description = "A bag of golds" },
        new Product { Id = "stars_10", List = "star", Name = "10 Stars", Price = "0.99", Amount = 10 },
        new Product { Id = "stars_60", List = "star", Name = "60 Stars", Price = "4.99", Amount = 60 },
        new Product { Id = "vip_7", List = "diamond", Name = "VIP Week", Price = "1.99", Amount = 7, Description = "7 days VIP|VIP icon in the hall" },
        new Product { Id = "vip_30", List = "diamond", Name = "VIP Month", Price = "5.99", Amount = 30, Description = "30 days VIP|VIP icon in the hall" },
        new Product { Id = "speakers_5", List = "props", Name = "5 Speakers", Price = "0.99", Amount = 5 },
        new Product { Id = "speakers_30", List = "props", Name = "30 Speakers", Price = "4.99", Amount = 30 },
    };

    // The four lists, each item with the keys PayItem reads; "icon" holds the item's number once for each
    // category's icon digit (golds read icon[0], stars icon[1], VIP cards icon[2]).
    public static string ListJson()
    {
        return Json.Object(Lists.SelectMany(list => new object[]
        {
            list,
            new Json.Raw(Json.Array(Table.Where(p => p.List == list).Select((p, i) => Json.Object(
                "productId", p.Id,
                "name", p.Name,
                "price", p.Price,
                "icon", new string((char)('1' + i), 3),
                "description", p.Description ?? string.Empty)))),
        }).ToArray());
    }

    public static Product Find(string id)
    {
        return Table.FirstOrDefault(p => p.Id == id);
    }

    // Gives the player what the product holds; a VIP card adds its days to the VIP time left.
    public static void Credit(PlayerRecord player, Product product)
    {
        switch (product.List)
        {
            case "pay": player.Golds += product.Amount; break;
            case "star": player.Stones += product.Amount; break;
            case "props": player.Speakers += product.Amount; break;
            case "diamond":
                long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
                player.VipDeadline = Math.Max(player.VipDeadline, now) + product.Amount * 86400;
                player.Vip = Math.Max(player.Vip, 1);
                break;
        }
    }
}
