using UnityEngine;
using Xunit;

public class StoreTests
{
    const string Store = Game.Hall + "/StorePanel(Clone)";
    const string FirstGolds = Store + "/jettonCarrier/GoodsItem(Clone)(Clone)";
    const string Alert = "UI Root/Camera/Panel/AlertDialog(Clone)/Dialog";

    static void OpenStore()
    {
        Game.Run("click " + Game.LoginPanel + "/btn_guest");
        Assert.True(Game.InHall());
        Host.Frames(10);
        Game.Run("click " + Game.Hall + "/bottomBar/store");
        Assert.True(Game.Shows(FirstGolds));
    }

    [Fact]
    public void TheStoreShowsTheBalancesAndEachTabItsProducts()
    {
        using (Game.Start())
        {
            OpenStore();
            Assert.Equal("$50000", Game.Label(Store + "/jettons/myJettons"));
            Assert.Equal("100,000 Golds", Game.Label(FirstGolds + "/goodsName"));
            Assert.Equal("$0.99", Game.Label(FirstGolds + "/goodsPrice"));

            Game.Run("click " + Store + "/tabs/tab_stars");
            Assert.True(Game.Shows(Store + "/stars/myStars"));
            Assert.Equal("20", Game.Label(Store + "/stars/myStars"));
            Assert.Null(Game.Find(Store + "/jettonCarrier"));
            Assert.Equal("10 Stars", Game.Label(Store + "/starMoneyCarrier/GoodsItem(Clone)(Clone)/goodsName"));

            Game.Run("click " + Store + "/tabs/tab_speakers");
            Assert.True(Game.Shows(Store + "/speakers/mySpeakers"));
            Assert.Equal("3", Game.Label(Store + "/speakers/mySpeakers"));
            Assert.Equal("5 Speakers", Game.Label(Store + "/propCarrier/GoodsItem(Clone)(Clone)/goodsName"));

            Game.Run("click " + Store + "/tabs/tab_vip");
            Assert.True(Game.Shows(Store + "/myVip"));
            Assert.Equal(Localization.Get("not_vip_hint"), Game.Label(Store + "/myVip"));
            Assert.Equal("7 days VIP", Game.Label(Store + "/vipCardCarrier/VIPCardItem(Clone)(Clone)/Detail/line1"));
        }
    }

    [Fact]
    public void AnUnpaidPurchaseShowsPayFailedAndChangesNothing()
    {
        using (Game.Start())
        {
            OpenStore();
            // AndroidDevice.billingPaid is false by default, so the purchase fails.
            Game.Run("click " + FirstGolds + "/btn_buy");
            Assert.True(Game.Shows(Alert));
            Assert.Equal(Localization.Get("pay_failed"), Game.Label(Alert + "/label_msg"));
            // Frames pass to give any balance change time to arrive; none does.
            Host.Frames(30);
            Assert.Equal(50000, PlayerManager.PlayerInfo.Golds);
            Assert.Equal("$50000", Game.Label(Store + "/jettons/myJettons"));
        }
    }

    [Fact]
    public void APaidPurchaseShowsSuccessAndTheNewBalance()
    {
        using (Game.Start())
        {
            OpenStore();
            // This flag is static, so it is reset in finally to keep the failing default for later
            // tests.
            AndroidDevice.billingPaid = true;
            try
            {
                Game.Run("click " + FirstGolds + "/btn_buy");
                Assert.True(Game.Shows(Alert));
                Assert.Equal(Localization.Get("pay_success"), Game.Label(Alert + "/label_msg"));
                // 50000 plus the 100,000 product gives 150000, shown without separators here and
                // with them in the header.
                Assert.True(Game.Until(() => Game.Label(Store + "/jettons/myJettons") == "$150000"));
                Assert.Equal("$150,000", Game.Label(Game.Hall + "/header/playerGolds"));
            }
            finally
            {
                AndroidDevice.billingPaid = false;
            }
        }
    }
}
