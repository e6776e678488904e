using System;
using UnityEngine;
using Xunit;

/// <summary>The example's scenes run against the stand-in server, in the test process.</summary>
static class Game
{
    public const string LoginPanel = "UI Root/Camera/Panel/LoginPanel";
    public const string Hall = "UI Root/Camera/Panel/Hall";
    const string Table = "UI Root/Camera/Panel/";

    /// <summary>
    /// This runs once, before any other use of Game, so the scenes are registered before any level
    /// loads.
    /// </summary>
    static Game()
    {
        Scenes.Register();
    }

    /// <summary>Starts a server, then the game at its login scene as a player opens it.</summary>
    public static StandInServer Start(StandInServerOptions options = null)
    {
        // A null options argument gives the server its defaults.
        StandInServer server = new StandInServer(options ?? new StandInServerOptions());
        server.Start();
        // The address is set before the login scene loads, so the game's requests go to this
        // server.
        Environment.SetEnvironmentVariable("GAME_HTTP_SERVER", server.HttpUrl);
        GameApplication.sHasCheckVersion = false;
        PlayerManager.Clean();   // a new start: no player, session or friend list of an earlier test's
        Application.LoadLevel("LoginScene");
        Until(() => GameApplication.CurScene == "LoginScene" && LoginManager.intance != null);
        Host.Frames(5);
        return server;
    }

    /// <summary>Runs frames paced to real time, as the example does, until the condition holds or the time runs out.</summary>
    public static bool Until(Func<bool> done, float seconds = 10f)
    {
        // Time is counted in Host.step per frame, not in real time. A 10 s wait at a 5 s step is
        // two frames. With 0 seconds no frame runs, and only the final check is made.
        for (float t = 0; t < seconds; t += Host.step)
        {
            if (done()) return true;
            Program.RunFrame();
        }
        return done();
    }

    /// <summary>A typed command of the example (click, type, back...).</summary>
    public static void Run(string command)
    {
        Commands.Run(command);
    }

    public static GameObject Find(string path)
    {
        return Commands.Find(path);
    }

    public static bool Shows(string path, float seconds = 5f)
    {
        return Until(() => Find(path) != null, seconds);
    }

    public static bool InHall()
    {
        return Until(() => GameApplication.IsInHall && Find(Hall) != null, 30f);   // at times a request of the login is slow to be answered
    }

    /// <summary>As a player goes to a table: a guest login, the daily bonus closed, then room 1's tile.</summary>
    public static void ToRoom()
    {
        Assert.True(Shows(LoginPanel + "/btn_guest"));
        Run("click " + LoginPanel + "/btn_guest");
        Assert.True(InHall());
        Assert.True(Shows(Hall + "/dailyBonus/btn_close"));
        Run("click " + Hall + "/dailyBonus/btn_close");
        Host.Frames(5);
        Run("click " + Hall + "/rooms/tradRoomList/room1");
    }

    /// <summary>Starts a server and the game, then sits at room 1's table.</summary>
    public static StandInServer EnterTable(StandInServerOptions options)
    {
        StandInServer server = Start(options);
        ToRoom();
        Assert.True(AtTable(server, 1));
        return server;
    }

    /// <summary>Whether the table's scene shows, started (a test's Dispose cleans it up), with the player seated by the server at a table of that room.</summary>
    public static bool AtTable(StandInServer server, int room)
    {
        return Until(() => GameApplication.CurScene == "GameScene" && Find("UI Root/Camera/Panel/seat0") != null && GameApplication.sInGameScreen != null
            && server.Players.FindByUid(PlayerManager.PlayerInfo.Uid).RoomType == room, 20f);
    }

    /// <summary>Whether the object shows and may be pressed (its collider enabled).</summary>
    public static bool Enabled(string path)
    {
        GameObject go = Find(path);
        // The object must have a collider; one without it throws here.
        return go != null && go.GetComponent<Collider>().enabled;
    }

    /// <summary>Waits for the player's turn at the table: his ticker runs and chaal may be pressed (0 s: whether it is now).</summary>
    public static bool MyTurn(float seconds = 20f)
    {
        return Until(() => Find(Table + "seat0/ticker") != null && Enabled(Table + "OptButtons/btn_chaal"), seconds);
    }

    /// <summary>The label's text, null when it does not show.</summary>
    public static string Text(string path)
    {
        GameObject go = Find(path);
        return go == null ? null : go.GetComponent<UILabel>().text;
    }

    /// <summary>The stake on a seat's bet ("$ 300"), -1 when none shows.</summary>
    public static long Bet(int seat)
    {
        string bet = Text(Table + "seat" + seat + "/bet/anteCounter");
        // This skips the "$ " prefix and parses the digits that follow. Text of "$ " or shorter
        // means no stake.
        return bet == null || bet.Length < 3 ? -1 : long.Parse(bet.Substring(2));
    }

    public static string Label(string path)
    {
        // Unlike Text, this throws when the object does not show.
        return Find(path).GetComponent<UILabel>().text;
    }
}
