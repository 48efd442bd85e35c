using System;
using Clicker.Core;
using MelriLor.Core.Storage;
using Player;
using UnityEngine;
using Xunit;

// The economy jobs, played as the Player plays them: each test starts a new profile and boots the game.
public class EconomyTests : IDisposable
{
    private static Wallet Gold => SingletonInstance<Profile>.Instance.GetWallet(Currency.SoftCurrency);

    private static CurrencyGeneratorManager Rooms => ManagerCollection.Get<CurrencyGeneratorManager>();

    // The tests that follow find a new profile too
    public void Dispose()
    {
        TestData.Wipe();
    }

    // Gold spent (positive) or gained (negative) by a command, apart from what production adds meanwhile
    private static double Spent(GamePlayer player, string command)
    {
        double added = 0, before = Gold.Value;
        Action<double> onAdded = amount => added += amount;
        Gold.OnCurrencyAdded += onAdded;
        player.Execute(command);
        Gold.OnCurrencyAdded -= onAdded;
        return before + added - Gold.Value;
    }

    private static double Produced(GamePlayer player, string command)
    {
        double added = 0;
        Action<double> onAdded = amount => added += amount;
        Gold.OnCurrencyAdded += onAdded;
        player.Execute(command);
        Gold.OnCurrencyAdded -= onAdded;
        return added;
    }

    [Fact]
    public void BuyingTheFirstRoomThenUpgradingItAtX1AndX10SpendsThePricesAndRaisesCountLevelAndStars()
    {
        GamePlayer player = TestData.NewGame();
        CurrencyGenerator lair = Rooms.GetGenerator(0, 0);

        Assert.Equal(1.0, Spent(player, "press RoomUIUnpurchasedState.OnBuyButton"), 6);
        player.Execute("wait 30");
        double price = lair.GetPrice(1);
        Assert.Equal(price, Spent(player, "press RoomUIPurchasedState.OnBuyButton"), 6);
        Assert.Equal(2, lair.Count);

        player.Execute("press MultiplierButton._ToggleMultiplier");
        price = lair.GetPrice(10);
        Assert.Equal(price, Spent(player, "press RoomUIPurchasedState.OnBuyButton"), 6);
        Assert.Equal(12, lair.Count);
        Assert.Equal(1, lair.CurrentLevel.Level);
        string shown = player.Execute("show");
        Assert.Contains("MultiBuyText: <size=9>x</size>10", shown);
        Assert.Contains("Count: 12\nStar: *\nPrice: 31.11", shown);

        // The Hatchery costs 1.21K for ten: too much
        Assert.Equal(0.0, Spent(player, "press RoomUIUnpurchasedState.OnBuyButton"));
        Assert.False(Rooms.GetGenerator(0, 1).IsPurchased);
    }

    // Time away: everything saved is moved back, as if the game had been closed that long ago
    private static void MoveSavedTimesBack(double seconds)
    {
        TimeSpan away = TimeSpan.FromSeconds(seconds);
        KeyValueStorage.SetValue("LastSaveTime", (DateTime)KeyValueStorage.GetValue("LastSaveTime", DateTime.UtcNow) - away);
        if (KeyValueStorage.TryGetKeyValue("SuperCharger", out DictionaryValue wheel) && wheel.Get<DateTime>("StartTimestamp") != DateTime.MinValue)
        {
            wheel.BulkSet("StartTimestamp", wheel.Get<DateTime>("StartTimestamp") - away);
        }
        KeyValueStorage.Flush();
    }

