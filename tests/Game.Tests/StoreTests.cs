using System;
using Clicker.Core;
using MelriLor.Core.Storage;
using MelriLor.Store;
using Player;
using UnityEngine;
using Xunit;

// The store jobs, played as the Player plays them. The app store stand-in answers unpaid unless a test sets it to pay.
public class StoreTests : IDisposable
{
    private static Wallet Gems => SingletonInstance<Profile>.Instance.GetWallet(Currency.PremiumCurrency);

    private static SceneTransitionManager Scenes => ManagerCollection.Get<SceneTransitionManager>();

    private static GamePlayer NewGame()
    {
        GamePlayer player = TestData.NewGame();
        // The store sells once the backend is reached
        Assert.True(Engine.RunUntil(() => ManagerCollection.Get<OnlineServiceManager>().IsPCubedConnected(), 30));
        return player;
    }

    public void Dispose()
    {
        StoreManager.TestPaymentsSucceed = false;
        TestData.Wipe();
    }

    // A purchase the store stand-in is set to pay: thanked for, and the thank-you popup closed
    private static void BuyPaid(GamePlayer player, string press)
    {
        StoreManager.TestPaymentsSucceed = true;
        player.Execute(press);
        player.Execute("wait 2");
        Assert.Equal(PopupType.ThankYou, Scenes.CurrentPopupOrSectionType);
        player.Execute("press ThankYouPopup._Close");
        player.Execute("wait 2");
    }

    private static GamePlayer OpenStore()
    {
        GamePlayer player = NewGame();
        player.Execute("press TopBar.OnHardCurrencyClicked");
        player.Execute("wait 2");
        Assert.Equal(PopupType.Store, Scenes.CurrentPopupOrSectionType);
        return player;
    }

    [Fact]
    public void TheStoreListsTheGemPacksWithTheirPricesAndAnUnpaidPurchaseGrantsNothing()
    {
        GamePlayer player = OpenStore();
        string shown = player.Execute("show");
        Assert.Contains("PackName: Bag of Gems\nPackGems: 550\nPackPrice: $4.99\n", shown);
        Assert.Contains("PackName: Vault of Gems\nPackGems: 6,500\nPackPrice: $49.99\n", shown);
        // The first pack is on sale: its discounted price, and the old one
        Assert.Contains("PackName: Pouch of Gems\nPackGems: 100\nPackPrice: $0.49\nPackPriceOld: $0.99\n", shown);

        player.Execute("press IAPGemStoreItemPopulator._Purchase 2");
        player.Execute("wait 2");
        Assert.Equal(0, Gems.Value);
        Assert.Equal(PopupType.Store, Scenes.CurrentPopupOrSectionType);

        player.Execute("back");
        player.Execute("wait 1");
        Assert.Equal(PopupType.None, Scenes.CurrentPopupOrSectionType);
        player.Execute("press TopBar.OnSettingsClicked");
        player.Execute("wait 1");
        Assert.Equal(PopupType.Settings, Scenes.CurrentPopupOrSectionType);
    }

    [Fact]
    public void APaidGemPackIsVerifiedThankedForAndGranted()
    {
        GamePlayer player = OpenStore();
        StoreManager.TestPaymentsSucceed = true;
        player.Execute("press IAPGemStoreItemPopulator._Purchase 2");
        player.Execute("wait 2");
        Assert.Equal(PopupType.ThankYou, Scenes.CurrentPopupOrSectionType);
        Assert.Contains("PackName: Bag of Gems\n", player.Execute("show"));
        player.Execute("back");
        player.Execute("wait 2");
        Assert.Equal(550, Gems.Value);
        Assert.Equal(PopupType.Store, Scenes.CurrentPopupOrSectionType);
    }

    // Each pack bought on sale puts the next one on sale; the last bought, no pack is on sale any more
    [Fact]
    public void OnceTheLastPackOnSaleIsBoughtNoSaleIsShown()
    {
        GamePlayer player = OpenStore();
        for (int i = 0; i < 5; i++)
        {
            Assert.Contains("PackPriceOld", player.Execute("show"));
            BuyPaid(player, "press IAPGemStoreItemPopulator._Purchase 1");
        }
        Assert.DoesNotContain("PackPriceOld", player.Execute("show"));
    }

