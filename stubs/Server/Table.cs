// The stand-in for the game's servers: one room's Teen Patti table on the game port (GameServer). Five seats;
// the players who connect and the server's own players (PlayerRecord.Other, at least two, acting by a plain
// rule from their hand and the stake). The round: countdown, deal (3 cards each), boot, turns in seat order,
// result by hand ranking; golds move in the PlayerRecords the app server answers. Messages (code: JSON content,
// as SocketDataHandler reads it):
//   12801 enter room   {"rid","result"}
//   12315 game message {"type":0 NEW_PLAYER, player...} {"type":2 LEAVE_ROOM,"uid"} {"type":10 RECONNECT,"gstate"}
//   12370 room info    {"room":{"roomId","baseAnte","blindMaxAnte","potMaxAnte"},"game":{"gameState","boss","leftTime","totalAnte"}}
//   12313 user list    [{"uid","pos","nCoins","csex","level","un","nn","vip","state","bet","cs"},...]
//   12314 game state   {"state":1,"leftTime"}  {"state":2,"banker","totalAnte","leftTime","players":{"<uid>":4,...}}
//   12403 boot         {"<uid>":boot,...}
//   12312 turn         {"turn","time","costtime","actions","base","maxbet","maxallin"}
//   12374 action       {"type","pos","bet","coins"} ("cs" only to the player who saw)
//   12402 sideshow asked  {"tpos","fpos","time"};  12712 sideshow answered {"type":1|0,"fpos","tpos","rel"}
//   12377 result       {"winner","allAnte","players":[{"pos","exp","cs","lott"},...]}
//   12381 prop used    {"pid","from","to","charm","gold","cost"} (02PROP "NN|uid": the sender pays PropPrices)
// A card is "<suit 1-4><rank 1 (ace),2-9,t,j,q,k>"; "base" is the blind stake (a seen player bets twice it).
using System;
using System.Collections.Generic;
using System.Linq;

public class Table
{
    public const int EnterRoom = 12801, GameMessage = 12315, RoomInfo = 12370, UserList = 12313, GameStateMsg = 12314,
        BaseAnte = 12403, Turn = 12312, PlayerAction = 12374, OtherCompare = 12402, CompareBack = 12712, Result = 12377, UsePropMsg = 12381;
    // GameState, PlayerState, GameMessageType
    const int Idle = 0, WaitForStart = 1, Deal = 2, Betting = 3, End = 5;
    const int NewJoin = 0, Folded = 1, Playing = 4;
    const int NewPlayer = 0, LeaveRoom = 2, Reconnect = 10;
    // the actions (OptButton.Action, PlayerTurnAction)
    public const int Raise = 1, Call = 2, See = 4, SideShow = 8, Show = 16, AllIn = 32, Pack = 64;
    const int Size = 5, Robots = 2;
    static readonly string[] RobotNames = { "Kiran", "Dev", "Priya", "Arjun", "Neha", "Rohan" };

    class Seat
    {
        public PlayerRecord Player;
        public Link Link;           // null: a server's player, or a player whose link went (seat held)
        public bool InRound, Packed, Seen;
        public long Bet;
        public string[] Cards;
        public int BlindTurns;
        public bool Robot { get { return Player.Other; } }
    }

    readonly object gate = new object();
    readonly RoomConfig room;
    readonly StandInServerOptions options;
    readonly PlayerStore store;
    readonly Random random;
    readonly Seat[] seats = new Seat[Size];
    int state = Idle;
    DateTime deadline, turnStart, robotAt;
    long pot, stake;
    int banker = -1, turn = -1, askedBy = -1, askedTo = -1;

    public Table(RoomConfig room, StandInServerOptions options, PlayerStore store)
    {
        this.room = room;
        this.options = options;
        this.store = store;
        random = new Random(Environment.TickCount + room.RoomType * 7919);
        stake = room.Boot;
    }

    public RoomConfig Room { get { return room; } }

    // The limits of a blind stake (a seen player's is twice it) and of the pot, which ends the round in a show.
    public long BlindMax { get { return room.Boot * 4; } }
    public long PotMax { get { return room.Boot * 32; } }

    public bool Fits(PlayerRecord player)
    {
        return player.Golds >= room.MinGolds && (room.MaxGolds == 0 || player.Golds <= room.MaxGolds);
    }

