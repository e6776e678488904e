using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static Game;

public class TableTests : IDisposable
{
    const string P = "UI Root/Camera/Panel/";
    const string Alert = P + "AlertDialog(Clone)/Dialog/";

    // A test that ends at the table leaves it (its events, back key and socket), as leaving would: otherwise the
    // closing server's disconnect takes the next test's login scene to the hall.
    public void Dispose()
    {
        if (GameApplication.sInGameScreen != null) GameApplication.sInGameScreen.Clean();
    }

    static StandInServerOptions Fast(int turnSeconds = 30, int refuse = -1)
    {
        return new StandInServerOptions { CountdownSeconds = 2, DealSeconds = 4, TurnSeconds = turnSeconds, ResultSeconds = 8, RefuseEntry = refuse };
    }

    static StandInServer Enter(StandInServerOptions options)
    {
        return Game.EnterTable(options);
    }

    [Fact]
    public void TheRoomLoadsTheTableWhoseRoundCountsDownDealsBootsAndGivesTheTurn()
    {
        using (Enter(Fast()))
        {
            // Entry records the room in the session records.
            Assert.Equal("1", SessionRecorder.GetStringRecord("room_record"));
            Assert.True(Game.Until(() => GameApplication.AudioController.GetComponent<AudioSource>().clip.name == "InGame_Bg"));
            Assert.True(Game.Shows(P + "Dealer/countdown/seconds"));
            // Dealing has finished once seat 2's third card and the own bet both exist.
            Assert.True(Game.Until(() => Game.Find(P + "seat2/cards/normal/c2") != null && Game.Find(P + "seat0/bet") != null));
            // Three players each pay a 100 boot, so the pot reads 300.
            Assert.True(Game.Until(() => Text(P + "Dealer/pot/chipsCount") == "300"));
            Assert.Equal(100, Bet(0));
            // Exactly one of the three seats holds the banker mark.
            Assert.Single(new[] { 0, 1, 2 }, i => Game.Find(P + "seat" + i + "/banker") != null);
            // 50,000 less the 100 boot, shown with a grouping comma.
            Assert.Equal("49,900", Game.Label(P + "seat0/golds"));

            Assert.True(MyTurn());
            // The hand is unseen, so the chaal button reads BLIND at the 100 stake.
            Assert.Equal("BLIND", Game.Label(P + "OptButtons/btn_chaal/Label"));
            Assert.Equal("100", Game.Label(P + "chips/stake"));
            Assert.True(Enabled(P + "OptButtons/btn_pack"));
            Assert.True(Enabled(P + "chips/add"));
        }
    }

    [Fact]
    public void PlusDoublesTheStakeAndTheRaiseIsEchoedToTheBetAndThePot()
    {
        using (StandInServer server = Enter(Fast()))
        {
            Assert.True(MyTurn());
            long pot = long.Parse(Game.Label(P + "Dealer/pot/chipsCount"));
            Game.Run("click " + P + "chips/add");
            Host.Frames(3);
            // Plus doubles the 100 stake to 200.
            Assert.Equal("200", Game.Label(P + "chips/stake"));
            Assert.True(Enabled(P + "chips/minus"));
            Game.Run("click " + P + "OptButtons/btn_chaal");
            // The bet of 100 plus the 200 raise.
            Assert.True(Game.Until(() => Bet(0) == 300));
            Assert.True(Game.Until(() => long.Parse(Game.Label(P + "Dealer/pot/chipsCount")) >= pot + 200));
            Assert.Equal("49,700", Game.Label(P + "seat0/golds"));
            // After acting, chaal stays disabled until the next turn.
            Assert.False(Enabled(P + "OptButtons/btn_chaal"));
        }
    }

