using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Clicker.Core;
using Player;
using UnityEngine;
using Xunit;

// The chest jobs, played as the Player plays them: each test starts a new profile and boots the game.
public class ChestTests : IDisposable
{

    public void Dispose()
    {
        TestData.Wipe();
    }

    private static Wallet Keys => SingletonInstance<Profile>.Instance.GetWallet(Currency.RaidKeyCurrency);

    private static string Name(ICollectable collectable)
    {
        return MelriLor.Localisation.Localisation.Instance.Translate(LocalisationStrings.GetCollectableName(collectable));
    }

    // Each collectable and how many copies it has
    private static Dictionary<ICollectable, int> Copies()
    {
        var copies = new Dictionary<ICollectable, int>();
        foreach (ICollectable c in ManagerCollection.Get<CharacterManager>().Defenders.Cast<ICollectable>()
            .Concat(ManagerCollection.Get<TrapManager>().Traps).Concat(ManagerCollection.Get<SpellCardManager>().SpellCards))
        {
            copies[c] = c.CalculateTotalDuplicatesAcquired();
        }
        return copies;
    }

    [Fact]
    public void AWonAuditsChestOpensTheSummaryListingWhatItAddedToTheCollectionAndWallet()
    {
        GamePlayer player = TestData.NewGame();
        SingletonInstance<Profile>.Instance.GetWallet(Currency.SoftCurrency).Add(1e6, EconomyTracking.Context.Debug);
        for (int i = 0; i < 4; i++)
        {
            player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
            player.Execute("wait 1");
        }
        player.Execute("wait 8");
        Audit audit = ManagerCollection.Get<RaidManager>().GetCurrentAudit();
        Assert.NotNull(audit);
        Chest chest = audit.GetCurrentChest();
        Assert.Equal("RaidChestCommon", chest.Definition.ID);
        // The raiders fall, as taps would fell them
        foreach (RaidAttacker raider in Engine.FindAll<RaidAttacker>())
        {
            raider.Character.Damage(new DamageInfo(int.MaxValue / 2, DamageType.Tap));
        }
        player.Execute("wait 20");
        Assert.Contains("Popup: RaidSummary", player.Execute("show"));
        Dictionary<ICollectable, int> before = Copies();

        player.Execute("press RaidSummaryScreen._Close");
        player.Execute("wait 1");
        string shown = player.Execute("show");
        Assert.Contains("Popup: ChestSummary", shown);
        Assert.True(chest.IsCollected);
        RewardContent content = chest.GetCombinedContent();
        Assert.Contains("m_softCurrencyText: +<img=soft/>" + NumberFormatterExtensions.CurrencyToString(content.SoftCurrency, 2, false, false), shown);
        Assert.NotEmpty(content.Characters);
        Assert.Contains("New Monster!", shown);
        var won = content.Characters.Select(r => (r, (ICollectable)ManagerCollection.Get<CharacterManager>().GetDefenderByStringId(r.ID)))
            .Concat(content.Traps.Select(r => (r, (ICollectable)ManagerCollection.Get<TrapManager>().GetTrapByStringId(r.ID))))
            .Concat(content.Spells.Select(r => (r, (ICollectable)ManagerCollection.Get<SpellCardManager>().GetSpellCardByStringId(r.ID))));
        foreach ((CharacterReward reward, ICollectable c) in won)
        {
            Assert.Equal(before[c] + reward.Duplicates, c.CalculateTotalDuplicatesAcquired());
            Assert.Contains("m_nameText: " + Name(c) + "\n", shown);
            Assert.Contains("m_gainedText: +" + reward.Duplicates + "\n", shown);
        }

        player.Execute("press ChestOpenScreen._Close");
        player.Execute("wait 1");
        Assert.DoesNotContain("Popup:", player.Execute("show"));
    }

    // A PvP attack with an imp, as in the Player; keysEarnedBefore are counted toward the energy limit once matched
    private static void Attack(GamePlayer player, int keysEarnedBefore)
    {
        player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
        ManagerCollection.Get<CharacterManager>().GetDefenderByStringId("imp").AddDuplicates(1);
        TestData.OpenPvP();
        player.Execute("wait 5");
        foreach (string command in new[] { "press BottomBar.OnPvPHubClicked", "press PVPHubRaidingTab._StartRaidClicked", "press RaiderPicker.AutoChoose",
            "press PVPHubRaidingTab._RaiderPickerReadyClicked", "press PVPMatchmakingPopup.OkayButtonPressed", "press PVPMonsterPortrait.OnClicked" })
        {
            player.Execute(command);
            player.Execute("wait 3");
            if (command.Contains("Matchmaking"))
            {
                ManagerCollection.Get<EnergyManager>().AddKeys(keysEarnedBefore);
            }
        }
        player.Execute("wait 150");
        player.Execute("press AttackResultsPopup.OkayButtonPressed");
        player.Execute("wait 5");
    }