    public bool Holds(PlayerRecord player)
    {
        lock (gate) return SeatOf(player) >= 0;
    }

    // Seats the player (or gives him back his held seat) and tells him the table; a ConnectResult.
    public int Join(PlayerRecord player, Link link, string roomId)
    {
        lock (gate)
        {
            int s = SeatOf(player);
            bool reconnect = s >= 0;
            if (reconnect && seats[s].Link != null && seats[s].Link != link) seats[s].Link.Close();
            if (!reconnect)
            {
                s = FreeSeat();
                if (s < 0) return GameServer.WrongChannel;
                seats[s] = new Seat { Player = player };
                Broadcast(GameMessage, PlayerJson(s, -1, "type", NewPlayer));
            }
            if (state == Idle)
            {
                FillRobots();
                state = WaitForStart;
                deadline = DateTime.UtcNow.AddSeconds(options.CountdownSeconds);
            }
            seats[s].Link = link;
            store.SetRoom(player, room.RoomType);
            Console.WriteLine("[server] room " + room.RoomType + ": " + player.Nickname + " takes seat " + s);
            link.Send(EnterRoom, Json.Object("rid", roomId, "result", GameServer.EnterOk));
            if (reconnect) link.Send(GameMessage, Json.Object("type", Reconnect, "gstate", state));
            link.Send(RoomInfo, Json.Object(
                "room", new Json.Raw(Json.Object("roomId", room.RoomType, "baseAnte", room.Boot.ToString(),
                    "blindMaxAnte", BlindMax.ToString(), "potMaxAnte", PotMax.ToString())),
                "game", new Json.Raw(Json.Object("gameState", state, "boss", banker, "leftTime", SecondsLeft(), "totalAnte", pot))));
            link.Send(UserList, Json.Array(Enumerable.Range(0, Size).Where(i => seats[i] != null).Select(i => PlayerJson(i, s))));
            if (state == WaitForStart) link.Send(GameStateMsg, Json.Object("state", WaitForStart, "leftTime", SecondsLeft()));
            if (state == Deal) link.Send(BaseAnte, BootJson());
            if (state == Betting && askedBy < 0) link.Send(Turn, TurnJson());
            return GameServer.EnterOk;
        }
    }

    // The link went: the seat is held while the player's round is on, else freed.
    public void Leave(PlayerRecord player, Link link)
    {
        lock (gate)
        {
            int s = SeatOf(player);
            if (s < 0 || seats[s].Link != link) return;
            seats[s].Link = null;
            store.SetRoom(player, 0);
            if (!(seats[s].InRound && !seats[s].Packed && (state == Deal || state == Betting))) Free(s);
            if (state == WaitForStart && !seats.Any(x => x != null && !x.Robot)) Close();
        }
    }

    // The player switches to next, another table of the room (packing if his round is on); his seat here empties
    // (LEAVE_ROOM) before next seats him, and this table's own players leave only after, so next seats others.
    public void SwitchTo(Table next, PlayerRecord player, Link link)
    {
        lock (gate)
        {
            int s = SeatOf(player);
            if (s < 0) return;
            seats[s].Link = null;
            if (askedBy == s || askedTo == s) AnswerSideShow(false);
            if (Alive(s) && (state == Deal || state == Betting)) Fold(s);
            Free(s);
            next.Join(player, link, room.RoomType.ToString());
            if (state == WaitForStart && !seats.Any(x => x != null && !x.Robot)) Close();
        }
    }

    // 05CALL "<4-digit action><amount or seat>", 05SHOW "0004" (see the cards), 05CABK "1"/"0" (answer a sideshow).
    public void Command(PlayerRecord player, string command, string payload)
    {
        lock (gate)
        {
            int s = SeatOf(player);
            if (s < 0) return;
            if (command == "02PROP") UseProp(s, payload);
            else if (command == "05SHOW") SeeCards(s);
            else if (command == "05CABK" && askedTo == s) AnswerSideShow(payload.StartsWith("1"));
            else if (command == "05CALL" && state == Betting && turn == s && askedBy < 0 && payload.Length >= 4)
            {
                int action;
                long amount;
                int.TryParse(payload.Substring(0, 4), out action);
                long.TryParse(payload.Substring(4), out amount);
                Act(s, action, amount);
            }
        }
    }

