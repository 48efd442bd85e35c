using System;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

// The PvP hub, defence and leaderboard event jobs, played as the Player plays them.
public class PvPTests : IDisposable
{
    private static readonly string s_firstProfile = Environment.GetEnvironmentVariable("GAME_DATA_DIR");

    public void Dispose()
    {
        TestData.Wipe();
        TestData.PCubedFile("Events.json", null);
        UseProfile(s_firstProfile);
    }

    private static Wallet Keys => SingletonInstance<Profile>.Instance.GetWallet(Currency.RaidKeyCurrency);

    private static void Run(GamePlayer player, params string[] commands)
    {
        foreach (string command in commands)
        {
            player.Execute(command);
            player.Execute("wait 3");
        }
    }

    // Five minutes of play since the last online refresh (its time put in the past; the device clock is not changed)
    private static void FiveMinutesLater(GamePlayer player)
    {
        SetLastRefresh(ManagerCollection.Get<OnlineServiceManager>().Refresher, TimeSpan.FromMinutes(5) + TimeSpan.FromSeconds(1));
        player.Execute("wait 5");
    }

    // Points the game at another app server URL, as when its server is out of reach; gives the URL it had
    private static string ServerUrl(string url)
    {
        var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
        AppServer.RequestManager requests = ManagerCollection.Get<OnlineServiceManager>().GetComponentInChildren<ServerManager>().RequestManager;
        var config = (AppServer.ConnectionConfig)typeof(AppServer.RequestManager).GetField("m_connectionConfig", flags).GetValue(requests);
        string old = config.ServerURL;
        typeof(AppServer.ConnectionConfig).GetProperty("ServerURL").SetValue(config, url);
        return old;
    }

