// The stand-in for the game's servers, as a program:
//   mono Server.exe [--http PORT] [--game PORT] [--chat PORT] [--latest-version VERSION] [--force-update] [--locked NAME]...
//                   [--golds N] [--stars N] [--speakers N] [--level N] [--cdkey] [--players NICKNAME:GOLDS:WINS:CHARMS[:ROOM],...] [--mobile-notice TEXT]
//                   [--countdown S] [--deal-time S] [--turn-time S] [--result-time S] [--refuse-entry CODE] [--game-down] [--churn PERCENT]
// A port of 0 (the default) picks a free one. It prints the ports and runs until it is killed.
using System;
using System.Collections.Generic;
using System.Globalization;

public static class ServerProgram
{
    public static int Main(string[] args)
    {
        StandInServerOptions options;
        try
        {
            options = Parse(args);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e.Message);
            Console.Error.WriteLine("usage: Server.exe [--http PORT] [--game PORT] [--chat PORT] "
                + "[--latest-version VERSION] [--force-update] [--locked NAME]... "
                + "[--golds N] [--stars N] [--speakers N] [--level N] [--cdkey] [--players NICKNAME:GOLDS:WINS:CHARMS[:ROOM],...] [--mobile-notice TEXT] "
                + "[--countdown S] [--deal-time S] [--turn-time S] [--result-time S] [--refuse-entry CODE] [--game-down] [--churn PERCENT]");
            return 2;
        }

        var server = new StandInServer(options);
        try
        {
            server.Start();
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("cannot listen: " + e.Message);
            return 1;
        }
        Console.WriteLine("http " + server.HttpUrl);
        Console.WriteLine("game " + StandInServer.Host + ":" + server.GamePort);
        Console.WriteLine("chat " + StandInServer.Host + ":" + server.ChatPort);
        Console.Out.Flush();

        // runs until the process is stopped
        System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        return 0;
    }

    static StandInServerOptions Parse(string[] args)
    {
        var options = new StandInServerOptions();
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--http": options.HttpPort = Port(args, ++i); break;
                case "--game": options.GamePort = Port(args, ++i); break;
                case "--chat": options.ChatPort = Port(args, ++i); break;
                case "--latest-version": options.LatestVersion = Value(args, ++i); break;
                case "--force-update": options.ForceUpdate = true; break;
                case "--locked": options.LockedAccounts.Add(Value(args, ++i)); break;
                case "--golds": options.Golds = long.Parse(Value(args, ++i), CultureInfo.InvariantCulture); break;
                case "--stars": options.Stars = long.Parse(Value(args, ++i), CultureInfo.InvariantCulture); break;
                case "--speakers": options.Speakers = long.Parse(Value(args, ++i), CultureInfo.InvariantCulture); break;
                case "--level": options.Level = int.Parse(Value(args, ++i), CultureInfo.InvariantCulture); break;
                case "--cdkey": options.ShowCDKey = true; break;
                case "--players": options.OtherPlayers = new List<string>(Value(args, ++i).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)); break;
                case "--mobile-notice": options.MobileNotice = Value(args, ++i); break;
                case "--countdown": options.CountdownSeconds = Number(args, ++i); break;
                case "--deal-time": options.DealSeconds = Number(args, ++i); break;
                case "--turn-time": options.TurnSeconds = Number(args, ++i); break;
                case "--result-time": options.ResultSeconds = Number(args, ++i); break;
                case "--churn": options.ChurnPercent = Number(args, ++i); break;
                case "--refuse-entry": options.RefuseEntry = Number(args, ++i); break;
                case "--game-down": options.GameDown = true; break;
                case "--hands": options.Hands = new List<string>(Value(args, ++i).Split(',')); break;
                default: throw new ArgumentException("unknown option " + args[i]);
            }
        }
        return options;
    }

    static string Value(string[] args, int i)
    {
        if (i >= args.Length) throw new ArgumentException(args[i - 1] + " needs a value");
        return args[i];
    }

    static int Number(string[] args, int i)
    {
        return int.Parse(Value(args, i), NumberStyles.None, CultureInfo.InvariantCulture);
    }

    static int Port(string[] args, int i)
    {
        int port;
        if (!int.TryParse(Value(args, i), NumberStyles.None, CultureInfo.InvariantCulture, out port) || port > 65535)
        {
            throw new ArgumentException(args[i - 1] + ": not a port: " + args[i]);
        }
        return port;
    }
}
