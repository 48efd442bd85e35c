using System;
using System.Linq;
using Clicker.Core;
using MelriLor.Core.Storage;
using Player;
using UnityEngine;
using Xunit;

// The daily-habit jobs (daily login calendar, couriers, the bonus wheel), played as the Player plays them: each test
// starts a new profile and boots the game.
public class DailyTests : IDisposable
{
    private static Wallet Gold => SingletonInstance<Profile>.Instance.GetWallet(Currency.SoftCurrency);

    private static Wallet Gems => SingletonInstance<Profile>.Instance.GetWallet(Currency.PremiumCurrency);

    private static double GoldPerSecond => ManagerCollection.Get<CurrencyGeneratorManager>().CalculateTotalMultipliedOutputPerSecond(MultiplierTypes.AllOnline);

    private static int Monsters => ManagerCollection.Get<CharacterManager>().Defenders.Sum(d => d.Duplicates + (d.IsOwned ? 1 : 0));

    public void Dispose()
    {
        TestData.Wipe();
        m_undo();
    }

    // Buys the first rooms, which the tutorial answers by opening the game's areas (2: daily login, 3: wheel and couriers)
    private static void BuyRooms(GamePlayer player, int rooms)
    {
        for (int i = 0; i < rooms; i++)
        {
            Gold.Add(1000, EconomyTracking.Context.Debug);
            player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
            player.Execute("wait 1");
        }
    }

    // Runs frames until the condition holds (or the game time runs out)
    private static bool WaitFor(GamePlayer player, Func<bool> condition, int seconds)
    {
        for (int i = 0; i < seconds * 2 && !condition(); i++)
        {
            player.Execute("wait 0.5");
        }
        return condition();
    }

    #region Daily login

    [Fact]
    public void TheCalendarOpensOnceUnlockedAndGivesEachDaysChestOncePerDay()
    {
        GamePlayer player = TestData.NewGame();
        DailyLoginManager calendar = ManagerCollection.Get<DailyLoginManager>();
        BuyRooms(player, 1);
        Assert.DoesNotContain("Exclamation: !", player.Execute("show"));
        BuyRooms(player, 1);
        // The calendar's button shows its badge: today's chest waits
        Assert.Contains("Exclamation: !", player.Execute("show"));

        player.Execute("press BottomBar.OnDailyLoginClicked");
        player.Execute("wait 1");
        string shown = player.Execute("show");
        Assert.Contains("Popup: Mission", shown);
        Assert.Contains("DayNumber: Day 1\nRewardCount: 1\nType: Common Monster\nLabel: Claim\nDayNumber: Day 2\nRewardGems: <img=premium/> 10", shown);
        Assert.Contains("DayNumber: Day 7\nGems: <img=premium/> 50", shown);
        // Only today's day takes a tap
        Assert.Equal("The button of DailyLoginItem.ClaimButtonPressed is hidden: the tap does nothing\n", player.Execute("press DailyLoginItem.ClaimButtonPressed 1"));

        // Day 1's chest: 5 to 10 minutes of gold and a common monster
        double gold = Gold.Value, perSecond = GoldPerSecond;
        int monsters = Monsters;
        player.Execute("press DailyLoginItem.ClaimButtonPressed");
        player.Execute("wait 1");
        Assert.Contains("Popup: ChestSummary", player.Execute("show"));
        Assert.InRange(Gold.Value - gold, perSecond * 300, perSecond * 601 + 100);
        Assert.True(Monsters > monsters);
        player.Execute("press ChestOpenScreen._Close");
        player.Execute("wait 1");
        shown = player.Execute("show");
        Assert.Contains("Popup: Mission", shown);
        Assert.Contains("Label: Claimed\nDayNumber: Day 2", shown);
        Assert.Contains("TimeToNext: Next in 23h 59m", shown);
        Assert.DoesNotContain("Exclamation: !", shown);
        Assert.Equal(1, calendar.NextRewardIndex);

        // Again the same day: nothing
        double gems = Gems.Value;
        player.Execute("press DailyLoginItem.ClaimButtonPressed 1");
        player.Execute("wait 1");
        Assert.Contains("Popup: Mission", player.Execute("show"));
        Assert.Equal(1, calendar.NextRewardIndex);
        Assert.Equal(gems, Gems.Value);

        // A day later: day 2's chest, with its 10 gems
        player.Execute("quit");
        DictionaryValue saved = KeyValueStorage.GrabDictionary("dkc:dyln");
        saved.BulkSet("ts", saved.Get<double>("ts") - DKCTime.SECONDS_PER_DAY);
        saved.FinishBulk();
        KeyValueStorage.Flush();
        player = TestData.Boot();
        calendar = ManagerCollection.Get<DailyLoginManager>();
        player.Execute("wait 1");
        Assert.Contains("Exclamation: !", player.Execute("show"));
        player.Execute("press BottomBar.OnDailyLoginClicked");
        player.Execute("wait 1");
        gems = Gems.Value;
        player.Execute("press DailyLoginItem.ClaimButtonPressed 1");
        player.Execute("wait 1");
        Assert.Equal(2, calendar.NextRewardIndex);
        Assert.Equal(gems + 10, Gems.Value);
        player.Execute("press ChestOpenScreen._Close");
        player.Execute("wait 1");
        Assert.Contains("Label: Claimed\nDayNumber: Day 2\nRewardGems: <img=premium/> 10\nLabel: Claimed\nDayNumber: Day 3", player.Execute("show"));
    }

