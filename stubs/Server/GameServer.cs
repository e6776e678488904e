// The stand-in for the game's servers: the game (room) server on the --game port. A client's link sends
// 01CONN "<game key>|1|<game id>|<room id>|<room idx>|0" first; the answer is 12801 {"rid","result"} with a
// ConnectResult (BGGameStateData.cs): 0 ENTER_OK, 1 ENTER_WRONG_INGAME (the player's seat is held at another
// room's table), 3 ENTER_WRONG_CHANNEL (no such room, or its table is full), 4 ENTER_WRONG_GOLDS (outside the
// room's limits), 5 ENTER_WRONG_ACCOUNT (a game key no session handed out), or the --refuse-entry code.
// Room 0 is a fast start: the player's held seat, else a table of the first room whose limits his golds fit (the
// answer names that room).
// Seated, the player's table commands (05CALL, 05SHOW, 05CABK, 02PROP) go to his room's Table; when the link goes, the
// table keeps his seat while his round is on (a new CONN with his key takes it back: RECONNECT).
// 05SMIL and 05TCHT go to the table (Table.Chat); 02LABA "<text>" costs a speaker: 12392 {"result","speakers"}
// (result 1: none left), and the text goes to every player logged in to the chat server (ChatServer.Speaker).
// 04CGTB (switch table): the player leaves his table for a new one of the same room, with other players of the
// server's, which answers as an entry does (12801, 12370, 12313).
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

public class GameServer
{
    public const int EnterOk = 0, WrongInGame = 1, WrongChannel = 3, WrongGolds = 4, WrongAccount = 5;

    readonly StandInServerOptions options;
    readonly PlayerStore players;
    readonly List<Table> tables = new List<Table>();   // each room's own table first, then those switched to
    readonly Timer timer;
    public ChatServer Chat;

    public GameServer(StandInServerOptions options, PlayerStore players)
    {
        this.options = options;
        this.players = players;
        foreach (RoomConfig room in GameInfo.Rooms) tables.Add(new Table(room, options, players));
        // the tables' clocks: countdown, deal, turns, result pause
        timer = new Timer(_ => { foreach (Table table in Tables()) table.Tick(); }, null, 100, 100);
    }

    public void Stop()
    {
        timer.Dispose();
        foreach (Table table in Tables()) table.CloseLinks();
    }

    List<Table> Tables()
    {
        lock (tables) return new List<Table>(tables);
    }

    // One client's link, until it goes.
    public void Serve(TcpClient client)
    {
        var link = new Link(client);
        Table table = null;
        PlayerRecord player = null;
        link.Serve((command, payload) =>
        {
            if (command == "01CONN")
            {
                if (table != null) table.Leave(player, link);
                table = Enter(link, payload, out player);
            }
            else if (command == "04CGTB" && table != null)
            {
                Table next = new Table(table.Room, options, players);
                lock (tables) tables.Add(next);
                Console.WriteLine("[server] " + player.Nickname + " switches table in room " + table.Room.RoomType);
                table.SwitchTo(next, player, link);
                table = next;
            }
            else if (command == "02LABA")
            {
                Speaker(link, player, payload);
            }
            else if (table != null && (command == "05SMIL" || command == "05TCHT"))
            {
                table.Chat(player, command, payload);
            }
            else if (table != null)
            {
                table.Command(player, command, payload);
            }
        });
        if (table != null) table.Leave(player, link);
    }

    void Speaker(Link link, PlayerRecord player, string text)
    {
        if (player == null) return;
        bool sent = player.Speakers > 0;
        if (sent) player.Speakers--;
        link.Send(12392, Json.Object("result", sent ? 0 : 1, "speakers", player.Speakers));
        if (sent && Chat != null) Chat.Speaker(player, text);
    }

    Table Enter(Link link, string payload, out PlayerRecord player)
    {
        string[] fields = payload.Split('|');
        string roomId = fields.Length > 3 ? fields[3] : string.Empty;
        player = players.FindByGameKey(fields[0]);
        int result = options.RefuseEntry >= 0 ? options.RefuseEntry : player == null ? WrongAccount : EnterOk;
        Table table = null;
        if (result == EnterOk)
        {
            int roomType;
            int.TryParse(roomId, out roomType);
            Table held = null, fits = null;
            foreach (Table t in Tables())
            {
                if (t.Holds(player)) held = t;
                if (fits == null && t.Fits(player)) fits = t;
            }
            if (roomType == 0 && (held ?? fits) != null) roomId = (roomType = (held ?? fits).Room.RoomType).ToString();   // a fast start
            table = held != null && held.Room.RoomType == roomType ? held : Tables().Find(t => t.Room.RoomType == roomType);
            if (held != null && held != table) result = WrongInGame;
            else if (table == null) result = WrongChannel;
            else if (held == null && !table.Fits(player)) result = WrongGolds;
            else result = table.Join(player, link, roomId);
        }
        Console.WriteLine("[server] game CONN room " + roomId + " by " + (player == null ? "unknown key" : player.Nickname) + ": " + result);
        if (result == EnterOk) return table;
        link.Send(Table.EnterRoom, Json.Object("rid", roomId, "result", result));
        return null;
    }
}
