/*
 * Drives the lobby room screens. SetupRoomList sorts rooms by type and hands them, with
 * competition flags, to a fixed set of RoomWidgets. SetupTranditionalRooms rebuilds a list from a
 * prefab, adding recommendation and online counts. DoSwitching slides between the recommended and
 * traditional views with a 1.5-second tween and changes direction on each call.
 * RefreshRoomOnlinesData updates the online counts on the built list.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 类型 ： MonoBehaviour
/// </summary>

public class RoomController : MonoBehaviour
{
    #region 公共字段
    /// <summary>
    /// 房间许换组件
    /// </summary>
    public SelectorWidget roomSelector;
    /// <summary>
    /// 传统房间内容
    /// </summary>
    public Transform tradRoomContent;
    /// <summary>
    /// 传统房间背景
    /// </summary>
    public Transform tradBgTable;
    /// <summary>
    /// 传统房间列表
    /// </summary>
    public Transform tradRoomList;
    /// <summary>
    /// 滚动组件
    /// </summary>
    public UIScrollView scrollView;
    /// <summary>
    /// 推荐房间内容
    /// </summary>
    public Transform recrRoomContent;
    /// <summary>
    /// 底部工具条
    /// </summary>
    public Transform bottomBar;
    #endregion

    #region 私有字段
    /// <summary>
    /// 当前选择标签
    /// </summary>
    private int curSelectIndex = 0;
    /// <summary>
    /// 动画组件
    /// </summary>
    private UITweener tweener;
    /// <summary>
    /// 传统房间位置
    /// </summary>
    private Vector3 cachePos_Trad;
    /// <summary>
    /// 推荐房间位置
    /// </summary>
    private Vector3 cachePos_Rec;
    #endregion

    /// <summary>
    /// Fixed widget slots that SetupRooms fills by index.
    /// </summary>
    public RoomWidget[] roomWidgeList;

    private void Start()
    {
        // Starting positions are cached so each switch can reset the incoming view before sliding
        // it in.
        cachePos_Trad = tradBgTable.localPosition;
        cachePos_Rec = recrRoomContent.localPosition;
    }

    //刷新房间数据
    public void SetupRoomList(List<RoomInfo> roomList)
    {
        if (roomList == null)
        {
            return;
        }
        Debug.LogError("____roomList.count______*:" + roomList.Count);

        // Sorts the caller's list in place by ascending roomType. List.Sort is not stable, so
        // rooms of the same type may change order.
        roomList.Sort((RoomInfo x, RoomInfo y) =>
        {
            if (x.roomType < y.roomType)
                return -1;

            if (x.roomType > y.roomType)
                return 1;

            return 0;

        });

        SetupRooms(roomList,GameApplication.RoomComprtionList);
    }

    public void SetupRooms(List<RoomInfo> roomList,List<string> roomCompetionList)
    {
        Debug.LogError("_____:"+ roomList.Count+ "______():"+ roomWidgeList.Length);
        if (roomWidgeList != null && roomWidgeList.Length > 0)
        {
            for (int i = 0; i < roomWidgeList.Length; i++)
            {
                RoomWidget room = roomWidgeList[i];

                // Widget i takes room i only if that room exists, and extra widgets keep their
                // earlier room. For example, 3 widgets, 2 rooms and flags ["1","0"] mark widget 0
                // as competing and widget 1 as not, and leave widget 2 unchanged.
                if(roomList.Count >= i+1)
                    room.roomInfo = roomList[i];
                if (roomCompetionList.Count >= i + 1)
                {
                    // Only the exact text "1" turns the competition tag on, and widgets past the
                    // end of the flag list are left as they were.
                    if (roomCompetionList[i] == "1")
                    {
                        room.competion_tag.gameObject.SetActive(true);
                        room.is_competing = true;
                    }
                    else
                    {
                        room.competion_tag.gameObject.SetActive(false);
                        room.is_competing = false;
                    }
                }
            }
        }
    }

    public static void ShowRooms(List<RoomInfo> roomList)
    {
        for (int i = 0; i < roomList.Count; i++)
        {
            RoomInfo room = roomList[i];
            Debug.LogError("__________#:" + room.roomid + "   "+room.baseAnte);
        }
    }

    public void SetupTranditionalRooms(List<RoomInfo> roomList)
    {
        Debug.LogError("___……___@:房间列表");

        // 清理房间
        for (int i = tradRoomList.childCount - 1; i >= 0; i--)
        {
            // The loop walks backwards because detaching a child shifts the indices. Each child is
            // detached before Destroy because Unity destroys objects only at the end of the frame,
            // and detaching keeps them out of the grid reposition below.
            Transform room = tradRoomList.GetChild(i);
            room.parent = null;
            room.gameObject.SetActive(false);
           
            Destroy(room.gameObject);
        }

        // 获取预制好的房间
        GameObject roomPrototype = Res.LoadGameObject(Res.Prefabs.TRADITIONA_ROOM);
        if (roomPrototype == null)
        {
            Log.Error("Can not Load Room Object.");
            return;
        }
        roomPrototype.name = "Prototype";

        // 获取房间中的在线数据
        Dictionary<string, List<string>> onLineData = null;
        if (GameApplication.sChatServerNotifier != null)
        {
            onLineData = GameApplication.sChatServerNotifier.RoomOnLineData;
        }

        // 获取推荐房间
        string recommondRoomId = GameApplication.sRoomData.GetRecommondRoom();
        RoomWidget recommondRoom = null;

        // 刷新房间列表
        foreach (RoomInfo data in roomList)
        {
            GameObject roomObj = Instantiate(roomPrototype) as GameObject;
            roomObj.name = "Room" + data.roomid;
            GameUtils.InitTransform(roomObj.transform, tradRoomList);
            roomObj.layer = tradRoomList.gameObject.layer;

            RoomWidget widget = roomObj.GetComponent<RoomWidget>();
            widget.roomInfo = data;
            Debug.LogError("___________#SetupTranditionalRooms:" + widget.roomInfo.roomid+ "    "+widget.roomInfo.baseAnte);
            if (!string.IsNullOrEmpty(recommondRoomId))
            {
                // A room is marked recommended when its id text equals the recommended room id.
                widget.IsRecommond = recommondRoomId.Equals(data.roomid.ToString());
                recommondRoom = widget;
            }

            if (onLineData != null )
            {
                if (onLineData.ContainsKey(data.roomid.ToString()))
                {
                    // The online count is the number of entries stored for the room id. Rooms
                    // without an entry, or with no chat data at all, show 0.
                    widget.OnlineCount = onLineData[data.roomid.ToString()].Count;
                    continue;
                }
            }
            widget.OnlineCount = 0;
        }

        UIGrid grid = tradRoomList.GetComponent<UIGrid>();
        if (grid != null)
        {
            grid.Reposition();
        }

        Res.Dump(Res.Prefabs.TRADITIONA_ROOM, roomPrototype);

        roomPrototype.transform.parent = null;
        roomPrototype.SetActive(false);
        // The prototype is detached, hidden and destroyed at once so it does not remain in the
        // scene.
        DestroyImmediate(roomPrototype);
    }

    private void ScrollToRecommondRoom(RoomWidget recommond)
    {
        if (recommond == null)
        {
            return;
        }

        UIGrid rooms = tradRoomList.GetComponent<UIGrid>();

        int index = 0;
        for (index = 0; index < tradRoomList.childCount; index++)
        {
            var room = tradRoomList.GetChild(index);
            if (room.gameObject.Equals(recommond.gameObject))
            {
                break;
            }
        }

        Debug.LogError("___________________*:" + System.DateTime.Now);

        // If the widget was not found, index equals childCount and nothing scrolls. The first
        // three columns count as visible, and each further column shifts the view left by 300
        // units, so index 5 moves it by -600 on x.
        if (index < tradRoomList.childCount)
        {
            int invisibleColumns = index - 3;
            if (invisibleColumns > 0)
            {
                scrollView.MoveRelative(new Vector3(-1 * invisibleColumns * 300f, 0, 0));
            }
        }
    }

    /// <summary>
    /// 执行房间选择动画
    /// </summary>
    public void DoSwitching()
    {
        // Distances in local units: list 350, table 820 + 316 = 1136, bottom bar 1136 - 496 = 640.
        float listOffset = 350;
        float tableOffset = 820 + 316;
        float bottomOffset = 1136 - 496;

        // IsSwitching stays raised for the length of the tween and is lowered in its final step.
        roomSelector.IsSwitching++;

        // 推荐房间视图
        if (curSelectIndex == 0)
        {
            // The recommended view is reset and pushed right by the table distance. It then slides
            // in as the traditional table slides out to the left.
            recrRoomContent.localPosition = cachePos_Rec;
            // 修正位置
            GameUtils.MoveBy(recrRoomContent, Vector3.right, tableOffset);
            recrRoomContent.gameObject.SetActive(true);

            tweener = TweenFunc.Begin(tradRoomContent.gameObject, 1.5f, (factor, isFinished) =>
                {
                    // 房间列表向下滚动
                    float moveLen = Mathf.Lerp(0f, listOffset, factor);
                    // Each step moves by a fraction of what is still left and subtracts that, so a
                    // step with factor 1 moves the whole remainder. For example, with 350 left,
                    // factor 0.5 moves 175 and leaves 175.
                    GameUtils.MoveBy(tradRoomList, Vector3.up, moveLen);
                    listOffset -= moveLen;

                    // 桌面向左推移
                    float tabFactor = factor - 0.2f;
                    // The table waits out the first 20% of the tween and then uses the rest, so
                    // factor 0.6 gives (0.6 - 0.2) / 0.8 = 0.5.
                    tabFactor = tabFactor > 0 ? tabFactor / 0.8f : 0;
                    moveLen = Mathf.Lerp(0f, tableOffset, tabFactor);
                    GameUtils.MoveBy(tradBgTable, Vector3.left, moveLen);
                    GameUtils.MoveBy(recrRoomContent, Vector3.left, moveLen);

                    tableOffset -= moveLen;

                    moveLen = Mathf.Lerp(0f, bottomOffset, factor);
                    GameUtils.MoveBy(bottomBar, Vector3.down, moveLen);
                    bottomOffset -= moveLen;

                    if (isFinished)
                    {
                        // The traditional content is hidden, and its list is made active again so
                        // it is ready when that view returns.
                        tradRoomContent.gameObject.SetActive(false);
                        tradRoomList.gameObject.SetActive(true);

                        roomSelector.IsSwitching--;
                    }
                });          
            tweener.method = UITweener.Method.EaseInOut;

        }
        // 传统房间视图
        else if (curSelectIndex == 1)
        {
            // The traditional table is reset and pushed right, and its list stays hidden until
            // late in the tween.
            tradBgTable.localPosition = cachePos_Trad;
            // 修正位置
            GameUtils.MoveBy(tradBgTable, Vector3.right, tableOffset);
            tradRoomContent.gameObject.SetActive(true);
            tradRoomList.gameObject.SetActive(false);

            tweener = TweenFunc.Begin(tradRoomContent.gameObject, 1.5f, (factor, isFinished) =>
                {
                    // 桌子和房间列表往右推移
                    float moveLen = Mathf.Lerp(0f, tableOffset, factor);
                    //推移容器的大小计算推移列表不同
                    GameUtils.MoveBy(tradBgTable, Vector3.left, moveLen);
                    GameUtils.MoveBy(recrRoomContent, Vector3.left, moveLen);
                    tableOffset -= moveLen;

                    float listFactor = factor - 0.5f;
                    // The bottom bar moves only in the second half. listFactor reaches 0.4 at
                    // factor 0.7, which is when the list reappears.
                    listFactor = listFactor > 0 ? listFactor / 0.5f : 0;
                    if(listFactor >= 0.4f)
                    {
                        tradRoomList.gameObject.SetActive(true);
                    }
                    moveLen = Mathf.Lerp(0f, bottomOffset, listFactor);
                    GameUtils.MoveBy(bottomBar, Vector3.up, moveLen);
                    bottomOffset -= moveLen;

                    if (isFinished)
                    {
                        recrRoomContent.gameObject.SetActive(false);

                        roomSelector.IsSwitching--;
                    }
                });

        }

        // Toggles between 0 and 1 after the tween starts, so the next call runs the other branch.
        curSelectIndex = ++curSelectIndex % 2;
    }

    /// <summary>
    /// 刷新房间在线人数
    /// </summary>
    /// <param name="onlineData"> 房间中的在线人数 </param>
    public void RefreshRoomOnlinesData(Dictionary<string, int> onlineData)
    {
        // Passing true includes inactive widgets, and rooms missing from the data are set to 0.
        RoomWidget[] widgets = tradRoomList.GetComponentsInChildren<RoomWidget>(true);
        foreach (RoomWidget r in widgets)
        {
            string roomId = r.roomInfo.roomid.ToString();
            if (onlineData.ContainsKey(roomId))
            {
                r.SetRoomOnLine(onlineData[roomId]);
            }
            else
            {
                r.SetRoomOnLine(0);
            }
        }
    }
}
