// The stand-in for the game's servers: the HTTP app server (AppServer) and the TCP game and chat servers,
// all on loopback (127.0.0.1), sharing one small in-memory state (PlayerStore).
// Usage: var s = new StandInServer(options); s.Start(); ... s.Stop();
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class StandInServerOptions
{
    // 0: pick a free loopback port; StandInServer tells the chosen one after Start.
    public int HttpPort { get; set; }
    public int GamePort { get; set; }
    public int ChatPort { get; set; }

    // The version on offer to the version check; null: no new version.
    public string LatestVersion { get; set; }

    // The version on offer must be installed (the game quits if the player declines).
    public bool ForceUpdate { get; set; }

    // Accounts answered as locked at login: a player id, user name or nickname, a device id,
    // a Facebook token, or an SDK user id or user name.
    public List<string> LockedAccounts { get; set; } = new List<string>();

    // A new player's golds, stars, speakers and level, and whether the gift pack shows the CD-key tab.
    public long Golds { get; set; } = PlayerRecord.StartingGolds;
    public long Stars { get; set; } = 20;
    public long Speakers { get; set; } = 3;
    public int Level { get; set; } = 1;
    public bool ShowCDKey { get; set; }
    // The other players the server keeps, each "NICKNAME:GOLDS:WINS:CHARMS[:ROOM]" (the ranking boards are made of all
    // players; ROOM: the room type he sits in, counted online there).
    public List<string> OtherPlayers { get; set; } = new List<string> { "Asha:180000:25:40:3", "Ravi:95000:12:15:2", "Meera:62000:6:3:2" };
    // The game info's "mobile_notice" (e.g. "RateStar": the hall opens the rate frame); null: none.
    public string MobileNotice { get; set; }
    // The game server's times in seconds: the countdown before a deal, the deal, a turn, the result's pause.
    public int CountdownSeconds { get; set; } = 5;
    public int DealSeconds { get; set; } = 3;
    public int TurnSeconds { get; set; } = 15;
    public int ResultSeconds { get; set; } = 8;
    // The chance (percent) that, between rounds, one of the server's players leaves and another takes a seat.
    public int ChurnPercent { get; set; }
    // A ConnectResult every CONN is refused with (e.g. 1 already in a game, 5 account exception); -1: none.
    public int RefuseEntry { get; set; } = -1;
    // The game port is given out but nothing listens on it (the game server is down).
    public bool GameDown { get; set; }
    // --hands H0,H1,...: the hands seats 0, 1, ... are dealt each round (6 characters: three cards), the rest random.
    public List<string> Hands { get; set; } = new List<string>();
}

public class StandInServer : IDisposable
{
    public const string Host = "127.0.0.1";

    readonly StandInServerOptions options;
    readonly PlayerStore players = new PlayerStore();
    readonly ChatServer chat;

    HttpListener httpListener;
    Thread httpThread;
    AppServer app;
    GameServer game;

    // The game and chat ports are held from Start on; their protocols come in later issues.
    TcpListener gameListener;
    TcpListener chatListener;
    Thread gameThread;
    Thread chatThread;

    volatile bool running;

    public StandInServer(StandInServerOptions options)
    {
        this.options = options ?? new StandInServerOptions();
        foreach (string other in this.options.OtherPlayers) players.AddOther(other);
        chat = new ChatServer(players);
    }

    public int HttpPort { get; private set; }
    public int GamePort { get; private set; }
    public int ChatPort { get; private set; }

    // "http://127.0.0.1:<HttpPort>": the address the game's HTTP requests are pointed at.
    public string HttpUrl { get { return "http://" + Host + ":" + HttpPort; } }

    // The in-memory state the requests change.
    public PlayerStore Players { get { return players; } }

    // The chat/task server (ChatServer), served on the chat port.
    public ChatServer Chat { get { return chat; } }

    public void Start()
    {
        if (running) return;

        try
        {
            gameListener = ListenTcp(options.GamePort);
            GamePort = ((IPEndPoint)gameListener.LocalEndpoint).Port;
            chatListener = ListenTcp(options.ChatPort);
            ChatPort = ((IPEndPoint)chatListener.LocalEndpoint).Port;
            StartHttp(options.HttpPort);
        }
        catch (Exception)
        {
            CloseListeners();
            throw;
        }
        app = new AppServer(options, players, HttpUrl, GamePort, ChatPort);
        game = new GameServer(options, players) { Chat = chat };
        running = true;

        httpThread = StartThread("StandInServer http", ServeHttp);
        if (options.GameDown) gameListener.Stop();
        else gameThread = StartThread("StandInServer game", () => AcceptLoop(gameListener, ServeGameConnection));
        chatThread = StartThread("StandInServer chat", () => AcceptLoop(chatListener, ServeChatConnection));
    }

    public void Stop()
    {
        if (!running) return;
        running = false;
        CloseListeners();
        game.Stop();
        chat.Stop();

        foreach (Thread thread in new[] { httpThread, gameThread, chatThread })
        {
            if (thread != null) thread.Join(2000);
        }
    }

    public void Dispose()
    {
        Stop();
    }

    void CloseListeners()
    {
        if (httpListener != null) try { httpListener.Close(); } catch (Exception) { }
        if (gameListener != null) try { gameListener.Stop(); } catch (Exception) { }
        if (chatListener != null) try { chatListener.Stop(); } catch (Exception) { }
    }

    static TcpListener ListenTcp(int port)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        return listener;
    }

    // HttpListener cannot bind port 0: a free port is found first, and found again if it was taken meanwhile.
    void StartHttp(int port)
    {
        for (int attempt = 0; ; attempt++)
        {
            int chosen = port != 0 ? port : FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://" + Host + ":" + chosen + "/");
            try
            {
                listener.Start();
                httpListener = listener;
                HttpPort = chosen;
                return;
            }
            catch (HttpListenerException)
            {
                listener.Close();
                if (port != 0 || attempt >= 5) throw;
            }
        }
    }

    static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    static Thread StartThread(string name, ThreadStart body)
    {
        var thread = new Thread(body);
        thread.IsBackground = true;
        thread.Name = name;
        thread.Start();
        return thread;
    }

    // One request at a time: the game sends few, small requests.
    void ServeHttp()
    {
        while (running)
        {
            HttpListenerContext context;
            try
            {
                context = httpListener.GetContext();
            }
            catch (Exception)
            {
                if (!running) return;
                continue;
            }
            app.Handle(context);
        }
    }

    void AcceptLoop(TcpListener listener, Action<TcpClient> serve)
    {
        while (running)
        {
            TcpClient client;
            try
            {
                client = listener.AcceptTcpClient();
            }
            catch (Exception)
            {
                if (!running) return;
                continue;
            }
            var thread = new Thread(() => serve(client));
            thread.IsBackground = true;
            thread.Start();
        }
    }

    // The game server: the room tables (GameServer, Table).
    void ServeGameConnection(TcpClient client)
    {
        game.Serve(client);
    }

    void ServeChatConnection(TcpClient client)
    {
        chat.Serve(client);
    }
}