    // Another profile's data folder, as another process would have it (the cloud save platform is found again)
    private static void UseProfile(string dataFolder)
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataFolder);
        MelriLor.CloudSave.CloudSaveManager.Shutdown();
    }

    // A new profile with its first room, PvP open (as the first raid's tutorial opens it) and an imp to raid with
    private static GamePlayer NewPvPProfile(string dataFolder)
    {
        UseProfile(dataFolder);
        GamePlayer player = TestData.NewGame();
        player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
        ManagerCollection.Get<GameAreaManager>().UnlockArea(GameAreas.PvPRaids);
        ManagerCollection.Get<GameAreaManager>().UnlockArea(GameAreas.RaidedMessages);
        ManagerCollection.Get<CharacterManager>().GetDefenderByStringId("imp").AddDuplicates(1);
        player.Execute("wait 5");
        return player;
    }

    // The defender's changed setup is met by the next attack, whose result the defender sees at its next start
    [Fact]
    public void ARaidOnAnotherProfilesDungeonIsThatProfilesDefenceResultAtItsNextStart()
    {
        string defenderFolder = s_firstProfile + "-defender";
        GamePlayer player = NewPvPProfile(defenderFolder);
        // A server stand-in of its own on the same port, where these two are the only players
        GameServerStandIn.GameServer.Start(new Uri(GameServerStandIn.GameServer.Url).Port, defenderFolder + "-server");
        // The defence setup screen: the imp defends the first room, and Done sends the dungeon to the server
        Run(player, "press BottomBar.OnPvPHubClicked", "press PVPHubRaidingTab._DefenceButtonClicked", "press RoomUIPurchasedState.StartDefenderSelection",
            "press DefenderSelectItem.OnClicked", "press CollectableInfoPopup.SelectPressed", "press PVPDefenseSetupUI.DoneClicked");
        long defenderId = ManagerCollection.Get<OnlineServiceManager>().PCubed.UserService.CurrentUser.PCubedID;
        int rooms = ManagerCollection.Get<Clicker.Core.CurrencyGeneratorManager>().GetCurrencyGeneratorGroup(0).Generators.Count;
        player.Execute("quit");

        player = NewPvPProfile(s_firstProfile + "-attacker");
        long attackerId = ManagerCollection.Get<OnlineServiceManager>().PCubed.UserService.CurrentUser.PCubedID;
        // Past the tutorial's intro bots
        ManagerCollection.Get<OnlineServiceManager>().AttackRaidManager.SkipBots();
        Run(player, "press BottomBar.OnPvPHubClicked", "press PVPHubRaidingTab._StartRaidClicked", "press RaiderPicker.AutoChoose",
            "press PVPHubRaidingTab._RaiderPickerReadyClicked");
        string matchup = player.Execute("show");
        Assert.Contains("m_opponentNameText: Keeper " + defenderId, matchup);
        Assert.Contains("m_opponentPowerLevelText: <img=power_level/> 10", matchup);
        Run(player, "press PVPMatchmakingPopup.OkayButtonPressed", "press PVPMonsterPortrait.OnClicked", "wait 150");
        Run(player, "press AttackResultsPopup.OkayButtonPressed");
        int attackScore = (int)ManagerCollection.Get<StarManager>().AttackStarWallet.Value;
        // The attack's keys are added once
        Assert.Equal(attackScore, Keys.Value);
        player.Execute("quit");

        UseProfile(defenderFolder);
        player = TestData.Boot();
        FiveMinutesLater(player);
        Run(player, "press BottomBar.OnPvPHubClicked", "press PVPHubRaidingTab._CollectDefenseResultsClicked");
        string screen = player.Execute("show");
        Assert.Contains("Popup: PvPDefenseResults", screen);
        Assert.Contains("m_nameText: Keeper " + attackerId + "\nm_powerLevelText: <img=power_level/> 10\nm_scoreText: " + attackScore, screen);
        Assert.Contains("m_totalKeysText: +<img=attack_key/>" + (rooms - attackScore), screen);

        // Collecting earns the defence's keys once, in the key wallet that buys the key chest (3 keys)
        Run(player, "press DefenseResultsPopup._Collect");
        Assert.Contains("Popup: PvPHub", player.Execute("show"));
        Assert.Equal(rooms - attackScore, Keys.Value);
        FiveMinutesLater(player);
        Assert.Empty(ManagerCollection.Get<LeaderboardEventManager>().UnreadDefenseResults);
        Assert.Equal(rooms - attackScore, Keys.Value);
        Run(player, "press RaidChestPopulator._PurchaseButtonPressed", "press ChestInfoPopup._PurchasedPressed");
        Assert.Contains("Popup: ChestSummary", player.Execute("show"));
        Assert.Equal(rooms - attackScore - 3, Keys.Value);
    }

    // A starter bot's name is English text on the opponent and results screens
    [Fact]
    public void AStarterBotOpponentIsNamedInEnglish()
    {
        GamePlayer player = NewPvPProfile(s_firstProfile);
        Run(player, "press BottomBar.OnPvPHubClicked", "press PVPHubRaidingTab._StartRaidClicked", "press RaiderPicker.AutoChoose",
            "press PVPHubRaidingTab._RaiderPickerReadyClicked");
        Assert.Contains("m_opponentNameText: Grimble the Greedy\n", player.Execute("show"));
        Run(player, "press PVPMatchmakingPopup.OkayButtonPressed", "press PVPMonsterPortrait.OnClicked", "wait 150");
        Assert.Contains("Grimble the Greedy", player.Execute("show"));
    }

    // The player's rank, the pay grades with their rewards, and the PvP name typed (an empty one refused)
    [Fact]
    public void TheHubShowsTheRankAndPayGradesAndTakesATypedName()
    {
        GamePlayer player = NewPvPProfile(s_firstProfile);
        Run(player, "press BottomBar.OnPvPHubClicked");
        // The rank the server gives, and its tier's name and ranks; no PvP name yet
        int rank = ManagerCollection.Get<LeaderboardEventManager>().UserScore.rank;
        Assert.True(rank > 0);
        Assert.Contains("m_rankNumberText: #" + rank + "\nm_rankNameAndRangeText: Tier ", player.Execute("show"));
        Assert.Contains("m_nameText: Keeper\n", player.Execute("show"));

        Run(player, "press PVPHubPopupNew._TabPressed(2)");
        string screen = player.Execute("show");
        Assert.DoesNotContain("m_rankNumberText", screen);
        Assert.Contains("m_prizeTierRankText: #" + rank, screen);
        for (int tier = 1; tier <= 4; tier++)
        {
            ChestDefinition daily = ManagerCollection.Get<ChestManager>().GetChestDefinition("LeaderboardDailyChestTier" + tier);
            RewardDefinition reward = ManagerCollection.Get<RewardManager>().FindReward(daily.RewardID);
            Assert.Contains("m_tierNameText: Tier " + tier + "\nm_tierText: #", screen);
            Assert.Contains("m_keysCurrenctText: " + reward.RaidKeysCurrencyMin, screen);
        }
        // The final chests' collectables by rarity
        Assert.Contains("RareCountText: x", screen);

        Run(player, "press PVPHubPopupNew._TabPressed(0)", "press PVPPlayerNamePopulator.OnNameClicked");
        Assert.Contains("Popup: PVPNameEntry", player.Execute("show"));
        Run(player, "type Dungeon Lord");
        Assert.Contains("Popup: PvPHub", player.Execute("show"));
        Assert.Contains("m_nameText: DUNGEON LORD", player.Execute("show"));
        Assert.Equal("DUNGEON LORD", ManagerCollection.Get<OnlineServiceManager>().PCubed.UserService.CurrentUser.Alias);

        Run(player, "press PVPPlayerNamePopulator.OnNameClicked", "type");
        Assert.Contains("Popup: PVPNameEntry", player.Execute("show"));
        Assert.Equal("DUNGEON LORD", ManagerCollection.Get<OnlineServiceManager>().PCubed.UserService.CurrentUser.Alias);
    }

    // Once the event has ended, the next refresh brings the day's reward, claimed once with its
    // chest, then the event's result with the player's rank and tier, and its final reward chest, claimed once
    [Fact]
    public void AfterTheEventsEndTheNextRefreshShowsItsDailyRewardThenItsResult()
    {
        GamePlayer player = NewPvPProfile(s_firstProfile);
        Run(player, "press BottomBar.OnPvPHubClicked", "press PVPHubRaidingTab._StartRaidClicked", "press RaiderPicker.AutoChoose",
            "press PVPHubRaidingTab._RaiderPickerReadyClicked", "press PVPMatchmakingPopup.OkayButtonPressed", "press PVPMonsterPortrait.OnClicked", "wait 150");
        Run(player, "press AttackResultsPopup.OkayButtonPressed");
        int score = (int)ManagerCollection.Get<StarManager>().AttackStarWallet.Value;
        Assert.True(score > 0);

        long end = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60;
        TestData.PCubedFile("Events.json", "{\"EventMessageType\": 5, \"Events\": [{\"ID\": 1, \"Name\": \"PvP Leaderboard\", \"Type\": 0, \"StartTimestamp\": 1577836800, \"EndTimestamp\": " + end + "}]}");
        FiveMinutesLater(player);
        Assert.Contains("Popup: DailyRewards", player.Execute("show"));
        Assert.Contains("m_dailyRewardCount: 1", player.Execute("show"));
        Run(player, "press DailyRewardsPopup._Close");
        Assert.Contains("Popup: ChestSummary", player.Execute("show"));
        Assert.Contains("Tournament payout", player.Execute("show"));

        Run(player, "press ChestOpenScreen._Close");
        TopEmployeeResult result = Assert.Single(ManagerCollection.Get<LeaderboardEventManager>().PendingEventRewards);
        string screen = player.Execute("show");
        Assert.Contains("Popup: PvPTournamentResults", screen);
        Assert.Contains("m_rankText: " + result.UserScore.rank + "\nm_nameText: Keeper " + result.UserScore.id + "\nm_scoreText: " + score, screen);
        Run(player, "press TopEmployeeEventResultPopup.ContinueClicked");
        Assert.Contains("TierText: Tier " + result.UserScore.Tier, player.Execute("show"));
        Run(player, "press TopEmployeeEventResultPopup.ClaimClicked");
        Assert.Contains("Popup: ChestSummary", player.Execute("show"));
        Run(player, "press ChestOpenScreen._Close");
        Assert.Contains("Popup: PvPHub", player.Execute("show"));

        // Claimed once: the next refreshes bring neither
        FiveMinutesLater(player);
        Assert.Contains("Popup: PvPHub", player.Execute("show"));
        Assert.Empty(ManagerCollection.Get<LeaderboardEventManager>().PendingEventRewards);
        Assert.Empty(ManagerCollection.Get<InboxManager>().GetMessages(InboxMessageType.LeaderboardEvent));
        Assert.False(ManagerCollection.Get<LeaderboardEventManager>().HasUnclaimedDailyRewards());
    }

    // What the operators send after the login's refresh comes with the refresh five minutes of play later
    [Fact]
    public void TheOnlineRefreshRunsEveryFiveMinutesOfPlay()
    {
        GamePlayer player = TestData.NewGame();
        player.Execute("wait 10");
        TestData.PCubedFile("Messages.json", "{\"Messages\": [{\"GUID\": \"refresh-gift\", \"RecipientType\": 0, \"MessageType\": 1, \"Data\": {\"title\": \"A gift\", \"PremiumCurrency\": 5}}]}");
        try
        {
            OnlineServiceRefresher refresher = ManagerCollection.Get<OnlineServiceManager>().Refresher;
            Assert.Equal(TimeSpan.FromMinutes(5), refresher.RefreshDelay);
            SetLastRefresh(refresher, TimeSpan.FromMinutes(4));
            player.Execute("wait 5");
            Assert.Empty(ManagerCollection.Get<InboxManager>().GetInboxMessages());

            SetLastRefresh(refresher, TimeSpan.FromMinutes(5));
            player.Execute("wait 5");
            Assert.Equal("A gift", Assert.Single(ManagerCollection.Get<InboxManager>().GetInboxMessages()).GetOrNull(InboxManager.Fields.Title));
        }
        finally
        {
            TestData.PCubedFile("Messages.json", null);
        }
    }

    private static void SetLastRefresh(OnlineServiceRefresher refresher, TimeSpan ago)
    {
        typeof(OnlineServiceRefresher).GetField("m_lastRefreshTime", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .SetValue(refresher, DateTime.UtcNow - ago);
    }

    // With every key of the energy earned (kept across quit and restart), an attack asks to refill it
    // for gems, refused without enough of them
    [Fact]
    public void AnAttackWithTheEnergySpentOffersARefillForGems()
    {
        GamePlayer player = NewPvPProfile(s_firstProfile);
        Run(player, "press BottomBar.OnPvPHubClicked", "press PVPHubRaidingTab._StartRaidClicked", "press RaiderPicker.AutoChoose",
            "press PVPHubRaidingTab._RaiderPickerReadyClicked", "press PVPMatchmakingPopup.OkayButtonPressed", "press PVPMonsterPortrait.OnClicked", "wait 150");
        Run(player, "press AttackResultsPopup.OkayButtonPressed");
        EnergyManager energy = ManagerCollection.Get<EnergyManager>();
        Assert.True(energy.ResetTimeStamp > DKCTime.UtcNowTimestamp);
        // The rest of the keys, as the next attacks would earn them
        while (!energy.HasEarnedMaxKeys)
        {
            energy.AddKeys(1);
        }
        player.Execute("quit");
        player = TestData.Boot();
        Wallet gems = SingletonInstance<Profile>.Instance.GetWallet(Currency.PremiumCurrency);
        gems.Set(0);

        Run(player, "press BottomBar.OnPvPHubClicked", "press PVPHubRaidingTab._StartRaidClicked");
        Assert.Contains("Popup: EnergyPurchase", player.Execute("show"));
        Assert.Contains("m_costText: <img=premium/> " + ManagerCollection.Get<EnergyManager>().RefillGemCost, player.Execute("show"));
        Run(player, "press EnergyPurchasePopup._Purchase");
        Assert.Contains("Popup: NotEnoughGems", player.Execute("show"));
        Assert.False(ManagerCollection.Get<EnergyManager>().CanEarnMoreKeys());

        Run(player, "back");
        gems.Add(ManagerCollection.Get<EnergyManager>().RefillGemCost, EconomyTracking.Context.Debug);
        // With the server out of reach the refill shows the error, and goes again on Continue once the server is back
        string serverUrl = ServerUrl("http://127.0.0.1:1");
        Run(player, "press PVPHubRaidingTab._StartRaidClicked", "press EnergyPurchasePopup._Purchase");
        Assert.Contains("Popup: ErrorMessage", player.Execute("show"));
        Assert.NotEqual(0, gems.Value);
        ServerUrl(serverUrl);
        Run(player, "press GenericErrorPopup.ContinuePressed");
        Assert.Equal(0, gems.Value);
        Assert.True(ManagerCollection.Get<EnergyManager>().CanEarnMoreKeys());
        Assert.Equal(PVPHubPopupNew.PageType.AttackerPicker, ManagerCollection.Get<SceneTransitionManager>().GetCurrentPopup<PVPHubPopupNew>().CurrentPage.Type);
        // The attacker picker shows no bars
        Assert.DoesNotContain("RaidKeyCurrencyText: ", player.Execute("show"));
    }

    // After an attack the rooms show the player's own defenders again: the imp that died in the Lair, with its revive
    [Fact]
    public void AfterAnAttackTheRoomsShowThePlayersOwnDefenders()
    {
        GamePlayer player = NewPvPProfile(s_firstProfile);
        Defender imp = ManagerCollection.Get<CharacterManager>().GetDefenderByStringId("imp");
        Run(player, "press RoomUIPurchasedState.StartDefenderSelection", "press DefenderSelectItem.OnClicked", "press CollectableInfoPopup.SelectPressed",
            "press DefenderSelection._Close");
        imp.Kill();
        ManagerCollection.Get<CharacterManager>().GetDefenderByStringId("goblin").AddDuplicates(1);
        Run(player, "press BottomBar.OnPvPHubClicked", "press PVPHubRaidingTab._StartRaidClicked", "press RaiderPicker.AutoChoose",
            "press PVPHubRaidingTab._RaiderPickerReadyClicked", "press PVPMatchmakingPopup.OkayButtonPressed", "press PVPMonsterPortrait.OnClicked", "wait 150");
        Run(player, "press AttackResultsPopup.OkayButtonPressed");
        Assert.Equal(0, imp.RoomIndex);
        string shown = player.Execute("show");
        // Back in the hub, with its bars and wallets
        Assert.Contains("Popup: PvPHub", shown);
        Assert.Contains("RaidKeyCurrencyText: ", shown);
        Assert.Equal(string.Empty, player.Execute("press BottomBar.OnPvPHubClicked"));
        Assert.Contains("ReviveCost: 1\n", shown);
        Assert.DoesNotContain("ReviveTime: 0s", shown);
    }
}