    // 05SMIL "<2-digit icon><5-digit category>" (icons 1..Emojis or 1..Expressions), 05TCHT "<phrase 0..7>": to the
    // whole table (12379 {"result","pos","category","icon"}, 12380 {"pos","msg"}); out of range: result 1 to the sender.
    public const int Emojis = 3, Expressions = 2, Phrases = 8;

    public void Chat(PlayerRecord player, string command, string payload)
    {
        lock (gate)
        {
            int s = SeatOf(player), icon = -1, category = -1;
            if (s < 0) return;
            if (command == "05TCHT")
            {
                int.TryParse(payload, out icon);
                if (icon >= 0 && icon < Phrases) Broadcast(12380, Json.Object("pos", s, "msg", icon));
                return;
            }
            if (payload.Length >= 7 && int.TryParse(payload.Substring(0, 2), out icon)) int.TryParse(payload.Substring(2), out category);
            bool ok = icon >= 1 && icon <= (category == 0 ? Emojis : category == 1 ? Expressions : 0);
            string content = Json.Object("result", ok ? 0 : 1, "pos", s, "category", category, "icon", icon);
            if (ok) Broadcast(12379, content);
            else if (seats[s].Link != null) seats[s].Link.Send(12379, content);
        }
    }

    // The price list of the props (1 flower, 2 egg, 3 slipper, 4 cigar): the sender's cost, the receiver's charm.
    static readonly long[] PropCosts = { 0, 200, 100, 100, 500 };
    static readonly int[] PropCharms = { 0, 2, -1, -1, 3 };

    void UseProp(int s, string payload)
    {
        string[] parts = payload.Split('|');
        int pid;
        int.TryParse(parts[0], out pid);
        int to = Enumerable.Range(0, Size).Where(i => seats[i] != null && parts.Length > 1 && seats[i].Player.Uid == parts[1]).DefaultIfEmpty(-1).First();
        if (pid < 1 || pid >= PropCosts.Length || to < 0 || seats[s].Player.Golds < PropCosts[pid]) return;
        seats[s].Player.Golds -= PropCosts[pid];
        seats[to].Player.Charms += PropCharms[pid];
        Broadcast(UsePropMsg, Json.Object("pid", pid, "from", seats[s].Player.Uid, "to", seats[to].Player.Uid,
            "charm", PropCharms[pid], "gold", 0, "cost", PropCosts[pid]));
    }

    public void Tick()
    {
        lock (gate)
        {
            DateTime now = DateTime.UtcNow;
            if (state == WaitForStart && now >= deadline) StartRound();
            else if (state == Deal && now >= deadline)
            {
                state = Betting;
                NextTurn(banker);
            }
            else if (state == Betting && askedBy >= 0 && now >= deadline) AnswerSideShow(false);
            else if (state == Betting && askedBy < 0 && now >= deadline) Fold(turn);
            else if (state == Betting && askedBy < 0 && seats[turn].Robot && now >= robotAt) RobotTurn(turn);
            else if (state == End && now >= deadline) NextRound();
        }
    }

    public void CloseLinks()
    {
        lock (gate) foreach (Seat seat in seats) if (seat != null && seat.Link != null) seat.Link.Close();
    }

