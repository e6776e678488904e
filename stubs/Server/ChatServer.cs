// The stand-in for the game's servers: the chat/task server on the chat port (ChatServerNotifier, TaskFrame),
// over a Link each. Commands and answers (the content is JSON, as SocketDataHandler reads it):
//   01TONN<game key>|1||<lang>|<game id>   log in with the key the app server handed out (game info "pkey"):
//                                          10240 {"result"}: 0 for a known key, 1 for an unknown one; then
//                                          10241 the player's tasks, as 02TLST answers
//   02LINE                                 10245 [{"rtype","uid"},...]: every player sitting in a room (PlayerRecord.RoomType)
//   02TLST                                 10241 the player's tasks (Tasks.ListJson)
//   02TBNS<task id>                        10244 {"rel","tid","state"}: the reward, paid once (Tasks.Claim)
// Pushed to every player logged in: 10246 {"type" 2 joined / 3 left,"rtype","uid"} when a player sits down in a room
// or leaves it (PlayerStore.RoomChanged), and 10247 {"type" 1,"info","nn"} a speaker message (Speaker).
// Only a logged-in link is answered. Stop drops every link and closes new ones at once (the chat server down);
// Start serves again.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;

public class ChatServer
{
    readonly PlayerStore players;
    readonly Dictionary<Link, PlayerRecord> links = new Dictionary<Link, PlayerRecord>();   // null: not logged in
    volatile bool stopped;

    public ChatServer(PlayerStore players)
    {
        this.players = players;
        players.RoomChanged += OnRoomChanged;
    }

    // Serves one connection until the client goes.
    public void Serve(TcpClient client)
    {
        var link = new Link(client);
        lock (links)
        {
            if (stopped)
            {
                link.Close();
                return;
            }
            links.Add(link, null);
        }
        link.Serve((command, payload) => Handle(link, command, payload));
        lock (links) links.Remove(link);
    }

    public void Stop()
    {
        List<Link> all;
        lock (links)
        {
            stopped = true;
            all = links.Keys.ToList();
        }
        foreach (Link link in all) link.Close();
    }

    public void Start()
    {
        stopped = false;
    }

    // A speaker message of the player, to everyone logged in.
    public void Speaker(PlayerRecord from, string text)
    {
        Push(10247, Json.Object("type", 1, "info", text, "nn", Uri.EscapeDataString(from.Nickname)));
    }

    void Handle(Link link, string command, string payload)
    {
        PlayerRecord player;
        if (command == "01TONN")
        {
            player = players.FindByGameKey(payload.Split('|')[0]);
            lock (links) links[link] = player;
            link.Send(10240, Json.Object("result", player != null ? 0 : 1));
            if (player != null) link.Send(10241, Tasks.ListJson(player));   // the task list, pushed on login
            return;
        }
        lock (links) links.TryGetValue(link, out player);
        if (player == null) return;
        switch (command)
        {
            case "02LINE":
                link.Send(10245, Json.Array(players.All().Where(p => p.RoomType != 0).Select(p => Json.Object("rtype", p.RoomType.ToString(), "uid", p.Uid))));
                break;
            case "02TLST":
                link.Send(10241, Tasks.ListJson(player));
                break;
            case "02TBNS":
                link.Send(10244, Tasks.Claim(player, payload));
                break;
            default:
                Console.WriteLine("[server] chat command not served: " + command);
                break;
        }
    }

    void OnRoomChanged(PlayerRecord player, int before)
    {
        if (before != 0) Push(10246, Json.Object("type", 3, "rtype", before.ToString(), "uid", player.Uid));
        if (player.RoomType != 0) Push(10246, Json.Object("type", 2, "rtype", player.RoomType.ToString(), "uid", player.Uid));
    }

    void Push(int code, string content)
    {
        List<Link> loggedIn;
        lock (links) loggedIn = links.Where(pair => pair.Value != null).Select(pair => pair.Key).ToList();
        foreach (Link link in loggedIn) link.Send(code, content);
    }
}