    [Fact]
    public void SeeingShowsTheOwnHandWithItsTypeAndChaalBetsTheDoubledStake()
    {
        using (Enter(Fast()))
        {
            Assert.True(MyTurn());
            Game.Run("click " + P + "btn_see");
            // Seeing the hand doubles the stake from 100 to 200.
            Assert.True(Game.Until(() => Game.Find(P + "seat0/cards/checked/c2") != null && Text(P + "chips/stake") == "200"));
            Assert.StartsWith("gt_", Game.Find(P + "seat0/cards/checked/c0").GetComponent<UISprite>().spriteName);
            Assert.NotEqual(CardsWidget.PokerTypes.TYPE_NONE, Game.Find(P + "seat0/cards").GetComponent<CardsWidget>().PokerType);
            Assert.True(MyTurn());
            Assert.Equal("CHAAL", Game.Label(P + "OptButtons/btn_chaal/Label"));
            // Once the hand is seen, the see button is removed.
            Assert.Null(Game.Find(P + "btn_see"));
            Game.Run("click " + P + "OptButtons/btn_chaal");
            Assert.True(Game.Until(() => Bet(0) == 300));
        }
    }

    [Fact]
    public void PackingFoldsTheCardsAndTheRoundEndsWithTheWinnerPaidAndTheTableCleaned()
    {
        using (StandInServer server = Enter(Fast()))
        {
            Assert.True(MyTurn());
            // the shuffle lays out all its cards, three of them dealt to each of the three players
            ShuffleAnim shuffle = Game.Find(P + "Dealer").GetComponent<Dealer>().shuffleAnim;
            // Nine cards are dealt (three players with three cards each), so the shuffle lays out
            // all its cards but those nine.
            Assert.Equal(shuffle.cardsNum - 9, shuffle.expandsCards.Count);
            Game.Run("click " + P + "OptButtons/btn_pack");
            Assert.True(Game.Until(() => Text(P + "seat0/action/label") == "PACKED"));
            Assert.Equal("bg_card_fold_TW", Game.Find(P + "seat0/badge").GetComponent<UISprite>().spriteName);
            Assert.True(Game.Until(() => Game.Find(P + "Dealer/winAnim/Win_Num") != null, 40f));
            Assert.False(Enabled(P + "OptButtons/btn_chaal"));
            Assert.True(Game.Until(() => Game.Find(P + "seat0/bet") == null && Game.Find(P + "seat0/action") == null, 10f));
            // Packing loses only the 100 boot.
            Assert.Equal(49900, PlayerManager.PlayerInfo.Golds);
            // the next round's shuffle lays them out again, none more
            Assert.True(MyTurn(40f));
            // Cards must not pile up across rounds.
            Assert.Equal(shuffle.cardsNum - 9, shuffle.expandsCards.Count);
        }
    }

    [Fact]
    public void ALetRunOutTurnDisablesTheButtonsAndPacksThePlayer()
    {
        using (Enter(Fast(turnSeconds: 2)))
        {
            Assert.True(MyTurn());
            // With a 2 s turn, the 4 s wait is long enough for the timeout to disable pack and
            // remove the ticker.
            Assert.True(Game.Until(() => !Enabled(P + "OptButtons/btn_pack") && Game.Find(P + "seat0/ticker") == null, 4f));
            Assert.True(Game.Until(() => Text(P + "seat0/action/label") == "PACKED"));
        }
    }

    [Fact]
    public void LeavingDuringTheRoundConfirmsAndTheHallShowsTheServersGolds()
    {
        using (StandInServer server = Enter(Fast()))
        {
            Assert.True(MyTurn());
            Game.Run("back");
            // Leaving mid-round asks for confirmation first; this dialog sits under the Game node.
            Assert.True(Game.Shows(P + "Game/AlertDialog(Clone)/Dialog/btn_positive"));
            Game.Run("click " + P + "Game/AlertDialog(Clone)/Dialog/btn_positive");
            Assert.True(Game.InHall());
            Assert.NotEqual(GameNativeProxy.ConnState.CONNECTED, GameApplication.sGameProxy.State);
            // The hall takes its golds from the server: 50,000 less the boot lost at the table.
            Assert.True(Game.Until(() => Text(Game.Hall + "/header/playerGolds") == "$49,900"));
        }
    }