    [Fact]
    public void ADailyLoginEventMessageBringsItsSpecialCalendarAndAfterItsSeventhDayTheServerStartsTheNormalOneAgain()
    {
        // The operators send a daily-login event: its calendar type is the special one
        TestData.PCubedFile("Messages.json", "{\"Messages\": [{\"GUID\": \"daily-event-1\", \"RecipientType\": 0, \"MessageType\": "
            + (int)InboxMessageType.DailyLoginEvent + ", \"ExpiryTime\": 0, \"Data\": {\"" + InboxManager.Fields.DailyLoginEventType + "\": \"special\"}}]}");
        m_undo += () => TestData.PCubedFile("Messages.json", null);
        GamePlayer player = TestData.NewGame();
        DailyLoginManager calendar = ManagerCollection.Get<DailyLoginManager>();
        BuyRooms(player, 2);
        player.Execute("wait 5");
        Assert.Equal("special_1", calendar.CurrentCalendarDefinition.ID);

        // Its seventh day (the six before claimed): 50 gems, then the server's new calendar is the normal one's first
        calendar.DEBUG_SetNextRewardIndex(6);
        player.Execute("press BottomBar.OnDailyLoginClicked");
        player.Execute("wait 1");
        double gems = Gems.Value;
        player.Execute("press DailyLoginItem.ClaimButtonPressed 6");
        player.Execute("wait 1");
        Assert.Equal(gems + 50, Gems.Value);
        player.Execute("press ChestOpenScreen._Close");
        player.Execute("wait 2");
        Assert.Equal("normal_1", calendar.CurrentCalendarDefinition.ID);
        Assert.Equal(0, calendar.NextRewardIndex);
        Assert.Contains("DayNumber: Day 1\nRewardCount: 1\nType: Common Monster\nTimeToNext: Next in 23h 59m", player.Execute("show"));
    }

    #endregion

    #region Couriers

    private static BasePresent ActiveCourier<T>() where T : BasePresent
    {
        return Engine.FindAll<T>().FirstOrDefault(c => !c.Tapped);
    }

    [Fact]
    public void ACourierPaysOnceWhenTappedAndLeaves()
    {
        GamePlayer player = TestData.NewGame();
        BuyRooms(player, 3);
        Assert.True(WaitFor(player, () => ActiveCourier<BasicCourierPresent>() != null, 120));

        double gold = Gold.Value, gems = Gems.Value;
        player.Execute("press BasicCourierPresent.PresentTapped");
        // Tapped, it drops its box and leaves: a second tap passes over it
        Assert.Equal("The courier takes no tap\n", player.Execute("press BasicCourierPresent.PresentTapped"));
        player.Execute("wait 5");
        Assert.True(Gold.Value - gold > GoldPerSecond * 60 || Gems.Value > gems);
        Assert.Empty(Engine.FindAll<BasicCourierPresent>());
        Assert.Contains("No active BasicCourierPresent", player.Execute("press BasicCourierPresent.PresentTapped"));
    }