    void StartRound()
    {
        List<int> players = Enumerable.Range(0, Size)
            .Where(i => seats[i] != null && (seats[i].Robot || seats[i].Link != null) && seats[i].Player.Golds >= room.Boot).ToList();
        if (players.Count < 2)
        {
            deadline = DateTime.UtcNow.AddSeconds(options.CountdownSeconds);
            Broadcast(GameStateMsg, Json.Object("state", WaitForStart, "leftTime", options.CountdownSeconds));
            return;
        }
        List<string> deck = new List<string>();
        for (int suit = 1; suit <= 4; suit++)
            for (int rank = 2; rank <= 14; rank++) deck.Add(suit + (rank == 14 ? "1" : rank <= 9 ? rank.ToString() : "tjqk"[rank - 10].ToString()));
        stake = room.Boot;
        pot = 0;
        // --hands: the hands seats 0, 1, ... are dealt
        List<string> dealt = options.Hands.SelectMany(h => Enumerable.Range(0, 3).Select(k => h.Substring(k * 2, 2))).ToList();
        deck.RemoveAll(dealt.Contains);
        foreach (int i in players)
        {
            Seat seat = seats[i];
            seat.InRound = true;
            seat.Packed = seat.Seen = false;
            seat.BlindTurns = 0;
            seat.Cards = new string[3];
            if (i < options.Hands.Count) seat.Cards = dealt.Skip(i * 3).Take(3).ToArray();
            else
            for (int c = 0; c < 3; c++)
            {
                int pick = random.Next(deck.Count);
                seat.Cards[c] = deck[pick];
                deck.RemoveAt(pick);
            }
            seat.Bet = room.Boot;
            seat.Player.Golds -= room.Boot;
            pot += room.Boot;
        }
        banker = Next(banker);
        state = Deal;
        deadline = DateTime.UtcNow.AddSeconds(options.DealSeconds);
        Broadcast(GameStateMsg, Json.Object("state", Deal, "banker", banker, "totalAnte", pot, "leftTime", options.DealSeconds,
            "players", new Json.Raw(Json.Object(players.SelectMany(i => new object[] { seats[i].Player.Uid, Playing }).ToArray()))));
        Broadcast(BaseAnte, BootJson());
    }

    // The next seat after from that plays this round and has not packed; -1: none.
    int Next(int from)
    {
        for (int k = 1; k <= Size; k++)
        {
            int i = ((from < 0 ? Size - 1 : from) + k) % Size;
            if (Alive(i)) return i;
        }
        return -1;
    }

    bool Alive(int i)
    {
        return seats[i] != null && seats[i].InRound && !seats[i].Packed;
    }

    int AliveCount()
    {
        return Enumerable.Range(0, Size).Count(Alive);
    }

    void NextTurn(int from)
    {
        if (pot >= PotMax)
        {
            EndRound(-1);
            return;
        }
        turn = Next(from);
        turnStart = DateTime.UtcNow;
        deadline = turnStart.AddSeconds(options.TurnSeconds);
        robotAt = turnStart.AddSeconds(Math.Min(1.0, options.TurnSeconds / 3.0));
        Broadcast(Turn, TurnJson());
    }

    // What the player may do now: chaal/blind while he has the chips, raise within the blind limit, see while
    // blind, show with two players left, a sideshow with more when he and the player before him have seen; pack.
    public int Actions(int s)
    {
        Seat seat = seats[s];
        long call = stake * (seat.Seen ? 2 : 1);
        int actions = Pack;
        if (!seat.Seen) actions |= See;
        if (seat.Player.Golds < call) return actions;
        actions |= Call;
        if (stake * 2 <= BlindMax && seat.Player.Golds >= call * 2) actions |= Raise;
        if (AliveCount() == 2) actions |= Show | AllIn;
        else if (seat.Seen && seats[Previous(s)].Seen) actions |= SideShow;
        return actions;
    }

    int Previous(int s)
    {
        for (int k = Size - 1; k >= 1; k--)
        {
            int i = (s + k) % Size;
            if (Alive(i)) return i;
        }
        return s;
    }

    void Act(int s, int action, long amount)
    {
        Seat seat = seats[s];
        long mult = seat.Seen ? 2 : 1;
        if ((Actions(s) & action) == 0 || action == See) return;
        switch (action)
        {
            case Pack:
                Fold(s);
                break;
            case Raise:
                long raised = Math.Min(Math.Max(amount / mult, stake), BlindMax);
                if (raised > stake)
                {
                    stake = raised;
                    PlaceBet(s, stake * mult, Raise);
                }
                else PlaceBet(s, stake * mult, Call);
                NextTurn(s);
                break;
            case Call:
                PlaceBet(s, stake * mult, Call);
                NextTurn(s);
                break;
            case Show:
                PlaceBet(s, stake * mult, Show);
                EndRound(s);
                break;
            case SideShow:
                PlaceBet(s, stake * mult, SideShow);
                AskSideShow(s, amount != 1 && amount >= 0 && amount < Size && amount != s && Alive((int)amount) ? (int)amount : Previous(s));
                break;
            case AllIn:
                PlaceBet(s, MaxAllIn(s) * mult, AllIn);
                EndRound(s);
                break;
        }
    }