    [Fact]
    public void WithTheGameServerDownTheLoadingRetriesThenItsErrorDialogReturnsToTheHall()
    {
        using (Game.Start(new StandInServerOptions { GameDown = true }))
        {
            Game.ToRoom();
            const string error = P + "AlertDialog(Clone)/Dialog/";
            // five retries 5 s apart, then the dialog: game time runs ahead of the clock here
            for (int i = 0; i < 2500 && Game.Find(error + "btn_positive") == null; i++) Host.Frame();
            // The hint shows the fifth retry.
            Assert.Equal("reconn:5......", Text("Loading Root/Camera/Panel/Loading/reconnHint"));
            Assert.Equal(Localization.Get("network_loading_error"), Text(error + "label_msg"));
            Game.Run("click " + error + "btn_positive");
            Assert.True(Game.InHall());
            Assert.Null(Game.Find("Loading Root"));
        }
    }

    [Fact]
    public void TheBackKeyWhileLoadingReturnsToTheHallAndReloadsTheGameKey()
    {
        using (Game.Start(new StandInServerOptions { GameDown = true }))
        {
            Game.ToRoom();
            Assert.True(Game.Shows("Loading Root/Camera/Panel/Loading"));
            string key = GameApplication.sGameConnKey;
            // Clearing the key shows that going back to the hall fetches it again.
            GameApplication.sGameConnKey = null;
            Game.Run("back");
            Assert.True(Game.InHall());
            Assert.True(Game.Until(() => Game.Find("Loading Root") == null));
            Assert.True(Game.Until(() => GameApplication.sGameConnKey == key));
        }
    }

    [Fact]
    public void WithTwoPlayersLeftShowEndsTheRoundWithBothHandsShown()
    {
        using (Enter(Fast()))
        {
            // Chaal at most 12 times, until it is our turn and SHOW is offered and enabled.
            for (int i = 0; i < 12 && !(MyTurn(40f) && Text(P + "OptButtons/btn_show/Label") == "SHOW" && Enabled(P + "OptButtons/btn_show")); i++)
            {
                Game.Run("click " + P + "OptButtons/btn_chaal");
                Host.Frames(10);
            }
            // the bitmask with two players left: chaal, show and pack
            Assert.True(Enabled(P + "OptButtons/btn_chaal") && Enabled(P + "OptButtons/btn_show") && Enabled(P + "OptButtons/btn_pack"));
            // a sideshow's loser folds after its animation
            int[] others = null;
            // The last opponent is the only seat that still has cards and no shadow.
            Assert.True(Game.Until(() => (others = new[] { 1, 2, 3, 4 }.Where(i => Game.Find(P + "seat" + i + "/cards") != null && Game.Find(P + "seat" + i + "/shadow") == null).ToArray()).Length == 1, 8f));
            int other = others[0];
            Game.Run("click " + P + "OptButtons/btn_show");
            Assert.True(Game.Until(() => Game.Find(P + "Dealer/winAnim/Win_Num") != null, 10f));
            // At the show, the third card of both hands turns face up.
            Assert.True(Game.Until(() => new[] { 0, other }.All(i => Game.Find(P + "seat" + i + "/cards/normal/c2") != null
                && Game.Find(P + "seat" + i + "/cards/normal/c2").GetComponent<UISprite>().spriteName.StartsWith("gt_")), 5f));
            Assert.Equal("Guest 10001", Game.Label(P + "seat0/name"));
        }
    }