    [Fact]
    public void RoomsProduceTheirOutputPerSecondWhilePlayingAndWhileAwayAndTheWelcomeBackPopupShowsTheAwayGold()
    {
        GamePlayer player = TestData.NewGame();
        player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
        player.Execute("wait 1");
        Gold.Add(100, EconomyTracking.Context.Debug);
        player.Execute("press MultiplierButton._ToggleMultiplier");
        player.Execute("press RoomUIPurchasedState.OnBuyButton");
        // 11 units at 1 gold a second, twice as fast from the 10th
        double perSecond = Rooms.CalculateTotalMultipliedOutputPerSecond(MultiplierTypes.AllOnline);
        Assert.Equal(22.0, perSecond, 6);
        Assert.Equal(perSecond * 60, Produced(player, "wait 60"), 11.0);

        double gold = Gold.Value;
        player.Execute("quit");
        MoveSavedTimesBack(3600);
        player = TestData.Boot();

        double away = SingletonInstance<Profile>.Instance.LastAwayEarnings.earnings;
        Assert.Equal(perSecond * 3600, away, perSecond * 10);
        Assert.Equal(gold + away, Gold.Value, perSecond);
        player.Execute("wait 1");
        string shown = player.Execute("show");
        Assert.Contains("Popup: WelcomeBackMessage", shown);
        Assert.Contains("<img=soft/>" + away.CurrencyToString(2), shown);
    }

    [Fact]
    public void TheNextLocationUnlocksOnceAffordableAndTheTopBarArrowsMoveBetweenLocations()
    {
        GamePlayer player = TestData.NewGame();
        player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
        player.Execute("press TopBar.NavigationRightPressed");
        player.Execute("wait 1");
        string shown = player.Execute("show");
        Assert.Contains("LocationName: 2. The Caverns", shown);
        Assert.Contains("UnlockPrice: 250.00K", shown);
        Assert.Equal(0.0, Spent(player, "press EnvironmentUI._OnUnlockLocation"));

        Gold.Add(251000, EconomyTracking.Context.Debug);
        Assert.Equal(250000.0, Spent(player, "press EnvironmentUI._OnUnlockLocation"), 6);
        Assert.True(Rooms.GetCurrencyGeneratorGroup(1).IsPurchased);
        Assert.Equal(1000.0, Spent(player, "press RoomUIUnpurchasedState.OnBuyButton"), 6);
        shown = player.Execute("show");
        Assert.DoesNotContain("UnlockPrice", shown);
        Assert.Contains("RoomName: Mine\nGoldOutput: 1K", shown);

        player.Execute("press TopBar.NavigationLeftPressed");
        player.Execute("wait 1");
        Assert.Contains("LocationName: 1. The Dungeon", player.Execute("show"));
        player.Execute("press TopBar.NavigationLeftPressed");
        player.Execute("wait 1");
        Assert.Contains("LocationName: 2. The Caverns", player.Execute("show"));
    }

    [Fact]
    public void XpLevelsThePlayerUpTurningOnPerksAndMissionsMoveOnWithRoomPurchasesAndRarities()
    {
        GamePlayer player = TestData.NewGame();
        PlayerLevel level = ManagerCollection.Get<PlayerLevel>();
        MissionManager missions = ManagerCollection.Get<MissionManager>();
        Mission buyRooms = missions.GetMissions((uint)MissionDefinition.Type.UnlockRoom)[0];
        Mission toSilver = missions.GetMissions((uint)MissionDefinition.Type.UpgradeLocationRarity)[0];
        player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
        player.Execute("wait 1");
        Assert.Equal(1.0, buyRooms.Progress);

        // Level 2 at 100 XP, level 3 at 300; the gold perks (levels 1 and 3) add 10% and 21%
        level.AddXP(99);
        Assert.Equal(1, level.DetermineLevel());
        level.AddXP(1);
        Assert.Equal(2, level.DetermineLevel());
        Assert.Equal(1.1, Rooms.CalculateTotalMultipliedOutputPerSecond(MultiplierTypes.AllOnline), 6);
        level.AddXP(200);
        Assert.Equal(3, level.DetermineLevel());
        Assert.Equal(1.1 * 1.21, Rooms.CalculateTotalMultipliedOutputPerSecond(MultiplierTypes.AllOnline), 6);

        // Bought at MAX, the Lair passes 50 units: Silver
        Gold.Add(10000, EconomyTracking.Context.Debug);
        for (int i = 0; i < 3; i++)
        {
            player.Execute("press MultiplierButton._ToggleMultiplier");
        }
        player.Execute("press RoomUIPurchasedState.OnBuyButton");
        Assert.Equal(CurrencyGeneratorRarity.Silver, Rooms.GetGenerator(0, 0).CurrentLevel.Rarity);
        Assert.Equal(2.0, buyRooms.Progress);
        Assert.Equal(1.0, toSilver.Progress);
    }

