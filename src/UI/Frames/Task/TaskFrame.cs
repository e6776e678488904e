/*
 * Shows the player's daily and system tasks and handles claiming their rewards. Task data lives in
 * static fields shared across frame instances: ParseTaskList fills msTaskList with task
 * definitions from a Hashtable, then fetches per-player progress over HTTP and merges it into the
 * same beans, counting finished but unclaimed tasks. Whenever a list finishes loading or
 * refreshing, the callback in _sOnLoaded, set by an open frame, rebuilds the item rows, and the
 * hall's bonus animation is switched by that count. Claiming sends a command to the chat server
 * whose reply comes back through OnGetTaskBonus, registered in OnActive and removed in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TaskFrame : UIFrame
{
    /// <summary>
    /// Typed view over key/value task data: each property reads or writes one key through GET/SET,
    /// with the literal as the value returned when the key is absent.
    /// </summary>
    public class TaskBean : DependencyBean
    {
        public int taskId
        {
            get
            {
                // An absent tid reads as 1001.
                return GET("tid", 1001);
            }
            set
            {
                SET("tid", value);
            }
        }

        public int taskType
        {
            get
            {
                // Defaults to 1, which SetupTaskList places in the daily grid.
                return GET("type", 1);
            }
            set
            {
                SET("type", value);
            }
        }

        public int taskCategory
        {
            get
            {
                // For entries merged from the HTTP list this key is built from state, rtype and
                // ctype text in ParseTaskList; GoAheadTask routes on it.
                return GET("category", 0);
            }
            set
            {
                SET("category", value);
            }
        }

        public int awardType
        {
            get
            {
                // 0 means the award is gold; any other value is shown and animated as stars.
                return GET("btype", 0);
            }
            set
            {
                SET("btype", value);
            }
        }

        public int award
        {
            get
            {
                return GET("bvalue", 0);
            }
            set
            {
                SET("bvalue", value);
            }
        }

        public string title
        {
            get
            {
                return GET("title", string.Empty);
            }
            set
            {
                SET("title", value);
            }
        }

        public string description
        {
            get
            {
                return GET("desc", string.Empty);
            }
            set
            {
                SET("desc", value);
            }
        }

        public int state
        {
            get
            {
                // Read by IsDone as done at 1 or more and by HasAcceptedAward as claimed at
                // exactly 2.
                return GET("state", 0);
            }
            set
            {
                SET("state", value);
            }
        }

        public int targetScore
        {
            get
            {
                return GET("total", 0);
            }
            set
            {
                SET("total", value);
            }
        }

        public int curScore
        {
            get
            {
                return GET("num", 0);
            }
            set
            {
                SET("num", value);
            }
        }

        public bool IsDone
        {
            get
            {
                // Done when state is 1 or more, or progress strictly exceeds the target: num 5 of
                // total 5 with state 0 is not done, num 6 is.
                return state >= 1 || curScore > targetScore;
            }
        }

        public bool HasAcceptedAward
        {
            get
            {
                return state == 2;
            }
        }
    }

    // Arguments used to load data.
    private static bool _sIsLoading = false;
    /// <summary>
    /// Rebuild callback of the open frame; run after a parse or refresh, cleared in OnDestroy.
    /// </summary>
    private static VoidDelegate _sOnLoaded = null;
    public static bool ShouldAsyncTask = false;
    /// <summary>
    /// Finished tasks whose award is not yet claimed; reset on each parse or refresh and
    /// decremented per claimed bonus.
    /// </summary>
    private static int canAcceptTaskCount = 0;

    // Task control data.
    private static Dictionary<int, TaskBean> msTaskList = null;

    public WhirlyProgress loading;

    public UIGrid dailyTask;

    public UIGrid sysTask;

    public GameObject noTaskHint;

    /// <summary>
    /// Rows of this frame keyed by task id, so a rebuild rebinds existing rows instead of cloning
    /// new ones.
    /// </summary>
    private Dictionary<int, TaskItem> mTaskItems = null;

    public static bool HasUnAcceptTask
    {
        get{
            return canAcceptTaskCount > 0;
        }
    }

    // Regist event handler
    public override void OnActive()
    {
        base.OnActive();
        if(GameApplication.sChatServerNotifier != null)
            GameApplication.sChatServerNotifier.LoadTaskList();

        // No data yet: show loading, register SetupTaskList to run when data arrives, and arm a
        // 10-second timeout.
        if(msTaskList == null)
        {
            loading.Show();
            LoadTaskDataAsync(SetupTaskList);
            // Invoke looks the method up by name, so renaming LoadingTimeOut stops the timeout
            // from running.
            Invoke("LoadingTimeOut", 10f);
            Debug.LogError("0____________________LoadTaskDataAsync");
        }
        else
        {
            Debug.LogError("1____________________SetupTaskList");
            SetupTaskList();
            // Cached data is drawn now, and the callback is set so a later parse or refresh
            // redraws this frame.
            _sOnLoaded = SetupTaskList;
        }

        // Tag 0 matches the check in OnGetTaskBonus.
        GameApplication.sGameProxy.RegisterGetTaskBonus(0, OnGetTaskBonus);
    }

    private static void LoadTaskDataAsync(VoidDelegate loadFinish)
    {
        // Only records the callback and marks loading; the data itself is parsed by the Hashtable
        // overload, which clears the flag. A second call while loading replaces the callback.
        _sOnLoaded = loadFinish;
        if(_sIsLoading)
            return;
        else
            _sIsLoading = true;
    }

    private void LoadingTimeOut()
    {
        // The flag is still set if no complete answer cleared it within 10 seconds; the alert's
        // confirm button closes the frame.
        if (_sIsLoading)
        {
            _sIsLoading = false;
            loading.Dismiss(true);
            AlertDialogBuilder.Builde(GameUtils.GetRootPanel().transform)
                .SetContent(Localization.Get("network_unreachable"))
                .SetNegativeButton(false, null)
                .SetPositiveButton(true, (GameObject go)=>{
                    CloseFrame(false);
                })
                .Show();
        }
    }

    public static void LoadTaskDataAsync(Hashtable hashData)
    {
        Debug.LogError("_________________________@LoadTaskDataAsync");
        ShouldAsyncTask = false;
        ParseTaskList(hashData);
    }

    private static void ParseTaskList(Hashtable hashData)
    {
        Debug.LogError("Task Info From Server_________@:" + hashData.toJson());
        int count = GameUtils.GetJsonIntSafely(hashData, "count", 0);
        // An empty list clears the loading flag and runs the callback at once, leaving any earlier
        // msTaskList untouched and skipping the HTTP query.
        if(count <= 0)
        {
            _sIsLoading = false;
            if(_sOnLoaded != null)
                _sOnLoaded();
            return;
        }

        canAcceptTaskCount = 0;
        // Rebuilding clears the old definitions; Dictionary.Add throws if two entries share a tid.
        ArrayList taskList = GameUtils.GetJsonValueSafely(hashData, "task") as ArrayList;
        if(taskList != null)
        {
            if(msTaskList == null)
            {
                msTaskList = new Dictionary<int, TaskBean>();
            }
            else
            {
                msTaskList.Clear();
            }

            foreach(object data in taskList)
            {
                Hashtable task = data as Hashtable;

                TaskBean taskBean = new TaskBean();
                GameUtils.ExtractJsonToTable(task.toJson(), taskBean);

                msTaskList.Add(taskBean.taskId, taskBean);
            }
        }
        
                    // The query string carries the cached session; the reply is parsed as JSON
                    // text.
                    string url = GameConfigs.sgHttpServerUrl + "/main/task.php?sk=" + PlayerManager.cachedSession;
        Debug.LogError("_________task___url___:" + GameConfigs.sgHttpServerUrl + "/main/task.php");
        GameUtils.ExecQuery(url, (object data2)=>{
                // A null or undecodable reply returns without clearing _sIsLoading, so an open
                // frame's timeout alert still appears.
                if(data2 == null)
                {
                    return;
                }

                hashData = MiniJSON.jsonDecode(data2.ToString()) as Hashtable;
                if(hashData == null)
                {
                    return;
                }
                int ret = GameUtils.GetJsonIntSafely(hashData, "ret", 0);
                // Only ret 0 is merged; other values are logged and leave the loading flag set.
                if(ret == 0)
                {
                    ArrayList tList = GameUtils.GetJsonValueSafely(hashData, "list") as ArrayList;
                    if(tList != null)
                    {
                        foreach(object data in tList)
                        {
                            Hashtable task = data as Hashtable;
                            int tid = GameUtils.GetJsonIntSafely(task, "tid", 0);
                            // Progress entries for tids missing from the definitions are logged
                            // and skipped.
                            if(msTaskList.ContainsKey(tid))
                            {
                                TaskBean taskBean = msTaskList[tid];
                                if(taskBean != null)
                                {
                                    if(task.ContainsKey("state"))
                                    {
                                        // The state, rtype and ctype values are joined as text
                                        // into category, e.g. 2, 3 and 0 give "230"; state is then
                                        // removed so the merge below leaves the bean's own state
                                        // unchanged.
                                        task.Add("category", task["state"].ToString() + task["rtype"].ToString() + task["ctype"].ToString());
                                        task.Remove("state");
                                    }
                                    GameUtils.ExtractJsonToTable(task.toJson(), taskBean);
                                    msTaskList[tid] = taskBean;

                                    // Counted after the merge, so it reflects the updated state
                                    // and progress.
                                    if(taskBean.IsDone && !taskBean.HasAcceptedAward)
                                        canAcceptTaskCount++;
                                }
                            }
                            else
                            {
                                Log.Error("Some task not exit in Task Serve List.");
                            }
                        }
                    }

                    // Loading ends before the callback runs; an exception in it is logged so the
                    // hall animation update below still happens.
                    _sIsLoading = false;
                    try
                    {
                        if(_sOnLoaded != null)
                            _sOnLoaded();
                    }
                    catch(Exception e)
                    {
                        Log.Exception(e);
                    }

                    // The hall badge is toggled only when the hall UI is up.
                    if(GameApplication.IsInHall && GameApplication.sHallManager.UIIsReady)
                        GameApplication.sHallManager.EnableTaskBonusAvailableAnim(canAcceptTaskCount > 0);
                }
                else
                {
                    Log.Error("Get Task Lsit from Php error.");
                }
            }, BGHttpRequest.RequestType.TEXT, false);     
    }

    /// <summary>
    /// Merges an update into existing beans only; unknown tids are logged and not added. Unlike a
    /// parse, it leaves _sIsLoading alone.
    /// </summary>
    private static void RefreshTaskList(Hashtable hashData)
    {
        Debug.LogError("Refresh Info From Server_________@:" + hashData.toJson());
        if(hashData == null)
            return;

        // The count restarts and is rebuilt from the entries in this update only.
        canAcceptTaskCount = 0;
        int count = GameUtils.GetJsonIntSafely(hashData, "count", 0);
        ArrayList taskList = GameUtils.GetJsonValueSafely(hashData, "task") as ArrayList;
        if(taskList != null)
        {
            if(msTaskList == null)
            {
                Log.Error("Task is null, maybe you should load task before refresh this.");
                msTaskList = new Dictionary<int, TaskBean>();
            }

            foreach(object data in taskList)
            {
                Hashtable task = data as Hashtable;
                int tid = GameUtils.GetJsonIntSafely(task, "tid", 0);
                if(msTaskList.ContainsKey(tid))
                {
                    TaskBean taskBean = msTaskList[tid];
                    if(taskBean != null)
                    {
                        GameUtils.ExtractJsonToTable(task.toJson(), taskBean);
                        msTaskList[tid] = taskBean;

                        if(taskBean.IsDone && !taskBean.HasAcceptedAward)
                            canAcceptTaskCount++;
                    }
                }
                else
                {
                    Log.Error("More Task loaded, but not show right now!!!");
                }
            }

            try
            {
                if(_sOnLoaded != null)
                    _sOnLoaded();
            }
            catch (Exception e)
            {
                Log.Exception(e);
            }

            if(GameApplication.IsInHall && GameApplication.sHallManager.UIIsReady)
                GameApplication.sHallManager.EnableTaskBonusAvailableAnim(canAcceptTaskCount > 0);
        }
        else
        {
            Log.Error("Task List is null.");
        }
    }

    /// <summary>
    /// 建立任务列表
    /// </summary>
    private void SetupTaskList()
    {
        Log.Error("Setup Task List.");

        // The spinner is dismissed first so it is hidden in the empty case too.
        if(loading.IsShowing())
            loading.Dismiss(false);

        // With no tasks only the hint is shown.
        if(msTaskList == null || msTaskList.Count <= 0)
        {
            Log.Error("No Task Data.");
            noTaskHint.SetActive(true);
            return;
        }

        noTaskHint.SetActive(false);
        
        // The prefab is loaded on each rebuild and handed back through Res.Dump at the end.
        GameObject taskPrefab = Res.LoadGameObject(Res.Prefabs.TASK_ITEM); // Multiple loaded.
        if(taskPrefab == null)
            return;

        if(mTaskItems == null)
            mTaskItems = new Dictionary<int , TaskItem>();

        foreach(int taskId in msTaskList.Keys)
        {
            TaskBean taskBean = msTaskList[taskId];
            if(taskBean == null)
                continue;
            // An existing row just gets the bean again, which redraws it.
            if(mTaskItems.ContainsKey(taskBean.taskId))
            {
                mTaskItems[taskBean.taskId].TaskData = taskBean;
                continue;
            }

            GameObject taskObject = (GameObject)Instantiate(taskPrefab);

            // Type 1 goes to the daily grid, every other type to the system grid.
            if(taskBean.taskType == 1)
            {
                GameUtils.InitTransform(taskObject.transform, dailyTask.transform);
            }
            else
            {
                GameUtils.InitTransform(taskObject.transform, sysTask.transform);
            }

            TaskItem taskItem = taskObject.GetComponent<TaskItem>();
            taskItem.taskFrame = this;
            taskItem.TaskData = taskBean;


            if(mTaskItems.ContainsKey(taskBean.taskId))
            {
                mTaskItems[taskBean.taskId] = taskItem;
            }
            else
            {
                mTaskItems.Add(taskBean.taskId, taskItem);
            }
        }

        // Both grids are laid out after all rows are added.
        dailyTask.Reposition();
        sysTask.Reposition();

        Res.Dump(Res.Prefabs.TASK_ITEM, taskPrefab);
    }

    public void GoAheadTask(TaskItem task)
    {
        // The frame closes before navigation. Category 4 selects room selector item 1, 220, 230
        // and 240 enter rooms "2", "3" and "4", and anything else enters the recommended room when
        // there is one.
        CloseFrame(false);

        if(task.TaskData.taskCategory == 4)
        {
            GameApplication.sHallManager.roomCtrl.roomSelector.OnItemSelect(1);
        }
        else if(task.TaskData.taskCategory == 220)
            GameApplication.sHallManager.PlaceEnterRoom("2");
        else if(task.TaskData.taskCategory == 230)
            GameApplication.sHallManager.PlaceEnterRoom("3");
        else if(task.TaskData.taskCategory == 240)
            GameApplication.sHallManager.PlaceEnterRoom("4");
        else
        {
            string recRoom = GameApplication.sRoomData.GetRecommondRoom();
            if(!string.IsNullOrEmpty(recRoom))
                GameApplication.sHallManager.PlaceEnterRoom(recRoom);
        }
    }

    public void AcceptReward(int id)
    {
        // The spinner stays up until OnGetTaskBonus dismisses it.
        loading.Show();
        ((SocketGameProxy)GameApplication.sGameProxy).SendCmdToChatServer(CmdType.CMD_TASK_BONUS, id.ToString());
    }

    public void OnGetTaskBonus(int tag, object[] args)
    {
        if(tag == 0)
        {
            if(loading.IsShowing())
                loading.Dismiss(false);

            Hashtable bonusData = args[0] as Hashtable;
            // The result code is read from "rel"; only 0 applies the bonus.
            int ret = GameUtils.GetJsonIntSafely(bonusData, "rel", 0);
            if(ret == 0)
            {
                long id = GameUtils.GetJsonIntSafely(bonusData, "tid", 0);
                int state = GameUtils.GetJsonIntSafely(bonusData, "state", 0);

                if(msTaskList.ContainsKey((int)id))
                {
                    // The new state is stored and the row rebound so it redraws; awardType 0 plays
                    // the gold animation, others the star one, with award as the amount.
                    msTaskList[(int)id].state = state;
                    mTaskItems[(int)id].TaskData = msTaskList[(int)id];

                    if(msTaskList[(int)id].awardType == 0)
                        GameApplication.sHallManager.ShowObtainGoldAnim(msTaskList[(int)id].award);
                    else
                        GameApplication.sHallManager.ShowObtainStarAnim(msTaskList[(int)id].award);
                }

                // Player balances change with the award, so user info is synced.
                PlayerManager.AsyncUserInfoIfNeed(null);

                // One fewer claimable task; the hall badge follows the new count.
                canAcceptTaskCount--;
                if(GameApplication.IsInHall && GameApplication.sHallManager.UIIsReady)
                {
                    if(canAcceptTaskCount <= 0)
                        GameApplication.sHallManager.EnableTaskBonusAvailableAnim(false);

                    GameApplication.sHallManager.EnableTaskBonusAvailableAnim(canAcceptTaskCount > 0);
                }
            }
        }
    }

    // Deal with switching tab event.
    public void OnSwitchedTabs(UIScrollView scroller)
    {
        // Scrolls back to the start of the newly shown tab's list.
        scroller.ResetPosition();
    }

    void OnDestroy()
    {
        // Drops the static callback so no later load calls into this destroyed frame, and removes
        // the bonus handler added in OnActive.
        _sOnLoaded = null;
        GameApplication.sGameProxy.UnRegisterGetTaskBonus(OnGetTaskBonus);
    }
}