    // All-in stakes the player's remaining chips, up to the pot limit (the maxallin of his turn; twice it when seen).
    long MaxAllIn(int s)
    {
        return Math.Min(PotMax, seats[s].Player.Golds / (seats[s].Seen ? 2 : 1));
    }

    void PlaceBet(int s, long bet, int action)
    {
        seats[s].Player.Golds -= bet;
        seats[s].Bet += bet;
        pot += bet;
        Broadcast(PlayerAction, Json.Object("type", action, "pos", s, "bet", bet, "coins", pot));
    }

    // Packs the player (his choice, or his time ran out); the round ends when one player is left.
    void Fold(int s)
    {
        seats[s].Packed = true;
        Broadcast(PlayerAction, Json.Object("type", Pack, "pos", s, "coins", pot));
        if (AliveCount() == 1) EndRound(-1);
        else if (turn == s) NextTurn(s);
    }

    void SeeCards(int s)
    {
        Seat seat = seats[s];
        if (!(state == Deal || state == Betting) || !seat.InRound || seat.Packed || seat.Seen) return;
        seat.Seen = true;
        if (seat.Link != null) seat.Link.Send(PlayerAction, Json.Object("type", See, "pos", s, "cs", string.Concat(seat.Cards), "coins", pot));
        Broadcast(PlayerAction, Json.Object("type", See, "pos", s, "coins", pot), seat.Link);
        // his turn goes on with the actions of a seen player
        if (state == Betting && turn == s && askedBy < 0 && !seat.Robot) Broadcast(Turn, TurnJson());
    }

    void AskSideShow(int from, int to)
    {
        askedBy = from;
        askedTo = to;
        deadline = DateTime.UtcNow.AddSeconds(options.TurnSeconds);
        Broadcast(OtherCompare, Json.Object("tpos", to, "fpos", from, "time", options.TurnSeconds));
        if (seats[to].Robot) AnswerSideShow(Category(seats[to].Cards) >= 1);
        else if (seats[to].Link == null) AnswerSideShow(false);
    }

    // Accepted: the lower hand packs (the asker on a tie). Either way the turn passes on from the asker.
    void AnswerSideShow(bool accepted)
    {
        int from = askedBy, to = askedTo;
        askedBy = askedTo = -1;
        bool askerWins = accepted && Strength(seats[from].Cards) > Strength(seats[to].Cards);
        Broadcast(CompareBack, Json.Object("type", accepted ? 1 : 0, "fpos", from, "tpos", to, "rel", askerWins ? 1 : 0));
        if (accepted) seats[askerWins ? to : from].Packed = true;
        NextTurn(from);
    }

    // The plain rule of the server's players: blind on the first turn, then they see; a high card under an ace
    // packs, an ace alone packs once the stake has risen; a pair or better shows when two are left; a pair asks for
    // a sideshow where it may; a colour or better raises (a pair once, from the boot); otherwise chaal. Asked for a sideshow, they accept with a pair or better.
    void RobotTurn(int s)
    {
        Seat seat = seats[s];
        if (!seat.Seen && seat.BlindTurns >= 1) SeeCards(s);
        int actions = Actions(s);
        if (!seat.Seen)
        {
            seat.BlindTurns++;
            Act(s, (actions & Call) != 0 ? Call : Pack, 0);
            return;
        }
        int category = Category(seat.Cards);
        int top = Ranks(seat.Cards)[0];
        long mult = 2;
        if ((actions & Call) == 0 || (category == 0 && (top < 14 || stake > room.Boot))) Act(s, Pack, 0);
        else if ((actions & Show) != 0 && (category >= 1 || stake * 2 > BlindMax)) Act(s, Show, 0);
        else if ((actions & SideShow) != 0 && category == 1) Act(s, SideShow, 1);
        else if ((actions & Raise) != 0 && (category >= 2 || (category == 1 && stake == room.Boot))) Act(s, Raise, stake * 2 * mult);
        else Act(s, Call, 0);
    }