    // Bought at MAX past 200 units, the Lair goes from Bronze straight to Gold: the Silver it passes counts too
    [Fact]
    public void ARoomThatJumpsPastSilverStillMovesTheSilverMissionOn()
    {
        GamePlayer player = TestData.NewGame();
        Mission toSilver = ManagerCollection.Get<MissionManager>().GetMissions((uint)MissionDefinition.Type.UpgradeLocationRarity)[0];
        player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
        player.Execute("wait 1");
        Gold.Add(12000000, EconomyTracking.Context.Debug);
        for (int i = 0; i < 3; i++)
        {
            player.Execute("press MultiplierButton._ToggleMultiplier");
        }
        player.Execute("press RoomUIPurchasedState.OnBuyButton");
        Assert.Equal(CurrencyGeneratorRarity.Gold, Rooms.GetGenerator(0, 0).CurrentLevel.Rarity);
        Assert.Equal(1.0, toSilver.Progress);
    }

    // The rules the jobs rest on

    // What the Lair's units from the first to the last count cost: each 7% more than the one before
    private static double LairPrice(int first, int last)
    {
        double sum = 0;
        for (int n = first; n <= last; n++)
        {
            sum += Math.Pow(1.07, n - 1);
        }
        return sum;
    }

    [Fact]
    public void APvPAttackEarnsItsStarsAsXp()
    {
        GamePlayer player = TestData.NewGame();
        player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
        // An imp, as the first raid chest gives it
        ManagerCollection.Get<CharacterManager>().GetDefenderByStringId("imp").AddDuplicates(1);
        TestData.OpenPvP();
        player.Execute("wait 5");
        foreach (string command in new[] { "press BottomBar.OnPvPHubClicked", "press PVPHubRaidingTab._StartRaidClicked", "press RaiderPicker.AutoChoose",
            "press PVPHubRaidingTab._RaiderPickerReadyClicked", "press PVPMatchmakingPopup.OkayButtonPressed", "press PVPMonsterPortrait.OnClicked" })
        {
            player.Execute(command);
            player.Execute("wait 3");
        }
        player.Execute("wait 150");
        Assert.Contains("Popup: PvPAttackResults", player.Execute("show"));

        player.Execute("press AttackResultsPopup.OkayButtonPressed");
        player.Execute("wait 5");
        int stars = (int)ManagerCollection.Get<StarManager>().AttackStarWallet.Value;
        Assert.True(stars > 0);
        Assert.Equal(stars, ManagerCollection.Get<PlayerLevel>().TotalXP);
        Assert.Contains("m_xpText: " + stars + "/100", player.Execute("show"));
    }

