/*
 * Shows three leaderboards (gold, wins, charm) in tabbed grids. Ranking data is fetched once over
 * HTTP and kept in static fields, so later openings build the lists from the cached table without
 * a new request. OnActive either starts the load with SetupRankingList as the callback or builds
 * the lists at once. OnTabChanged toggles the empty-list hint for the selected grid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 类型： MonoBehaviour
/// 描述：排行榜
/// </summary> 

public class RankingFrame : UIFrame
{
    #region 公共字段
    /// <summary>
    /// Built once when the class is first used, from the HTTP server URL configured at that moment.
    /// </summary>
    public static string RANK_URL = GameConfigs.sgHttpServerUrl + "/main/activity_rank.php";
    #endregion

    #region 静态字段
    /// <summary>
    /// Only the latest callback is kept.
    /// </summary>
    private static VoidDelegate _sOnLoaded;
    private static Hashtable _sRankingData = null;//排行数据
    private static bool _sIsLoading = false;    //数据加载标记

    public static Hashtable RankingData
    {
        get { return _sRankingData; }
    } 
    #endregion

    #region 各节点
    public UIGrid goldsRanking;
    public UIGrid charmRanking;
    public UIGrid winsRanking;

    public WhirlyProgress loadingProgress;
    public GameObject noDataHint;

    public SelectorWidget tabSelector;
    #endregion

    #region 受保护方法

    public override void Init(Transform parent)
    {
        base.Init(parent);
    }

    public override void OnActive()
    {
        base.OnActive();

        if (_sRankingData == null)
        {
            loadingProgress.Show();
            noDataHint.SetActive(false);
            LoadRankingData(SetupRankingList);
        }
        else
        {
            SetupRankingList();
        }
    }   

    #endregion

    #region 回调
    /// <summary>
    /// If a request is already running, the new callback replaces the stored one and no second
    /// request is sent.
    /// </summary>
    public static void LoadRankingData(VoidDelegate onLoaded)
    {
        _sOnLoaded = onLoaded;
        if (_sIsLoading)
        {
            return;
        }
        _sIsLoading = true;
        // The cached session is passed as the sk query parameter.
        string rankListUrl = RANK_URL + "?sk=" + PlayerManager.cachedSession;
        Debug.LogError("Rank List= " + rankListUrl);
        GameUtils.ExecQuery(rankListUrl,(data) =>
        {
            _sIsLoading = false;
            // A failed request still calls back, with the cached table unchanged, so the frame
            // removes its spinner and shows empty grids.
            if (data == null)
            {
                if (_sOnLoaded != null)
                {
                    _sOnLoaded();
                }
                return;
            }
            try
            {
                Hashtable ret = MiniJSON.jsonDecode(data.ToString()) as Hashtable;
                _sRankingData = GameUtils.GetJsonValueSafely(ret, "result") as Hashtable;

                if (_sOnLoaded != null)
                {
                    _sOnLoaded();
                }
            }
            catch (System.Exception e)
            {
                Log.Exception(e);
            }
        }, BGHttpRequest.RequestType.TEXT, false); 

    } 
    #endregion

    #region 私有方法
    /// <summary>
    /// Repeats the same steps for each of the three lists. A missing list becomes empty, each entry
    /// gets the next rank starting at 1, and the item is parented under its grid. Category is set
    /// before rankingData because the item formats that value according to its category.
    /// </summary>
    void SetupRankingList()
    {
        if (loadingProgress.IsShowing())
        {
            loadingProgress.Dismiss(false);
        }

        ArrayList ranks = null;

        GameObject prefabItem = Res.LoadGameObject(Res.Prefabs.RANKING_ITEM);

        ranks = GameUtils.GetJsonValueSafely(_sRankingData, "winner_gold_list") as ArrayList ?? new ArrayList();
        int guideIdx = 1;
        foreach (object rank in ranks)
        {
            Hashtable rankInfo = rank as Hashtable;

            GameObject itemObj = Instantiate(prefabItem) as GameObject;
            RankingItem item = itemObj.GetComponent<RankingItem>();
            if (item != null)
            {
                item.category = RankingItem.Category.RANK_GOLD;
                item.UserName = GameUtils.GetJsonStringSafely(rankInfo, "username", string.Empty);
                item.NickName = GameUtils.GetJsonStringSafely(rankInfo, "nickname", string.Empty);
                item.rankingData = GameUtils.GetJsonStringSafely(rankInfo, "changes", string.Empty);
                item.SortIndex = guideIdx++;
            }
            GameUtils.InitTransform(itemObj.transform, goldsRanking.transform);
        }

        goldsRanking.Reposition();


        ranks = GameUtils.GetJsonValueSafely(_sRankingData, "win_list") as ArrayList ?? new ArrayList();
        guideIdx = 1;
        foreach (object rank in ranks)
        {
            Hashtable rankInfo = rank as Hashtable;

            GameObject itemObj = Instantiate(prefabItem) as GameObject;
            RankingItem item = itemObj.GetComponent<RankingItem>();
            if (item != null)
            {
                item.category = RankingItem.Category.RANK_WINS;
                item.UserName = GameUtils.GetJsonStringSafely(rankInfo, "username", string.Empty);
                item.NickName = GameUtils.GetJsonStringSafely(rankInfo, "nickname", string.Empty);
                item.rankingData = GameUtils.GetJsonStringSafely(rankInfo, "wins", string.Empty);
                item.SortIndex = guideIdx++;
            }
            GameUtils.InitTransform(itemObj.transform, winsRanking.transform);
        }
         
        winsRanking.Reposition();


        ranks = GameUtils.GetJsonValueSafely(_sRankingData, "charms_list") as ArrayList ?? new ArrayList();
        guideIdx = 1;
        foreach (object rank in ranks)
        {
            Hashtable rankInfo = rank as Hashtable;

            GameObject itemObj = Instantiate(prefabItem) as GameObject;
            RankingItem item = itemObj.GetComponent<RankingItem>();
            if (item != null)
            {
                item.category = RankingItem.Category.RANK_CHARM;
                item.UserName = GameUtils.GetJsonStringSafely(rankInfo, "username", string.Empty);
                item.NickName = GameUtils.GetJsonStringSafely(rankInfo, "nickname", string.Empty);
                item.rankingData = GameUtils.GetJsonStringSafely(rankInfo, "charms", string.Empty);
                item.SortIndex = guideIdx++;
            }
            GameUtils.InitTransform(itemObj.transform, charmRanking.transform);
        }

        charmRanking.Reposition();
        OnTabChanged();

        // The loaded prefab object is destroyed once every item has been cloned from it.
        DestroyImmediate(prefabItem);
    }
    #endregion

    #region 回调
    public void OnTabChanged()
    {
        UIGrid rankArea = null;
        // Index 0 is gold, 1 wins and 2 charm. Any other index leaves rankArea null and the hint
        // untouched, and the hint is not changed while a load is running.
        switch (tabSelector.selectedItem.index)
        {
            case 0:
                goldsRanking.Reposition();
                rankArea = goldsRanking;
                break;
            case 1:
                winsRanking.Reposition();
                rankArea = winsRanking;
                break;
            case 2:
                charmRanking.Reposition();
                rankArea = charmRanking;
                break;
        }

        if (!_sIsLoading && rankArea != null)
        {
            if (rankArea.transform.childCount <= 0)
            {
                noDataHint.SetActive(true);
            }
            else
            {
                noDataHint.SetActive(false);
            }
        }
    } 
    #endregion

    #region 重写方法
    public override void OnClose()
    {
        base.OnClose();

        // Delegate equality compares target and method, so this matches only the callback this
        // frame registered. A pending load then skips the closed frame, while callbacks from other
        // callers stay in place.
        if (_sOnLoaded == new VoidDelegate(SetupRankingList))
        {
            _sOnLoaded = null;
        }
    } 
    #endregion
}
