using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

/**
 * @class
 * @brief Turns the messages of the game and chat servers into the arguments their listeners read,
 * and runs the listeners registered for them, on the main thread.
 *
 * A message is a code and a content. The code may carry MessageDef.ACK (answers come as ACK|id);
 * the listeners are registered under the bare id. The content is JSON (MiniJSON: objects become
 * Hashtable, arrays ArrayList, numbers double); a trailing NUL is ignored.
 *
 * Content of each message and the object[] handed to its listeners:
 *   12801 ROOMSVR_ENTERROOM (offline 13057)  {"rid":room id,"result":ConnectResult}
 *         -> [string rid, int result]                                   LoadingScene.OnEnterRoom
 *   12370 THREECARDS_ROOM_INFO (offline 13058)
 *         {"room":{"roomId","baseAnte"},"game":{"gameState","boss","leftTime","totalAnte",...}}
 *         -> [Hashtable room, Hashtable game]                           InGameNotifier
 *   12313 GAME_USERLIST (offline 13059)  [player, ...]  (player: "uid","pos","nCoins","csex","level",
 *         "un","nn","vip","state","bet","cs","lk","blk")
 *         -> [ArrayList of Hashtable]                                   InGameNotifier, InGameScreen
 *   12314 GAME_STATE  {"state","banker","totalAnte","leftTime","players":{"<uid>":player state,...}}
 *         -> GS_WAITFORSTART: [int state, int leftTime]
 *            otherwise:       [int state, int banker, long totalAnte, int leftTime, Dictionary<string,int>]
 *                                                                       InGameNotifier, InGameScreen
 *   12315 GAME_MSG  {"type":GameMessageType, ...}  (NEW_PLAYER: a player; LEAVE_ROOM: "uid"; RECONNECT: "gstate")
 *         -> [int type, Hashtable the whole object]                     InGameNotifier, InGameScreen
 *   12312 GAME_TURN, 12374 PLAYER_ACTION, 12402 BACCARAT_THAN, 12712 BACCARAT_THAN2  {...}
 *         -> [Hashtable]                                                InGameNotifier, InGameScreen
 *   12403 BASE_ANTE  {"<uid>":ante,...}
 *         -> [Dictionary<string,long>]                                  InGameScreen
 *   12377 RESULT  {"winner":seat,"allAnte","players":[{"pos","exp","cs","lott"},...]}
 *         -> [int winner, long allAnte, ArrayList players]              InGameNotifier, InGameScreen
 *   12379 PLAYER_SMILIE  {"result","pos","category","icon"}
 *         -> [int result, int seat, int category, int icon]             InGameScreen
 *   12381 USE_PROP  {"pid","from":uid,"to":uid,"charm","gold","cost"}
 *         -> [int pid, string from, string to, int charm, long gold, long cost]   InGameScreen
 *   12380 PLAYER_CHAT  {"pos":sender seat,"msg":phrase index}
 *         -> [int seat, int msg]                                        InGameScreen
 *   12392 USER_LABA  {"result","speakers"}
 *         -> [int result, int speakers]                                 InGameScreen, SpeakerChat
 *   13572 OPEN_DOOR (offline)  {"banker":seat,"cards":[...]}
 *         -> [int banker, ArrayList cards]                              InGameNotifier
 *   10240 TASKSERVER_LOGIN  {"result"}
 *         -> [int result]                                               ChatServerNotifier
 *   10241 TASK, 10242 CHAT, 10244 TASK_BONUS, 10246 MSG, 10247 LABA  {...}
 *         -> [Hashtable]                        ChatServerNotifier, TaskFrame, InGameScreen, SpeakerChat
 *   10245 ONLINE  [{"rtype","uid"},...]
 *         -> [ArrayList of Hashtable]                                   ChatServerNotifier
 *   any other id: [the decoded JSON value], or [the content string] when it is not JSON.
 * A missing number is 0 (a missing result -1, a missing seat -1), a missing list an empty one.
*/
public class SocketDataHandler
{
    /// <summary>
    /// Default for a missing result, seat, banker or message type, so it differs from a real 0.
    /// </summary>
    private const int NO_VALUE = -1;

    /// <summary>
    /// Listeners by bare message id. Every access takes the lock on this dictionary.
    /// </summary>
    private Dictionary<int, List<WorkRunnable>> _registrants = new Dictionary<int, List<WorkRunnable>>();
    private int _mainThreadId;

    // GameNativeProxy, and so this handler, is created by GameApplication on the main thread.
    public SocketDataHandler()
    {
        _mainThreadId = Thread.CurrentThread.ManagedThreadId;
    }

    public void RegisterServerEvent(int e, WorkRunnable invoker)
    {
        // Null listeners are ignored, and a listener already in the list for this id is not added
        // again, so it runs once per message.
        if (invoker == null)
        {
            return;
        }
        lock (_registrants)
        {
            List<WorkRunnable> list;
            if (!_registrants.TryGetValue(e, out list))
            {
                list = new List<WorkRunnable>();
                _registrants.Add(e, list);
            }
            if (!list.Contains(invoker))
            {
                list.Add(invoker);
            }
        }
    }