    [Fact]
    public void AnAdCouriersSpellIsChosenByVideoAndItsBannerCountsDownUntilItEnds()
    {
        GamePlayer player = TestData.NewGame();
        BuyRooms(player, 3);
        player.Execute("quit");
        // The ad courier comes 2 to 3 minutes (of the clock) after the couriers open: saved as due in a second
        KeyValueStorage.SetValue("PresentFactory.LastIviSpawn", DateTime.UtcNow.AddSeconds(1));
        KeyValueStorage.Flush();
        player = TestData.Boot();
        System.Threading.Thread.Sleep(1000);
        Assert.True(WaitFor(player, () => ActiveCourier<IVIPresent>() != null, 10));

        player.Execute("press IVIPresent.PresentTapped");
        player.Execute("wait 2");
        string shown = player.Execute("show");
        Assert.Contains("Popup: CourierIVI", shown);
        Assert.Contains("m_leftButtonText: Double gold for 5m 0.0s\n", shown);
        Assert.Contains("m_title: A courier brings you a spell!\n", shown);

        double perSecond = GoldPerSecond;
        player.Execute("press CourierPopup.ChooseSpellOne");
        player.Execute("wait 2");
        shown = player.Execute("show");
        Assert.DoesNotContain("Popup:", shown);
        Assert.Contains("SpellText: Double gold for 4m 58.0s", shown);
        Assert.Equal(2 * perSecond, GoldPerSecond, 6);
        player.Execute("wait 60");
        Assert.Contains("SpellText: Double gold for 3m 58.0s", player.Execute("show"));

        player.Execute("wait 240");
        Assert.DoesNotContain("SpellText", player.Execute("show"));
        Assert.Equal(perSecond, GoldPerSecond, 6);
    }

    // Where couriers sell their chests for gems: with the day's free chest taken (saved as the game saves it) and no gems,
    // a pick asks for gems; that closed, the courier leaves with its popup
    [Fact]
    public void ACourierPickWithoutTheGemsItCostsClosesThePopup()
    {
        GamePlayer player = TestData.NewGame();
        BuyRooms(player, 3);
        player.Execute("quit");
        KeyValueStorage.SetValue("PresentFactory.LastIviSpawn", DateTime.UtcNow.AddSeconds(1));
        KeyValueStorage.SetValue("PresentManager.FreeChestTime", PresentManager.GetCurrentTime().AddDays(1d).Date);
        KeyValueStorage.Flush();
        player = TestData.Boot();
        System.Threading.Thread.Sleep(1000);
        Assert.True(WaitFor(player, () => ActiveCourier<IVIPresent>() != null, 10));
        Restrict("m_replaceIVIWithPremiumCurrency", true);
        Gems.Set(0);

        player.Execute("press IVIPresent.PresentTapped");
        player.Execute("wait 2");
        player.Execute("press CourierPopup.ChooseSpellOne");
        player.Execute("wait 2");
        Assert.Contains("Popup: NotEnoughGems", player.Execute("show"));
        player.Execute("press NotEnoughGemsPopup._Close");
        player.Execute("wait 2");
        Assert.DoesNotContain("Popup:", player.Execute("show"));
    }

    #endregion

    #region Wheel

    // A spin takes up to about half a minute: up to six turns of the wheel at 100 degrees a second, and the slowing down
    private const string WhileItSpins = "wait 40";

    // What a test changed outside the profile (the loaded data, settings), set back when it ends
    private Action m_undo = () => { };

    // Turns on a restriction the shipped data leaves off, as the data for a region would (the loaded data is kept for
    // the tests that follow, so it is set back when the test ends)
    private void Restrict(string field, object value)
    {
        RestrictionsDefinition restrictions = ManagerCollection.Get<RestrictionsManager>().Restrictions;
        System.Reflection.FieldInfo info = typeof(RestrictionsDefinition).GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        object shipped = info.GetValue(restrictions);
        m_undo += () => info.SetValue(restrictions, shipped);
        info.SetValue(restrictions, value);
    }

    // The game started again half an hour after the wheel's spin (the spin saved as that long ago)
    private static GamePlayer HalfAnHourLater()
    {
        DictionaryValue saved = KeyValueStorage.GrabDictionary("SuperCharger");
        saved.BulkSet("StartTimestamp", saved.Get<DateTime>("StartTimestamp") - TimeSpan.FromMinutes(31));
        saved.FinishBulk();
        KeyValueStorage.Flush();
        GamePlayer player = TestData.Boot();
        player.Execute("wait 1");
        return player;
    }

