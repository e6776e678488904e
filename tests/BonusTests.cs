using System;
using System.Reflection;
using UnityEngine;
using Xunit;

public class BonusTests
{
    const string Golds = Game.Hall + "/header/playerGolds";
    const string Banner = Game.Hall + "/obtainGoldAnim";
    const string Daily = Game.Hall + "/dailyBonus";
    const string Roulette = Game.Hall + "/Roulette(Clone)";
    const string Gifts = Game.Hall + "/GiftPackPanel(Clone)";
    const string GiftButton = Game.Hall + "/bottomBar/giftBag";

    static StandInServer LogIn(StandInServerOptions options = null)
    {
        PlayerManager.sDailyBonusConfig = null;   // kept by the game from the last test's player
        StandInServer server = Game.Start(options);
        Game.Run("click " + Game.LoginPanel + "/btn_guest");
        Assert.True(Game.InHall());
        return server;
    }

    static long Header() { return long.Parse(Game.Label(Golds).TrimStart('$').Replace(",", "")); }

    static long BannerGolds() { return long.Parse(Game.Label(Banner + "/goldDesc").Trim('+').Split(' ')[0]); }

    // A spin: its answer comes in real time, then the wheel's ten seconds run at once. The wheel times its
    // stop by the frame rate the game measures each second, so the game's first second has to be over.
    static void Spin()
    {
        Assert.True(Game.Until(() => MonoApplication.currFrameRate > 0));
        Game.Run("click " + Roulette + "/startBtn");
        Game.Until(() => false, 1f);
        for (int i = 0; i < 1000 && Game.Find(Banner) == null; i++) Host.Frame();
        Assert.NotNull(Game.Find(Banner));
    }