    public void UnRegisterServerEvent(int e, WorkRunnable invoker)
    {
        lock (_registrants)
        {
            List<WorkRunnable> list;
            if (_registrants.TryGetValue(e, out list))
            {
                // Unregistering an unknown listener does nothing; an emptied list stays and counts
                // as no listener.
                list.Remove(invoker);
            }
        }
    }

    /// <summary>
    /// Decodes one server message and runs its listeners: at once on the main thread, otherwise
    /// (the offline pipe reader) at the main thread's next turn.
    /// </summary>
    /// <param name="msgHeader">The message code, with or without MessageDef.ACK.</param>
    /// <param name="content">The message content.</param>
    public void HandleData(int msgHeader, string content)
    {
        // ACK|id and id reach the same listeners.
        int e = msgHeader & ~MessageDef.ACK;
        // Decoding runs on the calling thread. All listeners of one message get the same args
        // array, so a listener that changes it changes what later ones see.
        object[] args = Decode(e, content);

        if (Thread.CurrentThread.ManagedThreadId == _mainThreadId)
        {
            Dispatch(e, args);
        }
        else
        {
            // Off the main thread the listeners run later, checked against the registrations at
            // that time.
            MonoApplication.RunOnMonoThread((obj) => {
                Dispatch(e, args);
            }, null);
        }
    }

    private void Dispatch(int e, object[] args)
    {
        WorkRunnable[] runnables;
        lock (_registrants)
        {
            List<WorkRunnable> list;
            if (!_registrants.TryGetValue(e, out list) || list.Count == 0)
            {
                Log.Debug("No listener for server message " + e + ".");
                return;
            }
            // Runs a copy, outside the lock, so listeners may register or unregister during
            // dispatch. A listener added meanwhile waits for the next message.
            runnables = list.ToArray();
        }

        foreach (WorkRunnable runnable in runnables)
        {
            // An earlier listener may have unregistered this one.
            if (!IsRegistered(e, runnable))
            {
                continue;
            }
            // A throwing listener is logged and the rest still run.
            try
            {
                runnable(args);
            }
            catch (Exception ex)
            {
                Log.Error("Exception when handle server message " + e + ".");
                Log.Exception(ex);
            }
        }
    }

    private bool IsRegistered(int e, WorkRunnable runnable)
    {
        lock (_registrants)
        {
            List<WorkRunnable> list;
            return _registrants.TryGetValue(e, out list) && list.Contains(runnable);
        }
    }

    #region Decoding

    private static object[] Decode(int e, string content)
    {
        // Null content counts as empty; trailing NULs and whitespace are dropped, and empty
        // content gives null JSON.
        content = (content ?? string.Empty).TrimEnd('\0', ' ', '\r', '\n', '\t');
        object json = ParseJson(content);
        // Null unless the content is a JSON object; then every field below takes its default,
        // GetTable gives null, and the cases passing data hand null on.
        Hashtable data = json as Hashtable;

