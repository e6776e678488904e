/*
 * Drives the store panel: on each activation it shows the player's balances and fills four item
 * grids from a product list fetched once from the platform and kept in a static cache shared by
 * every frame instance. Activation either builds the grids at once from the cache or requests the
 * list and shows a loading dialog until the callback builds them. The mIsShowing flag, set in
 * OnActive and cleared in OnClose, makes late callbacks and external refresh calls do nothing
 * while the panel is closed. Tab handlers switch which single balance line is visible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoreFrame : UIFrame
{
    /// <summary>
    /// 货币符号
    /// </summary>
    public const string CURRENCY = "$";

    private static int _queryFlag = 0;

    /// <summary>
    /// 个人游戏币数量文本
    /// </summary>
    public UILabel myJettons;

    /// <summary>
    /// 个人星币数量
    /// </summary>
    public UILabel myStars;

    /// <summary>
    /// 个人喇叭数量
    /// </summary>
    public UILabel mySpeakers;

    /// <summary>
    /// 个人Vip天数
    /// </summary>
    public UILabel myVip;

    /// <summary>
    /// 游戏币商品数据栏
    /// </summary>
    public UIGrid jettonCarrier;

    /// <summary>
    /// 星币商品数据栏
    /// </summary>
    public UIGrid starMoneyCarrier;

    /// <summary>
    /// 道具商品数据栏
    /// </summary>
    public UIGrid propCarrier;

    /// <summary>
    /// VIP卡商品数据栏
    /// </summary>
    public UIGrid vipCardCarrier;

    /// <summary>
    /// 加载对话框
    /// </summary>
    public WhirlyProgress loadingDialog;

    /// <summary>
    /// 商品项Prefab
    /// </summary>
    private GameObject goodsItem;

    // Cache data to avoid download every time open this panel again.
    private static List<List<PayItem>> _sCachedProducts = null;

    // UI available flag.
    private bool mIsShowing = false;

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="parent">父节点</param>
    public override void Init(Transform parent)
    {
        // The base setup runs before the balance labels are filled, and the two tabs are removed
        // afterwards.
        base.Init(parent);
        SetupUserInfo();

        // GameObject.Find only finds active objects by name across the whole scene; the tab is
        // detached, hidden and destroyed at once rather than at frame end, so the next lookup and
        // any layout pass this frame no longer see it.
        GameObject o = GameObject.Find("Tab_VIP_Card");
        if(o != null)
        {
            o.transform.parent = null;
            o.SetActive(false);
            DestroyImmediate(o.gameObject);
        }

        o = GameObject.Find("Tab_Star_Money");
        if(o != null)
        {
            o.transform.parent = null;
            o.SetActive(false);
            DestroyImmediate(o.gameObject);
        }
    }

    /// <summary>
    /// 设置个人信息
    /// </summary>
    private void SetupUserInfo()
    {
        Player player = PlayerManager.PlayerInfo;
        // Gold is shown with the currency prefix, e.g. 1500 gold becomes "$1500"; the other counts
        // are bare numbers.
        myJettons.text = CURRENCY + player.Golds; // Using Dollars now.
        myStars.text = player.Stars.ToString();
        mySpeakers.text = player.Speakers.ToString();

        // Set vip info.
        if(player.VipLevel > 0)
        {
            // Any positive VIP level counts as VIP; the deadline timestamp is normalised to text
            // and placed into the localised template, otherwise a non-VIP hint is shown.
            string vipDeadLine = GameUtils.NormalizeTimpStamp(player.VipDeadLine);
            myVip.text = string.Format(Localization.Get("vip_dead_line"), vipDeadLine);
        }
        else
        {
            myVip.text = Localization.Get("not_vip_hint");
        }
    }

    /// <summary>
    /// 更新个人数据面板
    /// </summary>
    public void RefreshUserInfo()
    {
        // Callers may invoke this at any time; labels are only rewritten while the panel is
        // showing.
        if(mIsShowing)
            SetupUserInfo();
    }

    /// <summary>
    /// 初始化商品数据
    /// </summary>
    public override void OnActive()
    {
        base.OnActive();
        // Must be set before the list is built, since SetupStoreList returns early while it is
        // false.
        mIsShowing = true;

        // The static cache outlives this frame, so only the first opening, or one after a failed
        // fetch, asks the platform; the answer arrives in OnGetProductList.
        if(_sCachedProducts == null)
        {
            PlatformTools.instance.GetProductList(Configs.currPlatform, null, OnGetProductList);
            loadingDialog.Show();
        }
        else
        {
            SetupStoreList();
        }
    }

    private void OnGetProductList(PlatformType type, List<List<PayItem>> data)
    {
        // On failure the cache stays null, so the next opening retries; SetupStoreList is still
        // called so the loading dialog is dismissed.
        if(data == null)
        {
            Log.Error("Product list is null");
            SetupStoreList();
            return;
        }
        _sCachedProducts = data;
        SetupStoreList();
    }

    /// <summary>
    /// 建立商品列表
    /// </summary>
    private void SetupStoreList()
    {
        Log.Info("SetupStoreList()");
        // The fetch may complete after OnClose; then nothing is built, though the result is
        // already cached for the next opening.
        if(!mIsShowing)
            return;

        if(loadingDialog.IsShowing())
            loadingDialog.Dismiss();

        // A missing or empty cache returns only after the dialog has been dismissed.
        if(_sCachedProducts == null || _sCachedProducts.Count <= 0)
            return;

        // Sublists are positional: 0 game coins, 1 star money, 2 VIP cards with their own prefab,
        // 3 props.
        BuildProductList(jettonCarrier, _sCachedProducts[0]);
        BuildProductList(starMoneyCarrier, _sCachedProducts[1]);
        BuildVipList(_sCachedProducts[2]);
        BuildProductList(propCarrier, _sCachedProducts[3]);

        // The shared goods prefab is handed back to Res only after all three grids that use it are
        // built.
        if (goodsItem != null)
        {
            Res.Dump(Res.Prefabs.GOODS_ITEM, goodsItem);
        }
    }

    private void BuildProductList(UIGrid carrier, List<PayItem> list)
    {
        if(list == null || list.Count <= 0)
            return;

        // The template is loaded once and kept inactive so it never shows itself; each clone is
        // activated only after its widget has the item and the store reference.
        if (goodsItem == null)
        {
            goodsItem = Res.LoadGameObject(Res.Prefabs.GOODS_ITEM);
            goodsItem.SetActive(false); // Always deactive it.
        }

        Debug.LogError("_______carrier:" + carrier.name);
        foreach(PayItem item in list)
        {
            GameObject goods = (GameObject)Instantiate(goodsItem);
            GameUtils.InitTransform(goods.transform, carrier.transform);

            GoodsWidget goodsWidget = goods.GetComponent<GoodsWidget>();
            if (goodsWidget != null)
            {
                goodsWidget.GoodsInfo = item;
                goodsWidget.store = this;
            }
            else
                Debug.LogError("_______________goods is null");

            goods.SetActive(true);
        }

        // Repositioning once after all children are added lays the grid out in one pass.
        carrier.Reposition();
    }

    private void BuildVipList(List<PayItem> list)
    {
        if(list == null || list.Count <= 0)
            return;

        // The VIP prefab is loaded on each call and destroyed at the end, once the clones exist.
        GameObject vip = Res.LoadGameObject(Res.Prefabs.VIP_GOODS_ITEM);

        foreach(PayItem item in list)
        {
            GameObject goods = (GameObject)Instantiate(vip);
            GameUtils.InitTransform(goods.transform, vipCardCarrier.transform);

            GoodsWidget goodsWidget = goods.GetComponent<GoodsWidget>();
            if (goodsWidget != null)
            {
                goodsWidget.GoodsInfo = item;
                goodsWidget.store = this;
            }

            goods.SetActive(true);
        }

        vipCardCarrier.Reposition();
        vip.SetActive(false); // Always deactive it.
        DestroyImmediate(vip);
    }

    /// <summary>
    /// 关闭商店
    /// </summary>
    public override void OnClose()
    {
        base.OnClose();
        // Cleared so later product callbacks and RefreshUserInfo leave the UI alone.
        mIsShowing = false;
    }

    /// <summary>
    /// 显示金币商店
    /// </summary>
    public void OnShowJettonStore()
    {
        // Each tab handler shows one balance line; the first three toggle the label's parent, the
        // VIP one toggles the label itself.
        myJettons.transform.parent.gameObject.SetActive(true);
        myStars.transform.parent.gameObject.SetActive(false);
        mySpeakers.transform.parent.gameObject.SetActive(false);
        myVip.gameObject.SetActive(false);
    }

    /// <summary>
    /// 显示星币商店
    /// </summary>
    public void OnShowStarMoneyStore()
    {
        myJettons.transform.parent.gameObject.SetActive(false);
        myStars.transform.parent.gameObject.SetActive(true);
        mySpeakers.transform.parent.gameObject.SetActive(false);
        myVip.gameObject.SetActive(false);
    }

    /// <summary>
    /// 显示喇叭商店
    /// </summary>
    public void OnShowSpeakerStore()
    {
        myJettons.transform.parent.gameObject.SetActive(false);
        myStars.transform.parent.gameObject.SetActive(false);
        mySpeakers.transform.parent.gameObject.SetActive(true);
        myVip.gameObject.SetActive(false);
    }

    public void OnShowVipStore()
    {
        myJettons.transform.parent.gameObject.SetActive(false);
        myStars.transform.parent.gameObject.SetActive(false);
        mySpeakers.transform.parent.gameObject.SetActive(false);
        myVip.gameObject.SetActive(true);
    }

    /// <summary>
    /// 显示商店界面
    /// </summary>
    /// <param name="parent">父节点</param>
    /// <returns>商店界面对象</returns>
    public static StoreFrame ShowFrame(Transform parent)
    {
        // Opens the store prefab through the base frame helper and casts the result.
        return (StoreFrame)ShowFrame(Res.Prefabs.STORE_PANEL, parent);
    }
}