    [Fact]
    public void APvPAttacksKeysReachTheWalletAndBuyAKeyChestWhichStartsItsCooldownButTooFewOpenTheNotEnoughKeysPopup()
    {
        GamePlayer player = TestData.NewGame();
        Attack(player, 0);
        int stars = (int)ManagerCollection.Get<StarManager>().AttackStarWallet.Value;
        Assert.True(stars > 0);
        Assert.Equal(stars, Keys.Value);
        player.Execute("back");
        player.Execute("wait 2");
        Assert.Contains("RaidKeyCurrencyText: " + stars + "\n", player.Execute("show"));

        // Too few keys for the first key chest (3)
        Keys.Set(2);
        player.Execute("press BottomBar.OnPvPHubClicked");
        player.Execute("wait 2");
        player.Execute("press RaidChestPopulator._PurchaseButtonPressed");
        player.Execute("wait 1");
        string shown = player.Execute("show");
        Assert.Contains("Popup: ChestInfo", shown);
        Assert.Contains("KeyCost: <img=attack_key/> 3", shown);
        Assert.Contains("CommonCount: x1-2", shown);
        player.Execute("press ChestInfoPopup._PurchasedPressed");
        player.Execute("wait 1");
        Assert.Contains("Popup: NotEnoughRaidKeys", player.Execute("show"));
        Assert.Equal(2, Keys.Value);
        player.Execute("back");
        player.Execute("back");
        player.Execute("wait 1");

        // Enough keys: the chest opens, its price is spent and its cooldown starts
        Keys.Add(3, EconomyTracking.Context.Debug);
        Dictionary<ICollectable, int> before = Copies();
        player.Execute("press RaidChestPopulator._PurchaseButtonPressed");
        player.Execute("wait 1");
        player.Execute("press ChestInfoPopup._PurchasedPressed");
        player.Execute("wait 2");
        shown = player.Execute("show");
        Assert.Contains("Popup: ChestSummary", shown);
        Assert.Equal(2, Keys.Value);
        Assert.Contains(Copies(), c => c.Key.CalculateTotalDuplicatesAcquired() > before[c.Key]);
        Assert.True(ManagerCollection.Get<RaidChestManager>().IsTimerActive);
        Assert.Matches("KeyChestTimer: (2h 0m|1h 59m)", shown);
        Assert.Contains("KeyChestCost: <img=attack_key/> 5", shown);
    }

    [Fact]
    public void TheEnergyBonusChestsSummaryShowsOverItsPopupAndTheHubComesBackOnceItIsClosed()
    {
        GamePlayer player = TestData.NewGame();
        Attack(player, 9);
        Assert.Contains("Popup: EnergyBonus", player.Execute("show"));
        player.Execute("press EnergyBonusPopup._Collect");
        player.Execute("wait 3");
        Assert.Contains("Popup: ChestSummary", player.Execute("show"));
        Assert.True(ManagerCollection.Get<EnergyManager>().HasCollectedBonus);
        SceneTransitionManager scenes = ManagerCollection.Get<SceneTransitionManager>();
        Assert.True(scenes.CurrentPopup.PopupCanvas.sortingOrder > scenes.PreviousPopup.PopupCanvas.sortingOrder);

        player.Execute("press ChestOpenScreen._Close");
        player.Execute("wait 3");
        Assert.Contains("Popup: PvPHub", player.Execute("show"));
        Assert.Null(scenes.CurrentPopup);
    }