    [Fact]
    public void AutoTapWithoutGemsLeadsThroughNotEnoughGemsToTheStore()
    {
        GamePlayer player = NewGame();
        // Gold for the first four rooms, after which the dungeon is raided
        SingletonInstance<Profile>.Instance.GetWallet(Currency.SoftCurrency).Add(10000, EconomyTracking.Context.Debug);
        for (int i = 0; i < 4; i++)
        {
            player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
            player.Execute("wait 5");
        }
        Assert.True(Engine.RunUntil(() => ManagerCollection.Get<RaidManager>().IsInRaid(), 300));

        player.Execute("press AutoTapBtn.OnClick");
        player.Execute("wait 1");
        Assert.Equal(PopupType.NotEnoughGems, Scenes.CurrentPopupOrSectionType);
        player.Execute("press NotEnoughGemsPopup._Store");
        player.Execute("wait 2");
        Assert.Equal(PopupType.Store, Scenes.CurrentPopupOrSectionType);
        Assert.Contains("PackPrice: $4.99\n", player.Execute("show"));
    }

    private static LimitedTimeOfferManager Offers => ManagerCollection.Get<LimitedTimeOfferManager>();

    // The first-time offer comes once the profile's time passes the first-time offer time, with the store open (as the third room's tutorial opens it)
    private static GamePlayer FirstTimeOffer()
    {
        GamePlayer player = NewGame();
        ManagerCollection.Get<GameAreaManager>().UnlockArea(GameAreas.IAPStore);
        int offerSeconds = ManagerCollection.Get<MiscValuesManager>().TimerValues.FirstTimeOfferSeconds;
        player.Execute("wait " + (offerSeconds - 5));
        Assert.Empty(Offers.GetTodaysOffers());
        player.Execute("wait 10");
        Assert.Equal(PopupType.LimitedTimeEvent, Scenes.CurrentPopupOrSectionType);
        string shown = player.Execute("show");
        Assert.Contains("OfferTitle: Starter Pack\n", shown);
        Assert.Contains("OfferTimeLeft: 2d 23h\n", shown);
        Assert.Contains("OfferPrice: $0.99\n", shown);
        Assert.Contains("OfferIconTimeLeft: 2d 23h\n", shown);
        return player;
    }

    [Fact]
    public void TheFirstTimeOfferShowsWithItsTimeLeftAndAPaidOneGrantsItsChestAndEnds()
    {
        GamePlayer player = FirstTimeOffer();
        BuyPaid(player, "press LimitedTimeOfferPopup._Purchase");
        Assert.Equal(PopupType.ChestSummary, Scenes.CurrentPopupOrSectionType);
        player.Execute("press ChestOpenScreen._Close");
        player.Execute("wait 2");
        Assert.Equal(250, Gems.Value);
        Assert.Empty(Offers.GetTodaysOffers());
        Assert.DoesNotContain("OfferIconTimeLeft", player.Execute("show"));
    }

    // The offer's time reached during a PvP attack waits for its results, whose Okay submits them and adds the keys
    [Fact]
    public void TheFirstTimeOfferReachedInAPvPAttackOpensOnceTheAttackIsDone()
    {
        GamePlayer player = NewGame();
        player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
        ManagerCollection.Get<GameAreaManager>().UnlockArea(GameAreas.IAPStore);
        ManagerCollection.Get<GameAreaManager>().UnlockArea(GameAreas.PvPRaids);
        ManagerCollection.Get<CharacterManager>().GetDefenderByStringId("imp").AddDuplicates(1);
        player.Execute("wait " + (ManagerCollection.Get<MiscValuesManager>().TimerValues.FirstTimeOfferSeconds - 60));
        foreach (string command in new[] { "press BottomBar.OnPvPHubClicked", "press PVPHubRaidingTab._StartRaidClicked", "press RaiderPicker.AutoChoose",
            "press PVPHubRaidingTab._RaiderPickerReadyClicked", "press PVPMatchmakingPopup.OkayButtonPressed", "press PVPMonsterPortrait.OnClicked", "wait 150" })
        {
            player.Execute(command);
            player.Execute("wait 3");
        }
        Assert.Equal(PopupType.PvPAttackResults, Scenes.CurrentPopupOrSectionType);
        long score = ManagerCollection.Get<LeaderboardEventManager>().UserScore.score;
        player.Execute("press AttackResultsPopup.OkayButtonPressed");
        player.Execute("wait 5");
        Assert.Equal(PopupType.PvPHub, Scenes.CurrentPopupOrSectionType);
        Assert.True(SingletonInstance<Profile>.Instance.GetWallet(Currency.RaidKeyCurrency).Value > 0);
        Assert.True(ManagerCollection.Get<LeaderboardEventManager>().UserScore.score > score);
        player.Execute("back");
        player.Execute("wait 2");
        Assert.Equal(PopupType.LimitedTimeEvent, Scenes.CurrentPopupOrSectionType);
    }

