// The stand-in for the game's servers: the tasks a player is set (TaskFrame), their progress counted from the
// player's state, and their rewards, each paid once. The daily tasks count from the day's start and can be done
// again each day; the system tasks once for good.
using System;
using System.Globalization;
using System.Linq;

public class TaskConfig
{
    public int Id;
    public int Type;            // 1 daily, 2 system
    public int Category;        // where "go" takes the player: 4 the room selector, 220/230/240 room 2/3/4, else the recommended room
    public int RewardType;      // 0 golds, 1 stars
    public int Reward;
    public string Title;
    public string Desc;
    public int Total;
    public Func<PlayerRecord, int> Progress;
}

public static class Tasks
{
    public static readonly TaskConfig[] All =
    {
        new TaskConfig { Id = 1001, Type = 1, Category = 1, Reward = 2000, Title = "Daily login", Desc = "Log in today", Total = 1, Progress = player => 1 },
        new TaskConfig { Id = 1002, Type = 1, Category = 4, Reward = 5000, Title = "Daily rounds", Desc = "Play 5 rounds today", Total = 5, Progress = player => player.Rounds - player.TaskRoundsBefore },
        new TaskConfig { Id = 2001, Type = 2, Category = 220, RewardType = 1, Reward = 5, Title = "Winner", Desc = "Win 3 rounds", Total = 3, Progress = player => player.Wins },
    };

    // 10241: every task with its state (0 to do, 1 done, 2 reward paid) and progress.
    public static string ListJson(PlayerRecord player)
    {
        lock (player)
        {
            NewDay(player);
            return Json.Object("count", All.Length, "task", new Json.Raw(Json.Array(All.Select(task => Json.Object(
                "tid", task.Id, "type", task.Type, "category", task.Category, "btype", task.RewardType, "bvalue", task.Reward,
                "title", task.Title, "desc", task.Desc + ": +" + task.Reward.ToString("#,0", CultureInfo.InvariantCulture) + (task.RewardType == 0 ? " golds" : " stars"), "state", State(player, task), "total", task.Total, "num", Num(player, task))))));
        }
    }

    // main/task.php: each task's progress.
    public static string PhpJson(PlayerRecord player)
    {
        lock (player)
        {
            NewDay(player);
            return Json.Object("ret", 0, "list", new Json.Raw(Json.Array(All.Select(task => Json.Object("tid", task.Id, "num", Num(player, task))))));
        }
    }

    // 10244: "rel" 0 when the done task's reward is paid now, 1 when there is nothing to pay.
    public static string Claim(PlayerRecord player, string id)
    {
        lock (player)
        {
            NewDay(player);
            TaskConfig task = All.FirstOrDefault(t => t.Id.ToString(CultureInfo.InvariantCulture) == id);
            if (task == null) return Json.Object("rel", 1, "tid", 0, "state", 0);
            if (State(player, task) != 1) return Json.Object("rel", 1, "tid", task.Id, "state", State(player, task));
            player.TasksPaid.Add(task.Id);
            if (task.RewardType == 0) player.Golds += task.Reward;
            else player.Stones += task.Reward;
            return Json.Object("rel", 0, "tid", task.Id, "state", 2);
        }
    }

    static int Num(PlayerRecord player, TaskConfig task)
    {
        return Math.Min(task.Progress(player), task.Total);
    }

    static int State(PlayerRecord player, TaskConfig task)
    {
        if (player.TasksPaid.Contains(task.Id)) return 2;
        return task.Progress(player) >= task.Total ? 1 : 0;
    }

    static void NewDay(PlayerRecord player)
    {
        if (player.TaskDay == DateTime.Today) return;
        player.TaskDay = DateTime.Today;
        player.TaskRoundsBefore = player.Rounds;
        player.TasksPaid.RemoveAll(id => All.First(task => task.Id == id).Type == 1);
    }
}