    // The result: the last player left, or the best hand of those left (on a show the asker loses a tie).
    void EndRound(int showBy)
    {
        List<int> left = new List<int>();
        for (int k = 1; k <= Size; k++)
        {
            int i = ((showBy < 0 ? banker : showBy) + k) % Size;
            if (Alive(i)) left.Add(i);
        }
        int winner = left[0];
        foreach (int i in left) if (Strength(seats[i].Cards) > Strength(seats[winner].Cards)) winner = i;
        seats[winner].Player.Golds += pot;
        seats[winner].Player.Wins++;
        List<string> hands = new List<string>();
        for (int i = 0; i < Size; i++)
        {
            if (seats[i] == null || !seats[i].InRound) continue;
            seats[i].Player.Rounds++;
            hands.Add(Json.Object("pos", i, "exp", 0, "cs", string.Concat(seats[i].Cards), "lott", 0));
        }
        Console.WriteLine("[server] room " + room.RoomType + ": " + seats[winner].Player.Nickname + " wins " + pot);
        Broadcast(Result, Json.Object("winner", winner, "allAnte", pot, "players", new Json.Raw(Json.Array(hands))));
        state = End;
        turn = -1;
        deadline = DateTime.UtcNow.AddSeconds(options.ResultSeconds);
    }

    // After the result's pause: held seats and players short of golds go, the server's players fill up, next countdown.
    void NextRound()
    {
        pot = 0;
        stake = room.Boot;
        for (int i = 0; i < Size; i++)
        {
            if (seats[i] == null) continue;
            seats[i].InRound = seats[i].Packed = seats[i].Seen = false;
            seats[i].Bet = 0;
            seats[i].Cards = null;
            if (seats[i].Robot ? seats[i].Player.Golds < room.Boot * 10 : seats[i].Link == null) Free(i);
        }
        if (!seats.Any(x => x != null && !x.Robot))
        {
            Close();
            return;
        }
        if (random.Next(100) < options.ChurnPercent) Churn();
        FillRobots();
        state = WaitForStart;
        deadline = DateTime.UtcNow.AddSeconds(options.CountdownSeconds);
        Broadcast(GameStateMsg, Json.Object("state", WaitForStart, "leftTime", options.CountdownSeconds));
    }

    // Between rounds one of the server's players leaves (LEAVE_ROOM) and another takes an empty seat (NEW_PLAYER).
    void Churn()
    {
        int s = Array.FindIndex(seats, x => x != null && x.Robot);
        if (s < 0) return;
        PlayerRecord other = store.All().FirstOrDefault(p => p.Other && p.RoomType == 0 && p.Golds >= room.Boot * 10);
        if (FreeSeat() >= 0) SeatRobot(other ?? store.AddOther(RobotNames[random.Next(RobotNames.Length)] + ":" + Math.Max(room.MinGolds, room.Boot * 100) + ":0:0"));
        Free(s);
    }

    // No player of the clients is left: the server's players leave too.
    void Close()
    {
        for (int i = 0; i < Size; i++) if (seats[i] != null) Free(i);
        state = Idle;
        banker = -1;
    }

    void FillRobots()
    {
        int count = seats.Count(x => x != null && x.Robot);
        foreach (PlayerRecord other in store.All().Where(p => p.Other && p.RoomType == 0 && p.Golds >= room.Boot * 10).OrderBy(p => p.Uid))
        {
            if (count >= Robots || FreeSeat() < 0) return;
            SeatRobot(other);
            count++;
        }
        for (; count < Robots && FreeSeat() >= 0; count++)
        {
            SeatRobot(store.AddOther(RobotName() + ":" + Math.Max(room.MinGolds, room.Boot * 100) + ":0:0"));
        }
    }

    // A name none of the server's players seated at a table has (another table's players are others).
    string RobotName()
    {
        List<string> names = RobotNames.Except(store.All().Where(p => p.Other && p.RoomType != 0).Select(p => p.Nickname)).ToList();
        return names.Count > 0 ? names[random.Next(names.Count)] : RobotNames[random.Next(RobotNames.Length)];
    }

    void SeatRobot(PlayerRecord player)
    {
        int s = FreeSeat();
        seats[s] = new Seat { Player = player };
        store.SetRoom(player, room.RoomType);
        Broadcast(GameMessage, PlayerJson(s, -1, "type", NewPlayer));
    }

    void Free(int s)
    {
        PlayerRecord player = seats[s].Player;
        seats[s] = null;
        store.SetRoom(player, 0);
        Broadcast(GameMessage, Json.Object("type", LeaveRoom, "uid", player.Uid));
    }