    [Fact]
    public void TheFirstTimeOfferIsGoneOnceItExpires()
    {
        GamePlayer player = FirstTimeOffer();
        player.Execute("back");
        player.Execute("wait 1");
        Assert.Contains("OfferIconTimeLeft: 2d 23h\n", player.Execute("show"));
        // Its HUD icon opens it again
        Assert.Equal(string.Empty, player.Execute("press LimitedTimeOfferDisplay._Pressed"));
        player.Execute("wait 1");
        Assert.Equal(PopupType.LimitedTimeEvent, Scenes.CurrentPopupOrSectionType);
        player.Execute("back");
        player.Execute("wait 1");
        // Its saved end, as if three days had gone by, and the game started again
        foreach (IInboxMessage message in ManagerCollection.Get<InboxManager>().GetMessages(InboxMessageType.LimitedTimeOffer))
        {
            message.SetExpiryDate(DateTime.UtcNow.AddSeconds(-1));
        }
        SingletonInstance<Profile>.Instance.QueueSave(ManagerCollection.Get<InboxManager>());
        player.Execute("quit");
        player = new GamePlayer();
        player.Start();
        player.Execute("wait 2");
        Assert.Empty(Offers.GetTodaysOffers());
        Assert.DoesNotContain("OfferIconTimeLeft", player.Execute("show"));
    }

    [Fact]
    public void TheOfferwallOpensFromTheStoreAndCompletedOffersAreCreditedAsGems()
    {
        GamePlayer player = OpenStore();
        player.Execute("press StorePopup.ShowOfferwall");
        player.Execute("wait 3");
        Assert.True(MelriLor.Advertising.Advertising.OfferwallOpen);

        // Offers completed meanwhile are credited when the store next asks for them, through the player's inbox
        MelriLor.Advertising.Advertising.TestCompleteOffers(30);
        player.Execute("back");
        player.Execute("wait 1");
        player.Execute("press TopBar.OnHardCurrencyClicked");
        player.Execute("wait 2");
        ManagerCollection.Get<OnlineServiceManager>().RefreshServicesImmediately();
        player.Execute("wait 5");
        Assert.Equal(30, Gems.Value);
    }

    private static MonthlyCardManager Cards => ManagerCollection.Get<MonthlyCardManager>();

    [Fact]
    public void APaidMonthlyCardGivesAChestThroughTheInboxEachDayUntilItsDaysRunOut()
    {
        GamePlayer player = OpenStore();
        BuyPaid(player, "press MonthlyCardPopulator.Purchase");
        Assert.Equal(PopupType.ChestSummary, Scenes.CurrentPopupOrSectionType);
        player.Execute("press ChestOpenScreen._Close");
        player.Execute("wait 2");
        MonthlyCard card = Cards.GetMonthlyCard("MonthlyCard");
        Assert.Equal(MonthlyCardManager.DAYS_IN_MONTH, card.DailyRewardsRemaining);
        double gems = Gems.Value;

        // Its saved next payout three days ago, with two days of it left, and the game started again
        card.NextRewardTime = DateTime.UtcNow.AddDays(-3);
        card.DailyRewardsRemaining = 2;
        SingletonInstance<Profile>.Instance.QueueSave(Cards);
        player.Execute("quit");
        player = new GamePlayer();
        player.Start();
        player.Execute("wait 2");
        Assert.Equal(2, ManagerCollection.Get<InboxManager>().GetMessages(InboxMessageType.CustomerSupport).FindAll(m => m.IsBoolToggled(InboxManager.Fields.MonthlyCardReward)).Count);
        player.Execute("wait 600");
        Assert.Null(Cards.GetMonthlyCard("MonthlyCard"));

        player.Execute("press TopBar.OnHardCurrencyClicked");
        player.Execute("wait 2");
        player.Execute("press MonthlyCardPopulator.Collect");
        player.Execute("wait 2");
        Assert.True(Gems.Value > gems);
    }

