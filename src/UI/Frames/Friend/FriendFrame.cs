/*
 * Drives the friends screen: it fills a grid of FriendItem rows from PlayerManager.friendList,
 * shows the details of one selected friend, and runs search, add, delete and follow requests
 * against the friends server URL. Init builds the list, loading it first when it is null, and
 * OnActive marks the frame active; whichever of SetupFriendList and OnActive runs last selects the
 * first row, tracked through _hasSetupList and _isFrameActive. Rows keep a reference back to this
 * frame and call SetCurSelectFriend when clicked, and search rows call AddFriend. Server replies
 * arrive in GameUtils.ExecQuery callbacks that change both PlayerManager.friendList and the grid
 * children, keeping the two in step.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class FriendFrame : UIFrame
{
    /// <summary>
    /// Parent grid of the FriendItem rows; its child 0 is taken as the default selection, so the
    /// grid's order decides which friend is picked first.
    /// </summary>
    public UIGrid friendsContainer;

    public FriendDetail friendDetail;

    public WhirlyProgress loading;

    public GameObject optButtons;

    public GameObject selectIndicator;

    public GameObject noFriendHint;


    /// <summary>
    /// Parent grid of FriendSearchItem rows, emptied by CleanSearchResult before each new result
    /// list or tab switch.
    /// </summary>
    public UIGrid searchContainer;

    public WhirlyProgress searchLoading;

    /// <summary>
    /// Group of labels for the selected friend's panel; SetCurSelectFriend writes every label and
    /// toggles gameObject.
    /// </summary>
    [Serializable]
    public class FriendDetail
    {
        public GameObject gameObject;

        public UILabel  name;
        public UILabel  id;
        public UILabel  golds;
        public UILabel  level;
        public UILabel  winRate;
        public UILabel  winDesc;
        public UILabel  charm;
        public UILabel  userSignature;
    }

    /// <summary>
    /// Set in Init and cleared in OnClose; a friend list that finishes loading after the frame has
    /// closed is ignored by SetupFriendList.
    /// </summary>
    private bool _isFrameShowing = false;

    /// <summary>
    /// Set in OnActive and never cleared in this class.
    /// </summary>
    private bool _isFrameActive = false;

    /// <summary>
    /// True once rows exist; ShowNoFriend sets it to the opposite of its argument, so OnActive
    /// never reads child 0 of an empty grid.
    /// </summary>
    private bool _hasSetupList = false;

    public override void Init(Transform parent)
    {
        base.Init(parent);
        _isFrameShowing = true;
        optButtons.SetActive(false);
        friendDetail.gameObject.SetActive(false);
        
        // 先显示进度圈再加载数据
        if (PlayerManager.friendList == null)
        {
            // A null list means it has not been loaded yet; SetupFriendList runs as the load
            // callback and dismisses the spinner. A list that is already loaded, even an empty
            // one, is used at once.
            loading.Show();
            PlayerManager.LoadFriendList(SetupFriendList);   
        }
        else
        {
            SetupFriendList();
        }        
    }


    public override void OnActive()
    {
        base.OnActive();
        _isFrameActive = true;

        if (_hasSetupList)
        {
            // Covers the case where the rows were built before the frame became active.
            FriendItem curFirstFriend = friendsContainer.GetChild(0).GetComponent<FriendItem>();
            SetCurSelectFriend(curFirstFriend);
        }

        // Marks the grid's parent UIPanel dirty so it rebuilds its drawing of the rows after
        // activation.
        UIPanel panel = friendsContainer.transform.parent.GetComponent<UIPanel>();
        panel.SetDirty();
    }

    public override void OnClose()
    {
        base.OnClose();
        _isFrameShowing = false;
    }



    private void SetupFriendList()
    {
        if (!_isFrameShowing)
        {
            return;
        }
        if (loading.IsShowing())
        {
            loading.Dismiss();
        }

        List<Player> list = PlayerManager.friendList;
        // A null or empty list shows the hint and clears the selection instead of building rows.
        if (list == null || list.Count < 1)
        {
            ShowNoFriend(true);
            return;
        }
        ShowNoFriend(false);
        
        // 好友列表
        foreach (Player player in list)
        {
            // One prefab instance per player, parented to the grid; the FriendItem's PlayerInfo
            // setter fills the row's labels and avatar.
            GameObject itemObj = Res.LoadGameObject(Res.Prefabs.FRIEND_ITEM);
            GameUtils.InitTransform(itemObj.transform, friendsContainer.transform);
            FriendItem friendItem = itemObj.GetComponent<FriendItem>();
            if (friendItem != null)
            {
                friendItem.PlayerInfo = player;
                friendItem.friendFrame = this;
            } 
        }
        friendsContainer.Reposition();

        // 加载完了默认第一个
        _hasSetupList = true;
        // When the frame is not active yet, OnActive makes this selection instead.
        if (_isFrameActive)
        {
            FriendItem curFirstFriend = friendsContainer.GetChild(0).GetComponent<FriendItem>();
            SetCurSelectFriend(curFirstFriend);
        }
    }


    public void OnSelectedFriendListTab()
    {
        friendsContainer.Reposition();
    }

    public void OnSelectedSearchFriendTab()
    {
        // Switching to the search tab always starts from an empty result list.
        CleanSearchResult();
        searchContainer.Reposition();
    }

    public void CleanSearchResult()
    {
        FriendSearchItem[] items = searchContainer.transform.GetComponentsInChildren<FriendSearchItem>();
        
        foreach (FriendSearchItem item in items)
        {
            item.gameObject.SetActive(false);

            // DestroyImmediate removes the row at once, so a Reposition or a new result list in
            // the same frame no longer sees it.
            DestroyImmediate(item.gameObject);
        }
    }

    public void ShowNoFriend(bool noFriend)
    {
        noFriendHint.SetActive(noFriend);
        _hasSetupList = !noFriend;

        // 没有好友的时候清除选中的好友
        if (noFriend)
        {
            SetCurSelectFriend(null);
        }
    }


    /// <summary>
    /// Row whose friend the detail panel shows, or null when nothing is selected; DeleteFriend acts
    /// on it, and AddFriend selects a new row only while it is null.
    /// </summary>
    private FriendItem _curSelectFriend;

    /// <summary>
    /// Null hides the detail panel and the indicator; any row fills every detail label from its
    /// Player, shows the action buttons and slides the indicator onto the row.
    /// </summary>
    public void SetCurSelectFriend(FriendItem friendItem)
    {
        _curSelectFriend = friendItem;

        // 没有好友时隐藏好友详情
        if (friendItem == null)
        {
            friendDetail.gameObject.SetActive(false);
            selectIndicator.SetActive(false);
            return;
        }
        Player friendInfo = friendItem.PlayerInfo;
        Debug.Log("@@__________friendInfo:" + friendInfo);
        friendDetail.gameObject.SetActive(true);
        friendDetail.name.text = string.Format(Localization.Get("user_name"), friendInfo.nickname);
        friendDetail.id.text = string.Format(Localization.Get("user_id"), friendInfo.Uid);
        // The custom format "#,##" turns 0 into an empty string, so zero is printed plainly; e.g.
        // 1234567 becomes 1,234,567, with the group separator taken from the current culture.
        if (friendInfo.Golds != 0)
        {
            friendDetail.golds.text = Localization.Get("user_golds") + friendInfo.Golds.ToString("#,##");
        }
        else
        {
            friendDetail.golds.text = Localization.Get("user_golds") + friendInfo.Golds;
        }
        friendDetail.level.text = "LV." + friendInfo.Level;
        friendDetail.charm.text = string.Format(Localization.Get("user_charm"), friendInfo.Charms);
        friendDetail.userSignature.text = friendInfo.SignatureStr;

        // calc win rate
        int total  = friendInfo.GameRounds;
        int win    = friendInfo.WinRounds;
        if(total > 0)
        {
            // Example: 3 wins out of 4 rounds gives 0.75, which the "P" format prints as a
            // percentage such as 75.00% (digits and symbol follow the culture); lost is then 4 - 3
            // = 1.
            string       rate  = ( (float) win / (float) total).ToString("P");
            friendDetail.winRate.text = string.Format(Localization.Get("user_win_rate"), rate);
            
            int lost = total - win;
            friendDetail.winDesc.text = string.Format(Localization.Get("user_win_desc"), win.ToString(), lost.ToString());
        }
        else
        {
            // With no rounds played no division is done, and fixed zero texts are shown.
            friendDetail.winRate.text = string.Format(Localization.Get("user_win_rate"), "0.0%");
            friendDetail.winDesc.text = string.Format(Localization.Get("user_win_desc"), "0", "0");
        }


        optButtons.SetActive(true);
        // Both positions are captured before the tween starts, so each callback sets the indicator
        // to Lerp(from, to, factor) between fixed world positions over a duration of 0.3, rather
        // than moving on from its current position.
        Vector3 fromPos = selectIndicator.transform.position;
        Vector3 toPos = friendItem.transform.position;

        selectIndicator.SetActive(true);
        TweenFunc.Begin(selectIndicator.gameObject, 0.3f, delegate(float factor, bool isFinished)
        {
            selectIndicator.transform.position = Vector3.Lerp(fromPos, toPos, factor);
        });
    }

    /// 通过搜素关键字搜素
    public void SearchFriend(string searchKey)
    {
        // An empty key sends no request: old results are cleared and an alert asks for a keyword.
        if (string.IsNullOrEmpty(searchKey))
        {
            CleanSearchResult();
            
            // 输入搜索关键字
            AlertDialogBuilder.Builde(GameUtils.GetRootPanel().transform)
                                  .SetNegativeButton(false)
                                  .SetPositiveButton(true)
                                  .SetContent(Localization.Get("seatch_error_without_key"))
                                  .Show();
            return ;
        }

        searchLoading.Show();
        // The key is escaped with Uri.EscapeDataString, so e.g. "a b" is sent as a%20b;
        // PlayerManager.cachedSession is appended as sk.
        string url = GameConfigs.sgServerFriendsUrl 
            + "?ac=search&item=" 
            + Uri.EscapeDataString(searchKey) 
            + "&sk=" + PlayerManager.cachedSession;
        GameUtils.ExecQuery(url, delegate(System.Object data){
        
            // The spinner is dismissed before the reply is parsed.
            if (searchLoading.IsShowing())
            {
                searchLoading.Dismiss(false);
            }

            Assertor.Assert(data != null);
            Hashtable json = MiniJSON.jsonDecode(data.ToString()) as Hashtable;
            // A "list" value that is not an ArrayList becomes null through the cast, which
            // ShowFriendSearchList answers with the not-found alert.
            ArrayList list = GameUtils.GetJsonValueSafely(json, "list") as ArrayList;

            this.ShowFriendSearchList(list);
        }, BGHttpRequest.RequestType.TEXT);
    }



    private void ShowFriendSearchList(ArrayList result)
    {
        // Earlier rows are removed first, so results never pile up across searches.
        CleanSearchResult();
        
        if(result == null || result.Count <= 0)
        {
            AlertDialogBuilder.Builde(GameUtils.GetRootPanel().transform)
                                  .SetContent(Localization.Get("friend_no_find"))
                                  .SetPositiveButton(true)
                                  .SetNegativeButton(false)
                                  .Show();
            return;
        }
        
        foreach (object obj in result)
        {
            // Each entry is read as a Hashtable, and every field is read with String.Empty passed
            // as the fallback.
            Hashtable table = obj as Hashtable; 
            GameObject itemObj = Res.LoadGameObject(Res.Prefabs.FRIEND_SEATCH_ITEM);
            GameUtils.InitTransform(itemObj.transform, searchContainer.transform);
               
            FriendSearchItem item = itemObj.GetComponent<FriendSearchItem>();
            item.UserName = GameUtils.GetJsonStringSafely(table, "username", String.Empty);
            item.NickName = GameUtils.GetJsonStringSafely(table, "nickname", String.Empty);
            // Its setter disables the add button for the player's own uid or for a uid already in
            // friendList.
            item.UserId = GameUtils.GetJsonStringSafely(table, "uid", String.Empty);
            item.Sex = GameUtils.GetJsonStringSafely(table, "gender", String.Empty);
            item.frame = this;
        }
        
        searchContainer.Reposition();
    }


    /// <summary>
    /// Sends an add request; only a reply with state 0 appends the friend to
    /// PlayerManager.friendList and gives it a new row. The search row has already disabled its own
    /// button before this reply arrives.
    /// </summary>
    public void AddFriend(string uid)
    {
        string url = GameConfigs.sgServerFriendsUrl 
                    + "?ac=addfriend&uid=" + uid 
                    + "&sk=" + PlayerManager.cachedSession;
        GameUtils.ExecQuery(url, delegate(System.Object data){
            Hashtable json = MiniJSON.jsonDecode(data.ToString()) as Hashtable;
            int state = GameUtils.GetJsonIntSafely(json, "state", 0);
            
            // 有数据才添加
            if(state == 0)
            {
                Hashtable jtable = GameUtils.GetJsonValueSafely(json, "data") as Hashtable;
                Player newFriend = new Player();
                // The "data" table is turned back into JSON text because Player.FromJson reads a
                // string.
                String newFriendString = MiniJsonExtensions.toJson(jtable);
                newFriend.FromJson(newFriendString);
                PlayerManager.friendList.Add(newFriend);
            
                // UI
                GameObject itemObj = Res.LoadGameObject(Res.Prefabs.FRIEND_ITEM);
                GameUtils.InitTransform(itemObj.transform, friendsContainer.transform);
                FriendItem friendItem = itemObj.GetComponent<FriendItem>();
                if (friendItem != null)
                {
                    friendItem.PlayerInfo = newFriend;
                    friendItem.friendFrame = this;
                } 
                friendsContainer.Reposition();

                // With nothing selected, e.g. when the list was empty, the new row becomes the
                // selection, and ShowNoFriend(false) hides the hint and sets _hasSetupList.
                if (_curSelectFriend == null)
                {
                    SetCurSelectFriend(friendItem);
                    ShowNoFriend(false);
                }
            }
        }, BGHttpRequest.RequestType.TEXT);
    }


    public void DeleteFriend()
    {
        if (_curSelectFriend == null)
        {
            return;
        }

        // The row selected when the request is sent is kept, so clicking another row while the
        // request is running does not change which friend is removed.
        FriendItem deletedFriend = _curSelectFriend;
        string uid = deletedFriend.PlayerInfo.Uid;
        string url = GameConfigs.sgServerFriendsUrl 
                    + "?ac=delinfriend&uid=" + uid 
                    + "&sk=" + PlayerManager.cachedSession;
        GameUtils.ExecQuery(url, delegate(System.Object data){
            Hashtable json = MiniJSON.jsonDecode(data.ToString()) as Hashtable;
            int state = GameUtils.GetJsonIntSafely(json, "state", 0);

            if(state == 0)
            {                            
                // 删除发出请求时选中的好友
                PlayerManager.friendList.Remove(deletedFriend.PlayerInfo);
                // Detaching from the grid before destroying takes the row out of childCount and
                // Reposition at once.
                deletedFriend.transform.parent = null;            
                deletedFriend.gameObject.SetActive(false);
                DestroyImmediate(deletedFriend.gameObject);
                friendsContainer.Reposition();

                // The first remaining row becomes the selection; an empty grid shows the no-friend
                // hint and hides the details.
                if (friendsContainer.transform.childCount >= 1)
                {
                    SetCurSelectFriend(friendsContainer.GetChild(0).GetComponent<FriendItem>());
                }
                else
                {
                    ShowNoFriend(true);
                }
            }

        }, BGHttpRequest.RequestType.TEXT);
    }

    // 跟踪好友
    public void TrackFriend(string uid)
    {
        // Sends a follow request for uid and only logs the reply; the list and rows are left
        // unchanged.
        string url = GameConfigs.sgServerFriendsUrl 
            + "?ac=follow&uid=" + uid 
            + "&sk=" + PlayerManager.cachedSession;
                    
        GameUtils.ExecQuery(url, delegate(System.Object data){
                        
            Log.Error("Follow Friend:" + data.ToString());
            
        }, BGHttpRequest.RequestType.TEXT);
    }
}