    [Fact]
    public void ReenteringTheTableMidRoundRestoresTheRound()
    {
        using (Enter(Fast()))
        {
            Assert.True(MyTurn());
            Game.Run("click " + P + "btn_see");
            Assert.True(Game.Until(() => Game.Find(P + "seat0/cards/checked/c2") != null && Text(P + "chips/stake") == "200"));
            string card = Game.Find(P + "seat0/cards/checked/c0").GetComponent<UISprite>().spriteName;
            string pot = Text(P + "Dealer/pot/chipsCount");
            // Bets of the three seats, compared after reentry.
            long[] bets = { Bet(0), Bet(1), Bet(2) };
            Game.Run("back");
            Assert.True(Game.Shows(P + "Game/AlertDialog(Clone)/Dialog/btn_positive"));
            Game.Run("click " + P + "Game/AlertDialog(Clone)/Dialog/btn_positive");
            Assert.True(Game.InHall());
            // Reenter the same room from the hall.
            Game.Run("click " + Game.Hall + "/rooms/tradRoomList/room1");
            Assert.True(MyTurn());
            Assert.Equal(card, Game.Find(P + "seat0/cards/checked/c0").GetComponent<UISprite>().spriteName);
            Assert.Equal(pot, Text(P + "Dealer/pot/chipsCount"));
            Assert.Equal(bets, new[] { Bet(0), Bet(1), Bet(2) });
            // The seen state survives reentry.
            Assert.Equal("CHAAL", Game.Label(P + "OptButtons/btn_chaal/Label"));
        }
    }

    [Fact]
    public void ARaiseIsClampedToTheRoomsBlindLimit()
    {
        using (Enter(Fast()))
        {
            Assert.True(MyTurn());
            // With the limit lowered to 150, plus would double 100 to 200 but is clamped to 150,
            // so the bet becomes 100 + 150 = 250.
            InGameScreen.blindMaxAnte = 150;
            Game.Run("click " + P + "chips/add");
            Game.Run("click " + P + "OptButtons/btn_chaal");
            Assert.True(Game.Until(() => Bet(0) == 250));
        }
    }

    [Fact]
    public void ARefusedEntryShowsItsAlertAndTheHallShowsThePromptBox()
    {
        using (Game.Start(Fast(refuse: (int)ConnectResult.ENTER_WRONG_GOLDS)))
        {
            Game.ToRoom();
            const string failed = "Loading Root/Camera/Panel/Loading/AlertDialog(Clone)/Dialog/";
            Assert.True(Game.Shows(failed + "label_msg", 20f));
            Assert.Equal(Localization.Localize("enter_room_failed"), Game.Label(failed + "label_msg"));
            // The negative button closes the alert and leads to the hall, where the prompt box
            // opens.
            Game.Run("click " + failed + "btn_negative");
            Assert.True(Game.InHall());
            Assert.True(Game.Shows(Game.Hall + "/PromptDialogBox(Clone)"));
        }
    }

    [Fact]
    public void AnAccountExceptionAtEntryReturnsToLogin()
    {
        using (Game.Start(Fast(refuse: (int)ConnectResult.ENTER_WRONG_ACCOUNT)))
        {
            Game.ToRoom();
            Assert.True(Game.Until(() => Text(Alert + "label_msg") == Localization.Get("account_exception"), 20f));
            Game.Run("click " + Alert + "btn_negative");
            Assert.True(Game.Until(() => GameApplication.CurScene == "LoginScene" && Game.Find(Game.LoginPanel) != null));
        }
    }

    [Theory]
    [InlineData("1q", "1k", "11", CardsWidget.PokerTypes.TYPE_SHUNJIN)]   // A-K-Q, one suit
    [InlineData("23", "31", "42", CardsWidget.PokerTypes.TYPE_SHUNZI)]    // A-2-3
    [InlineData("1k", "21", "32", CardsWidget.PokerTypes.TYPE_DANPAI)]    // K-A-2 is no sequence
    [InlineData("17", "27", "37", CardsWidget.PokerTypes.TYPE_BAOZI)]
    [InlineData("12", "19", "1j", CardsWidget.PokerTypes.TYPE_JINHUA)]
    [InlineData("11", "21", "3k", CardsWidget.PokerTypes.TYPE_DUIZI)]     // a pair of aces
    public void TheHandTypeFollowsTeenPattisRanking(string a, string b, string c, CardsWidget.PokerTypes type)
    {
        CardsWidget cards = new GameObject("cards").AddComponent<CardsWidget>();
        cards.category = CardsWidget.CardsCategory.CAT_ENEMY;
        cards.CardsIds = new[] { a, b, c };
        Assert.Equal(type, cards.PokerType);
        // The card object is removed so it does not remain in the scene for later tests.
        UnityEngine.Object.DestroyImmediate(cards.gameObject);
    }
}