        switch (e)
        {
            case MessageDef.OGID_ROOMSVR_ENTERROOM:
            case MessageDef.L_OGID_ROOMSVR_ENTERROOM:
                return new object[] { GetString(data, "rid"), GetInt(data, "result", NO_VALUE) };

            case MessageDef.GLID_THREECARDS_ROOM_INFO:
            case MessageDef.L_GLID_ROOMSVR_INFO:
                return new object[] { GetTable(data, "room"), GetTable(data, "game") };

            case MessageDef.OGID_GAME_USERLIST:
            case MessageDef.L_OGID_GAME_USERLIST:
            case MessageDef.OGID_TASKSERVER_ONLINE:
                // Null, not an empty list, when the content is not a JSON array.
                return new object[] { json as ArrayList };

            case MessageDef.OGID_GAME_STATE:
                int state = GetInt(data, "state", 0);
                // Waiting for start carries two values and every other state five, so listeners
                // must tell them apart by state or length.
                if (state == (int)GameState.GS_WAITFORSTART)
                {
                    return new object[] { state, GetInt(data, "leftTime", 0) };
                }
                return new object[] {
                    state,
                    GetInt(data, "banker", NO_VALUE),
                    GetLong(data, "totalAnte", 0),
                    GetInt(data, "leftTime", 0),
                    ToIntDictionary(GetTable(data, "players"))
                };

            case MessageDef.OGID_GAME_MSG:
                return new object[] { GetInt(data, "type", NO_VALUE), data };

            case MessageDef.GLID_THREECARDS_BASE_ANTE:
                return new object[] { ToLongDictionary(data) };

            case MessageDef.GLID_THREECARDS_RESULT:
                return new object[] {
                    GetInt(data, "winner", NO_VALUE),
                    GetLong(data, "allAnte", 0),
                    GetList(data, "players")
                };

            case MessageDef.GLID_THREECARDS_PLAYER_SMILIE:
                return new object[] {
                    GetInt(data, "result", NO_VALUE),
                    GetInt(data, "pos", NO_VALUE),
                    GetInt(data, "category", 0),
                    GetInt(data, "icon", 0)
                };

            case MessageDef.GLID_THREECARDS_USE_PROP:
                return new object[] {
                    GetInt(data, "pid", 0),
                    GetString(data, "from"),
                    GetString(data, "to"),
                    GetInt(data, "charm", 0),
                    GetLong(data, "gold", 0),
                    GetLong(data, "cost", 0)
                };

            case MessageDef.GLID_THREECARDS_PLAYER_CHAT:
                return new object[] { GetInt(data, "pos", NO_VALUE), GetInt(data, "msg", 0) };

            case MessageDef.GLID_THREECARDS_USER_LABA:
                return new object[] { GetInt(data, "result", NO_VALUE), GetInt(data, "speakers", 0) };

            case MessageDef.L_GLID_OPEN_DOOR:
                // The banker here defaults to 0, not NO_VALUE.
                return new object[] { GetInt(data, "banker", 0), GetList(data, "cards") };

            case MessageDef.OGID_TASKSERVER_LOGIN:
                return new object[] { GetInt(data, "result", NO_VALUE) };

            case MessageDef.OGID_GAME_TURN:
            case MessageDef.GLID_THREECARDS_PLAYER_ACTION:
            case MessageDef.GLID_BACCARAT_THAN:
            case MessageDef.GLID_BACCARAT_THAN2:
            case MessageDef.OGID_TASKSERVER_TASK:
            case MessageDef.OGID_TASKSERVER_CHAT:
            case MessageDef.OGID_TASKSERVER_TASK_BONUS:
            case MessageDef.OGID_TASKSERVER_MSG:
            case MessageDef.OGID_TASKSERVER_LABA:
                return new object[] { data };

            default:
                // Unknown ids get the decoded value; content that is empty or not JSON is passed
                // as the trimmed string.
                return new object[] { json ?? content };
        }
    }

    private static object ParseJson(string content)
    {
        if (string.IsNullOrEmpty(content))
        {
            return null;
        }
        // A decoder exception is logged and treated as no JSON.
        try
        {
            return MiniJSON.jsonDecode(content);
        }
        catch (Exception)
        {
            Log.Error("Server message is not JSON: " + content);
            return null;
        }
    }

    private static object GetValue(Hashtable data, string key)
    {
        if (data == null || !data.ContainsKey(key))
        {
            return null;
        }
        return data[key];
    }

    private static Hashtable GetTable(Hashtable data, string key)
    {
        return GetValue(data, key) as Hashtable;
    }

    private static ArrayList GetList(Hashtable data, string key)
    {
        ArrayList list = GetValue(data, key) as ArrayList;
        // A missing or non-array field gives a new empty list, never null.
        return list ?? new ArrayList();
    }

    private static string GetString(Hashtable data, string key)
    {
        object value = GetValue(data, key);
        // Missing gives an empty string; other values give their ToString, so a number 12 comes as
        // "12".
        return value == null ? string.Empty : value.ToString();
    }

    private static int GetInt(Hashtable data, string key, int defVal)
    {
        // The cast wraps: 3000000000 becomes -1294967296.
        return (int)ToLong(GetValue(data, key), defVal);
    }

    private static long GetLong(Hashtable data, string key, long defVal)
    {
        return ToLong(GetValue(data, key), defVal);
    }

    // JSON numbers come as double; a number may also come as a string.
    private static long ToLong(object value, long defVal)
    {
        if (value == null)
        {
            return defVal;
        }
        // Strings parse as an integer first, then as a decimal cut toward zero: "12.9" gives 12,
        // "-1.5" gives -1. Any other text gives defVal.
        string text = value as string;
        if (text != null)
        {
            long l;
            if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
            {
                return l;
            }
            double d;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                return (long)d;
            }
            return defVal;
        }
        // Other values go through Convert, which rounds doubles half to even: 2.5 gives 2, 3.5
        // gives 4. A value out of long range or not convertible gives defVal.
        try
        {
            return Convert.ToInt64(value, CultureInfo.InvariantCulture);
        }
        catch (Exception)
        {
            return defVal;
        }
    }

    private static Dictionary<string, int> ToIntDictionary(Hashtable data)
    {
        Dictionary<string, int> result = new Dictionary<string, int>();
        if (data != null)
        {
            foreach (DictionaryEntry entry in data)
            {
                // Keys become strings and values go through ToLong with default 0, then the int
                // cast.
                result[entry.Key.ToString()] = (int)ToLong(entry.Value, 0);
            }
        }
        return result;
    }

    private static Dictionary<string, long> ToLongDictionary(Hashtable data)
    {
        Dictionary<string, long> result = new Dictionary<string, long>();
        if (data != null)
        {
            foreach (DictionaryEntry entry in data)
            {
                result[entry.Key.ToString()] = ToLong(entry.Value, 0);
            }
        }
        return result;
    }

    #endregion
}