    [Fact]
    public void EachUnitCostsMoreThanTheLastAndMaxBuysAsManyAsTheGoldAffords()
    {
        GamePlayer player = TestData.NewGame();
        CurrencyGenerator lair = Rooms.GetGenerator(0, 0);
        player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
        player.Execute("wait 1");
        Gold.Add(1000, EconomyTracking.Context.Debug);

        double tenSingles = 0;
        for (int i = 0; i < 10; i++)
        {
            tenSingles += Spent(player, "press RoomUIPurchasedState.OnBuyButton");
        }
        Assert.Equal(LairPrice(2, 11), tenSingles, 6);
        player.Execute("press MultiplierButton._ToggleMultiplier");
        Assert.Equal(LairPrice(12, 21), Spent(player, "press RoomUIPurchasedState.OnBuyButton"), 6);

        player.Execute("press MultiplierButton._ToggleMultiplier");
        player.Execute("press MultiplierButton._ToggleMultiplier");
        Assert.Contains("MultiBuyText: MAX", player.Execute("show"));
        Gold.Set(LairPrice(22, 31) + 1e-6);
        player.Execute("press RoomUIPurchasedState.OnBuyButton");
        Assert.Equal(31, lair.Count);
        Gold.Set(LairPrice(32, 41) - 1e-3);
        player.Execute("press RoomUIPurchasedState.OnBuyButton");
        Assert.Equal(40, lair.Count);
    }

    [Fact]
    public void RoomLevelsBeginAtTheirCountsEachSpeedingTheRoomUpAndSilverDoublingItsGold()
    {
        GamePlayer player = TestData.NewGame();
        CurrencyGenerator lair = Rooms.GetGenerator(0, 0);
        player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
        Gold.Add(1e6, EconomyTracking.Context.Debug);
        // count, level, stars, gold a second
        foreach ((int count, int level, int stars, double perSecond) in new[] { (9, 0, 0, 9.0), (10, 1, 1, 20.0), (24, 1, 1, 48.0), (25, 2, 2, 100.0), (49, 2, 2, 196.0), (50, 3, 0, 400.0) })
        {
            while (lair.Count < count)
            {
                player.Execute("press RoomUIPurchasedState.OnBuyButton");
            }
            Assert.Equal(level, lair.CurrentLevel.Level);
            Assert.Equal(perSecond, Rooms.CalculateTotalMultipliedOutputPerSecond(MultiplierTypes.AllOnline), 6);
            string lairUI = player.Execute("show").Split("RoomName: Hatchery")[0];
            Assert.Equal(stars, lairUI.Split("Star: *").Length - 1);
        }
        Assert.Equal(CurrencyGeneratorRarity.Silver, lair.CurrentLevel.Rarity);
    }

    [Fact]
    public void TheWheelMultipliesGoldWhileOnAndAwayTimeCountsItOnlyForThePartItWasOn()
    {
        GamePlayer player = TestData.NewGame();
        player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
        player.Execute("wait 1");
        SuperChargerManager wheel = ManagerCollection.Get<SuperChargerManager>();
        wheel.ForceNextMultiplierValue(3);
        wheel.RollNewMultiplierBonus();
        wheel.ActivateMultiplerBonus();
        Assert.Equal(3 * 60.0, Produced(player, "wait 60"), 3.0);

        player.Execute("quit");
        // An hour away: the wheel's half hour, then half an hour at the plain rate
        MoveSavedTimesBack(3600);
        TestData.Boot();
        Assert.Equal(3 * 1800.0 + 1800.0, SingletonInstance<Profile>.Instance.LastAwayEarnings.earnings, 15.0);
    }

    [Fact]
    public void UnderAMinuteAwayAddsGoldWithoutThePopupAndAClockSetBackAddsNothing()
    {
        GamePlayer player = TestData.NewGame();
        player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
        player.Execute("quit");
        MoveSavedTimesBack(30);
        player = TestData.Boot();
        player.Execute("wait 1");
        Assert.Equal(30.0, SingletonInstance<Profile>.Instance.LastAwayEarnings.earnings, 5.0);
        Assert.DoesNotContain("Popup:", player.Execute("show"));

        double gold = Gold.Value;
        player.Execute("quit");
        MoveSavedTimesBack(-3600);
        TestData.Boot();
        Assert.Equal(0.0, SingletonInstance<Profile>.Instance.LastAwayEarnings.earnings);
        Assert.Equal(gold, Gold.Value, 1.0);
    }
}