    // The wheel stands on the index whose prize (stake times the stand-in's prize) the banner shows.
    static void AssertWheelStopsOnThePrize(long stake)
    {
        RouletteFrame frame = Game.Find(Roulette).GetComponent<RouletteFrame>();
        int[,] map = (int[,])typeof(RouletteFrame).GetField("bonusMap", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(frame);
        int num = Array.IndexOf(Bonuses.RoulettePrizes, BannerGolds() / stake);
        Assert.True(num >= 0);
        Quaternion q = frame.rouletteTable.localRotation;
        double degrees = (2 * Math.Atan2(q.z, q.w) * 180 / Math.PI + 720) % 360;
        Assert.Equal(map[num, 1], (int)(degrees / 22.5));
    }

    [Fact]
    public void TheDailyBonusPopupPaysOnceADayWithABannerThatHidesAgain()
    {
        using (LogIn())
        {
            Assert.True(Game.Shows(Daily));
            Assert.Equal("Log in every day for 2,000 golds", Game.Label(Daily + "/generalBonusDesc"));
            Assert.Equal("VIP players get twice as much", Game.Label(Daily + "/vipBonusDesc"));

            Game.Run("click " + Daily + "/btn_accept");
            Assert.True(Game.Shows(Banner));
            Assert.Equal("+2000 golds", Game.Label(Banner + "/goldDesc"));
            Assert.Equal("$52,000", Game.Label(Golds));
            Assert.Null(Game.Find(Daily));
            Assert.True(Game.Until(() => Game.Find(Banner) == null, 3f));

            Game.Run("back");
            Assert.True(Game.Shows(Game.LoginPanel));
            Game.Run("click " + Game.LoginPanel + "/btn_guest");
            Assert.True(Game.InHall());
            Assert.False(Game.Shows(Daily, 1.5f));
            Assert.Equal("$52,000", Game.Label(Golds));
        }
    }

    [Fact]
    public void TheBackKeyDismissesThePopupThenClosesTheRouletteAndStaysInTheHall()
    {
        using (LogIn())
        {
            Assert.True(Game.Shows(Daily));
            Game.Run("back");
            Assert.True(Game.Until(() => Game.Find(Daily) == null));
            Game.Run("click " + Game.Hall + "/bottomBar/roulette");
            Assert.True(Game.Shows(Roulette));
            Host.Frames(30);
            Game.Run("back");
            Assert.True(Game.Until(() => Game.Find(Roulette) == null));
            Assert.True(GameApplication.IsInHall);
        }
    }

    [Fact]
    public void TheRouletteSpinsFreeOnceADayThenForTheChosenStarsAndAgainAfterARefusedSpin()
    {
        using (StandInServer server = LogIn())
        {
            Game.Run("click " + Game.Hall + "/bottomBar/roulette");
            Assert.True(Game.Shows(Roulette));
            Assert.True(Game.Until(() => Game.Find(Roulette + "/starList") == null));
            long before = Header();
            Spin();
            AssertWheelStopsOnThePrize(1);
            Assert.True(Game.Until(() => Header() == before + BannerGolds()));
            Assert.Equal("20", Game.Label(Roulette + "/myStars"));

            Assert.True(Game.Until(() => Game.Find(Banner) == null, 3f));
            Game.Run("click " + Roulette + "/starList/10");
            before = Header();
            Spin();
            AssertWheelStopsOnThePrize(10);
            Assert.Equal("10", Game.Label(Roulette + "/myStars"));
            Assert.True(Game.Until(() => Header() == before + BannerGolds()));

            server.Players.FindByUid(PlayerManager.PlayerInfo.Uid).Stones = 0;   // spent elsewhere: the server refuses the spin
            Game.Run("click " + Roulette + "/startBtn");
            Game.Until(() => false, 1f);
            for (int i = 0; i < 1000 && Game.Find(Roulette + "/AlertDialog(Clone)") == null; i++) Host.Frame();
            Assert.NotNull(Game.Find(Roulette + "/AlertDialog(Clone)"));
            Assert.True(Game.Enabled(Roulette + "/startBtn"));
        }
    }

    [Fact]
    public void APaidSpinWithTooFewStarsShowsTheAlertAndSendsNothing()
    {
        using (LogIn(new StandInServerOptions { Stars = 2 }))
        {
            Game.Run("click " + Game.Hall + "/bottomBar/roulette");
            Assert.True(Game.Shows(Roulette));
            Assert.True(Game.Until(() => Game.Find(Roulette + "/starList") == null));
            Spin();
            Assert.True(Game.Until(() => Game.Find(Banner) == null, 3f));
            long golds = Header();
            Quaternion stopped = Game.Find(Roulette + "/roulette/rouletteTable").transform.localRotation;

            Game.Run("click " + Roulette + "/startBtn");
            Assert.True(Game.Shows(Roulette + "/AlertDialog(Clone)"));
            Assert.Equal(Localization.Get("lack_for_star"), Game.Label(Roulette + "/AlertDialog(Clone)/Dialog/label_msg"));
            Game.Until(() => false, 1f);
            Assert.Equal(stopped, Game.Find(Roulette + "/roulette/rouletteTable").transform.localRotation);
            Assert.Equal("2", Game.Label(Roulette + "/myStars"));
            Assert.Equal(golds, Header());
        }
    }

    [Fact]
    public void TheGiftPackOpensTheLevelGiftAndExchangesACdKey()
    {
        using (LogIn(new StandInServerOptions { Level = 5, ShowCDKey = true }))
        {
            Assert.True(Game.Until(() => Game.Find(GiftButton).GetComponent<UISprite>().spriteName == "btn_lvl_bonus_light"));
            Game.Run("click " + GiftButton);
            Assert.True(Game.Shows(Gifts));
            Assert.True(Game.Until(() => Game.Label(Gifts + "/giftPage/levelRestrict") == "5"));
            Assert.Equal("10,000 golds", Game.Label(Gifts + "/giftPage/giftList/gift"));

            Game.Run("click " + Gifts + "/giftPage/unpackGiftBtn");
            const string alert = "UI Root/Camera/Panel/AlertDialog(Clone)";
            Assert.True(Game.Shows(alert));
            Assert.Equal(Localization.Get("get_bonus_hint"), Game.Label(alert + "/Dialog/label_msg"));
            Assert.Equal("10", Game.Label(Gifts + "/giftPage/levelRestrict"));
            Transform list = Game.Find(Gifts + "/giftPage/giftList").transform;
            Assert.Equal(2, list.childCount);
            Assert.Equal("20,000 golds", list.GetChild(0).GetComponent<UILabel>().text);
            Assert.False(Game.Find(Gifts + "/giftPage/unpackGiftBtn").GetComponent<BoxCollider>().enabled);
            Assert.Equal("btn_lvl_bonus", Game.Find(GiftButton).GetComponent<UISprite>().spriteName);
            Assert.True(Game.Until(() => Game.Label(Golds) == "$60,000"));
            Game.Run("click " + alert + "/Dialog/btn_positive");

            Game.Run("click " + Gifts + "/tabs/Tab2");
            Assert.True(Game.Shows(Gifts + "/CDkey/input"));
            Game.Run("type " + Gifts + "/CDkey/input = TEENPATTI");
            Game.Run("click " + Gifts + "/CDkey/btn_exchange");
            Assert.True(Game.Shows(Gifts + "/AlertDialog(Clone)"));
            Assert.Equal(Localization.Get("cdkey_exchange_result_0"), Game.Label(Gifts + "/AlertDialog(Clone)/Dialog/label_msg"));
            Game.Run("click " + Gifts + "/AlertDialog(Clone)/Dialog/btn_positive");
            Assert.True(Game.Until(() => Game.Label(Golds) == "$70,000"));
            Assert.Equal("", Game.Find(Gifts + "/CDkey/input").GetComponent<UIInput>().value);
        }
    }

    [Fact]
    public void BelowItsLevelTheGiftIsClosedAndAnUnknownCdKeyGetsAnotherResult()
    {
        using (LogIn(new StandInServerOptions { ShowCDKey = true }))
        {
            Game.Run("click " + GiftButton);
            Assert.True(Game.Shows(Gifts));
            Assert.True(Game.Until(() => Game.Label(Gifts + "/giftPage/levelRestrict") == "5"));
            Assert.False(Game.Find(Gifts + "/giftPage/unpackGiftBtn").GetComponent<BoxCollider>().enabled);

            Game.Run("click " + Gifts + "/tabs/Tab2");
            Assert.True(Game.Shows(Gifts + "/CDkey/input"));
            Game.Run("click " + Gifts + "/CDkey/btn_exchange");
            Assert.True(Game.Shows(Gifts + "/AlertDialog(Clone)"));
            Assert.Equal("Please enter a CD key.", Game.Label(Gifts + "/AlertDialog(Clone)/Dialog/label_msg"));
            Game.Run("click " + Gifts + "/AlertDialog(Clone)/Dialog/btn_positive");
            Assert.True(Game.Until(() => Game.Find(Gifts + "/AlertDialog(Clone)") == null));
            Game.Run("type " + Gifts + "/CDkey/input = NOSUCHKEY");
            Game.Run("click " + Gifts + "/CDkey/btn_exchange");
            Assert.True(Game.Shows(Gifts + "/AlertDialog(Clone)"));
            Assert.Equal(Localization.Get("cdkey_exchange_result_1"), Game.Label(Gifts + "/AlertDialog(Clone)/Dialog/label_msg"));
            Game.Run("click " + Gifts + "/AlertDialog(Clone)/Dialog/btn_positive");
            Assert.True(Game.Until(() => Game.Find(Gifts + "/CDkey/input").GetComponent<UIInput>().value == ""));
            Assert.Equal("$50,000", Game.Label(Golds));
        }
    }
}