    int SeatOf(PlayerRecord player)
    {
        for (int i = 0; i < Size; i++) if (seats[i] != null && seats[i].Player == player) return i;
        return -1;
    }

    int FreeSeat()
    {
        for (int i = 0; i < Size; i++) if (seats[i] == null) return i;
        return -1;
    }

    int SecondsLeft()
    {
        return Math.Max(0, (int)Math.Ceiling((deadline - DateTime.UtcNow).TotalSeconds));
    }

    // A seat as the user list has it, for the player at seat viewer (his own seen cards); extra keys first.
    // "nCoins" counts the bets the client places again when it rebuilds a round under way.
    string PlayerJson(int s, int viewer, params object[] extra)
    {
        Seat seat = seats[s];
        PlayerRecord p = seat.Player;
        bool replaced = seat.InRound && (state == Deal || (state == Betting && !seat.Packed));
        var fields = new List<object>(extra)
        {
            "uid", p.Uid, "pos", s, "nCoins", (p.Golds + (replaced ? seat.Bet : 0)).ToString(), "csex", p.Sex, "level", p.Level,
            "un", p.Username, "nn", p.Nickname, "vip", p.Vip > 0 ? 1 : 0,
            "state", !seat.InRound ? NewJoin : seat.Packed ? Folded : Playing, "bet", seat.Bet,
            "cs", s == viewer && seat.Seen && (state == Deal || state == Betting) ? string.Concat(seat.Cards) : string.Empty,
        };
        return Json.Object(fields.ToArray());
    }

    string BootJson()
    {
        return Json.Object(Enumerable.Range(0, Size).Where(i => seats[i] != null && seats[i].InRound)
            .SelectMany(i => new object[] { seats[i].Player.Uid, room.Boot }).ToArray());
    }

    string TurnJson()
    {
        return Json.Object("turn", turn, "time", options.TurnSeconds, "costtime", (int)(DateTime.UtcNow - turnStart).TotalSeconds,
            "actions", Actions(turn), "base", stake, "maxbet", BlindMax, "maxallin", MaxAllIn(turn));
    }

    void Broadcast(int code, string content, Link except = null)
    {
        foreach (Seat seat in seats) if (seat != null && seat.Link != null && seat.Link != except) seat.Link.Send(code, content);
    }

    // Teen Patti's hand ranking: trail 5, pure sequence 4, sequence 3, colour 2, pair 1, high card 0.
    public static int Category(string[] cards)
    {
        int[] r = Ranks(cards);
        bool colour = cards[0][0] == cards[1][0] && cards[1][0] == cards[2][0];
        if (r[0] == r[2]) return 5;
        if (SequenceHigh(r) > 0) return colour ? 4 : 3;
        if (colour) return 2;
        return r[0] == r[1] || r[1] == r[2] ? 1 : 0;
    }

    // A number that orders hands: the category, then the ranks that decide within it.
    public static int Strength(string[] cards)
    {
        int[] r = Ranks(cards);
        int category = Category(cards);
        int[] keys;
        if (category == 5) keys = new[] { r[0], 0, 0 };
        else if (category == 4 || category == 3) keys = new[] { SequenceHigh(r), 0, 0 };
        else if (category == 1) keys = r[0] == r[1] ? new[] { r[0], r[2], 0 } : new[] { r[1], r[0], 0 };
        else keys = r;
        return ((category * 20 + keys[0]) * 20 + keys[1]) * 20 + keys[2];
    }

    // The ranks high to low, an ace 14.
    static int[] Ranks(string[] cards)
    {
        return cards.Select(c => "123456789tjqk".IndexOf(char.ToLowerInvariant(c[1])) + 1).Select(v => v == 1 ? 14 : v)
            .OrderByDescending(v => v).ToArray();
    }

    // A sequence's place: A-K-Q 16, A-2-3 15, else its top card; 0: no sequence.
    static int SequenceHigh(int[] r)
    {
        if (r[0] == 14 && r[1] == 13 && r[2] == 12) return 16;
        if (r[0] == 14 && r[1] == 3 && r[2] == 2) return 15;
        return r[0] - r[1] == 1 && r[1] - r[2] == 1 ? r[0] : 0;
    }
}