    [Fact]
    public void TheWheelSpunByVideoMultipliesGoldUntilItsTimeIsUpAndTheDailyCapRefusesASecondSpin()
    {
        GamePlayer player = TestData.NewGame();
        BuyRooms(player, 3);
        // A defender assigned, as the first raid chest gives it
        ManagerCollection.Get<CharacterManager>().GetDefenderByStringId("imp").AddDuplicates(1);
        foreach (string command in new[] { "press RoomUIPurchasedState.StartDefenderSelection", "press DefenderSelectItem.OnClicked", "press CollectableInfoPopup.SelectPressed" })
        {
            player.Execute(command);
            player.Execute("wait 1");
        }
        Assert.NotNull(ManagerCollection.Get<DefenseSetupManager>().GetCurrentDefenseSetup().GetAssignedCharacter(0, 0));
        Restrict("m_wheelLimit", 1);
        ManagerCollection.Get<WheelCapManager>().PostLoadProfile();
        SuperChargerManager wheel = ManagerCollection.Get<SuperChargerManager>();
        double perSecond = GoldPerSecond;

        player.Execute("press IVIDisplay.OnSuperChargerClicked");
        player.Execute("wait 1");
        Assert.Contains("Popup: SuperCharger", player.Execute("show"));
        wheel.ForceNextMultiplierValue(3);
        player.Execute("press SuperChargerPopup.WatchVideo");
        // While it spins the game takes no taps
        player.Execute("wait 1");
        Assert.Equal("Input is blocked: the tap does nothing\n", player.Execute("press SuperChargerPopup.WatchVideo"));
        player.Execute(WhileItSpins);
        string shown = player.Execute("show");
        Assert.Contains("m_3xMultiplerText: 3x\nm_multiplerTimerInfo: 29m ", shown);
        Assert.Equal(3 * perSecond, GoldPerSecond, 6);

        // The cap: one spin a day
        wheel.ForceNextMultiplierValue(4);
        player.Execute("press SuperChargerPopup.WatchVideo");
        player.Execute(WhileItSpins);
        Assert.Equal(3, wheel.MultiplierBonus);
        Assert.Equal(3 * perSecond, GoldPerSecond, 6);

        // Half an hour later (the spin saved as that long ago) the bonus is over; quitting, with the defender assigned, records no exception
        player.Execute("press SuperChargerPopup._Close");
        player.Execute("wait 1");
        Assert.DoesNotContain("Exception", TestData.Logged(() => player.Execute("quit")));
        player = HalfAnHourLater();
        Assert.False(ManagerCollection.Get<SuperChargerManager>().IsMultiplierBonusActive);
        Assert.Equal(perSecond, GoldPerSecond, 6);
    }

    [Fact]
    public void WhereGemsReplaceVideosTheFirstSpinIsFreeThenEachCostsGemsAndWithoutThemTheStoreIsOffered()
    {
        GamePlayer player = TestData.NewGame();
        BuyRooms(player, 3);
        Restrict("m_replaceIVIWithPremiumCurrency", true);
        SuperChargerManager wheel = ManagerCollection.Get<SuperChargerManager>();
        player.Execute("press IVIDisplay.OnSuperChargerClicked");
        player.Execute("wait 1");
        Assert.True(wheel.HasFreeSpin());
        double gems = Gems.Value;
        wheel.ForceNextMultiplierValue(2);
        player.Execute("press SuperChargerPopup.Spin");
        player.Execute(WhileItSpins);
        Assert.Equal(2, wheel.MultiplierBonus);
        Assert.Equal(gems, Gems.Value);
        Assert.False(wheel.HasFreeSpin());

        // The respin costs 10 gems
        player.Execute("press SuperChargerPopup._Close");
        player.Execute("wait 1");
        Gems.Set(15);
        player.Execute("press IVIDisplay.OnSuperChargerClicked");
        player.Execute("wait 1");
        Assert.Contains("PayToRespinCost: 10", player.Execute("show"));
        wheel.ForceNextMultiplierValue(4);
        player.Execute("press SuperChargerPopup.WatchVideo");
        player.Execute(WhileItSpins);
        Assert.Equal(4, wheel.MultiplierBonus);
        Assert.Equal(5, Gems.Value);
        // Only the new multiplier shows
        Assert.Contains("m_4xMultiplerText: 4x", player.Execute("show"));
        Assert.DoesNotContain("m_2xMultiplerText", player.Execute("show"));

        player.Execute("press SuperChargerPopup.WatchVideo");
        player.Execute("wait 2");
        Assert.Contains("Popup: NotEnoughGems", player.Execute("show"));
        Assert.Equal(5, Gems.Value);

        // Once the bonus is over (the spin saved as half an hour ago) the next spin still shows its cost
        player.Execute("quit");
        player = HalfAnHourLater();
        player.Execute("press IVIDisplay.OnSuperChargerClicked");
        player.Execute("wait 1");
        Assert.False(ManagerCollection.Get<SuperChargerManager>().IsMultiplierBonusActive);
        Assert.Contains("Cost: 10", player.Execute("show"));
    }

    #endregion
}