    [Fact]
    public void APurchaseLeftUnfinishedByQuittingIsHandedAgainAndGrantedWhenTheStoreNextOpens()
    {
        GamePlayer player = OpenStore();
        StoreManager.TestPaymentsSucceed = true;
        player.Execute("press MonthlyCardPopulator.Purchase");
        player.Execute("wait 2");
        player.Execute("press ThankYouPopup._Close");
        player.Execute("wait 2");
        Assert.Equal(PopupType.ChestSummary, Scenes.CurrentPopupOrSectionType);
        // Saving is off until the chest is closed: the card is not kept, and the purchase is not finished
        player.Execute("quit");
        player = new GamePlayer();
        player.Start();
        player.Execute("wait 5");
        Assert.Null(Cards.GetMonthlyCard("MonthlyCard"));

        player.Execute("press TopBar.OnHardCurrencyClicked");
        player.Execute("wait 2");
        Assert.Equal(PopupType.ThankYou, Scenes.CurrentPopupOrSectionType);
        player.Execute("press ThankYouPopup._Close");
        player.Execute("wait 2");
        player.Execute("press ChestOpenScreen._Close");
        player.Execute("wait 2");
        player.Execute("quit");
        player = new GamePlayer();
        player.Start();
        player.Execute("wait 5");
        Assert.Equal(MonthlyCardManager.DAYS_IN_MONTH, Cards.GetMonthlyCard("MonthlyCard").DailyRewardsRemaining);
    }

    [Fact]
    public void TheInvestorSubscriptionMakesThePlayerAnInvestorUntilItExpires()
    {
        GamePlayer player = OpenStore();
        BuyPaid(player, "press SubscriptionPopulator.Purchase");
        Assert.Contains("SubscriptionSubtitle: Thank you for investing!\n", player.Execute("show"));
        player.Execute("back");
        player.Execute("wait 2");
        player.Execute("press IVIDisplay.OnSuperChargerClicked");
        player.Execute("wait 2");
        Assert.Contains("m_investText: Investor bonus: bigger wheel bonus\n", player.Execute("show"));

        // A month and a day later, as the store's record and the saved subscription say, the game starts again
        player.Execute("quit");
        StoreManager.TestBackdatePurchases(TimeSpan.FromDays(31));
        DictionaryValue saved = (DictionaryValue)KeyValueStorage.GetValue("subs:sub:InvestmentScheme", null);
        saved.BulkSet("expiryTimeStamp", saved.Get<float>("expiryTimeStamp") - 31 * 86400f);
        KeyValueStorage.Flush();
        player = new GamePlayer();
        player.Start();
        Assert.True(Engine.RunUntil(() => ManagerCollection.Get<OnlineServiceManager>().IsPCubedConnected(), 30));
        player.Execute("wait 5");
        Assert.False(ManagerCollection.Get<InvestorManager>().IsInvestor);
        player.Execute("press IVIDisplay.OnSuperChargerClicked");
        player.Execute("wait 2");
        Assert.Contains("m_investText: Investors get a bigger wheel bonus\n", player.Execute("show"));
    }

    [Fact]
    public void AnOfferSentThroughTheInboxIsSoldInTheStoreWithItsTimeLeftAndItsChestGranted()
    {
        long end = DateTimeOffset.UtcNow.AddDays(7).ToUnixTimeSeconds();
        TestData.PCubedFile("Messages.json", "{\"Messages\": [{\"GUID\": \"loyalty-1\", \"RecipientType\": 0, \"MessageType\": 7, \"ExpiryTime\": " + end
            + ", \"Data\": {\"EventID\": \"LoyaltyPack\", \"ProductID\": \"LoyaltyPack\"}}]}");
        try
        {
            GamePlayer player = NewGame();
            player.Execute("wait 5");
            player.Execute("press TopBar.OnHardCurrencyClicked");
            player.Execute("wait 2");
            string shown = player.Execute("show");
            Assert.Contains("OfferTitle: Loyalty Pack\n", shown);
            Assert.Contains("OfferTimeLeft: 6d 23h\n", shown);
            Assert.Contains("OfferPrice: $4.99\n", shown);

            double gems = Gems.Value;
            BuyPaid(player, "press IAPChestStoreItemPopulator._Purchase");
            Assert.Equal(PopupType.ChestSummary, Scenes.CurrentPopupOrSectionType);
            Assert.True(Gems.Value > gems);
            player.Execute("press ChestOpenScreen._Close");
            player.Execute("wait 2");
        }
        finally
        {
            TestData.PCubedFile("Messages.json", null);
        }
    }
}