    [Fact]
    public void WithADailyCapSetAGemChestCannotBeBoughtPastIt()
    {
        GamePlayer player = TestData.NewGame();
        // Off in the shipped data: the test sets the cap
        RestrictionsDefinition restrictions = ManagerCollection.Get<RestrictionsManager>().Restrictions;
        FieldInfo limit = typeof(RestrictionsDefinition).GetField("m_gachaLimit", BindingFlags.Instance | BindingFlags.NonPublic);
        limit.SetValue(restrictions, 2);
        try
        {
            ChestCapManager cap = ManagerCollection.Get<ChestCapManager>();
            cap.PostLoadProfile();
            SingletonInstance<Profile>.Instance.GetWallet(Currency.PremiumCurrency).Add(500, EconomyTracking.Context.Debug);
            Chest chest = ManagerCollection.Get<ChestManager>().MakeChest("GemChestCommon");
            DKCButton.ButtonStates BuyButton()
            {
                ChestInfoPopup.ShowPopup(cap, chest);
                player.Execute("wait 1");
                Assert.Contains("GemCost: <img=premium/> 50", player.Execute("show"));
                DKCButton.ButtonStates state = Engine.FindAll<DKCButton>().First(b => b.name == "m_gemBuyButton").CurrentState;
                player.Execute("press ChestInfoPopup._Close");
                player.Execute("wait 1");
                return state;
            }

            Assert.Equal(DKCButton.ButtonStates.CTA, BuyButton());
            cap.IncrementCounter();
            Assert.Equal(DKCButton.ButtonStates.CTA, BuyButton());
            cap.IncrementCounter();
            Assert.True(cap.IsCapped);
            Assert.Equal(DKCButton.ButtonStates.Disabled, BuyButton());
        }
        finally
        {
            limit.SetValue(restrictions, 0);
        }
    }

    // The string values of the data fields that name a chest or a reward, in every shipped data file
    private static void CollectIds(JsonElement element, string key, List<string> chests, List<string> rewards)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                string property = null;
                foreach (JsonProperty p in element.EnumerateObject())
                {
                    if (p.Name == "key" && p.Value.ValueKind == JsonValueKind.String)
                    {
                        property = p.Value.GetString();
                    }
                }
                foreach (JsonProperty p in element.EnumerateObject())
                {
                    CollectIds(p.Value, p.Name == "value" && property != null ? property : p.Name, chests, rewards);
                }
                break;
            case JsonValueKind.Array:
                foreach (JsonElement e in element.EnumerateArray())
                {
                    CollectIds(e, key, chests, rewards);
                }
                break;
            case JsonValueKind.String:
                string id = element.GetString();
                string k = key.ToLowerInvariant().Replace("_", "");
                if (id.Length == 0 || k == "mtype" || k.Contains("level") || k.Contains("header") || k.Contains("popup") || k.Contains("icon") || k.Contains("section"))
                {
                    return;
                }
                if (k.Contains("chest") || k == "mrewards")
                {
                    chests.Add(id);
                }
                else if (k.Contains("reward"))
                {
                    rewards.Add(id);
                }
                break;
        }
    }

    [Fact]
    public void EveryChestAndRewardThatTheCodeTheDataAndTheServerNameIsShipped()
    {
        GamePlayer player = TestData.NewGame();
        player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
        TestData.OpenPvP();
        player.Execute("wait 5");
        player.Execute("press BottomBar.OnPvPHubClicked");
        player.Execute("wait 3");
        var chests = new List<string>();
        var rewards = new List<string>();
        foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), "*.json", SearchOption.AllDirectories))
        {
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file));
            CollectIds(doc.RootElement, string.Empty, chests, rewards);
        }
        Assert.Contains("DailyLoginChest1", chests);
        Assert.Contains("MonthlyCardChest", chests);
        Assert.Contains("GemPack1Reward", rewards);

        chests.Add(ManagerCollection.Get<EnergyManager>().BonusChestId);
        TopEmployeeEvent ev = ManagerCollection.Get<LeaderboardEventManager>().CurrentEvent;
        Assert.NotNull(ev);
        List<LeaderboardDailyReward> served = ev.TodaysDailyRewards.Concat(ev.FinalRewards).ToList();
        Assert.NotEmpty(served);
        chests.AddRange(served.Select(r => r.ChestID));

        ChestManager chestManager = ManagerCollection.Get<ChestManager>();
        RewardManager rewardManager = ManagerCollection.Get<RewardManager>();
        rewards.AddRange(chestManager.AllChests.Select(c => c.Definition.RewardID));
        foreach (string id in chests.Distinct())
        {
            Assert.True(chestManager.GetChestDefinition(id) != null, "no chest " + id);
            rewards.Add(chestManager.GetChestDefinition(id).RewardID);
        }
        foreach (string id in rewards.Distinct())
        {
            Assert.True(rewardManager.FindReward(id) != null, "no reward " + id);
        }
    }
}
