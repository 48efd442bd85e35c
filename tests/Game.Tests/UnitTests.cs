using System;
using System.Linq;
using Clicker.Core;
using MelriLor.Core.Storage;
using Player;
using UnityEngine;
using Xunit;

// Defenders, traps, audits and spells, played as the Player plays them: each test starts a new profile and boots the game.
public class UnitTests : IDisposable
{
    private static Wallet Wallet(Currency currency) => SingletonInstance<Profile>.Instance.GetWallet(currency);

    private static CurrencyGenerator Hatchery => ManagerCollection.Get<CurrencyGeneratorManager>().GetGenerator(0, 1);

    private static double HatcheryOutput => Hatchery.CalculateMultipliedOutput(MultiplierTypes.AllOnline);

    private static Defender Imp => ManagerCollection.Get<CharacterManager>().GetDefenderByStringId("imp");

    private static Defender Goblin => ManagerCollection.Get<CharacterManager>().GetDefenderByStringId("goblin");

    private static Trap Spikes => ManagerCollection.Get<TrapManager>().GetTrapByStringId("spikes");

    private static RaidManager Raids => ManagerCollection.Get<RaidManager>();

    private static GamePlayer NewGame(int rooms)
    {
        TestData.Wipe();
        TestData.PastFirstTutorial();
        GamePlayer player = TestData.Boot();
        Wallet(Currency.SoftCurrency).Add(1e7, EconomyTracking.Context.Debug);
        for (int i = 0; i < rooms; i++)
        {
            player.Execute("press RoomUIUnpurchasedState.OnBuyButton");
            player.Execute("wait 1");
        }
        return player;
    }

    public void Dispose()
    {
        TestData.Wipe();
    }

    // Picks the first unit of the picker's open tab for the Hatchery (or takes it off), through its info popup
    private static void PickForHatchery(GamePlayer player, string item)
    {
        player.Execute("press " + item + ".OnClicked");
        player.Execute("wait 1");
        player.Execute("press CollectableInfoPopup.SelectPressed");
        player.Execute("wait 1");
    }

    private static void OpenHatcheryPicker(GamePlayer player)
    {
        player.Execute("press RoomUIPurchasedState.StartDefenderSelection 1");
        player.Execute("wait 1");
    }

    private static Audit StartAudit(GamePlayer player)
    {
        player.Execute("press EnvironmentFloor.OnRoomTapped");
        player.Execute("wait 1");
        return (Audit)Raids.GetCurrentRaid();
    }

    [Fact]
    public void ADefenderAndATrapAssignedThroughThePickerBoostAndGuardTheRoomAndUnassigningRestoresIt()
    {
        GamePlayer player = NewGame(2);
        double output = HatcheryOutput;

        // Nothing owned: an empty picker, and nothing changes
        OpenHatcheryPicker(player);
        Assert.Contains("Popup: DefenderSelect", player.Execute("show"));
        Assert.Empty(Engine.FindAll<DefenderSelectItem>());
        player.Execute("press DefenderSelection._Close");
        Assert.Equal(output, HatcheryOutput, 4);

        // An imp and spikes, as the first audit's chest gives them
        Imp.AddDuplicates(1);
        Spikes.AddDuplicates(1);
        OpenHatcheryPicker(player);
        PickForHatchery(player, "DefenderSelectItem");
        Assert.Equal(1, Imp.GetActiveRoomIndex());
        // The imp's passive spell: every room produces x1.1 gold
        Assert.Equal(output * 1.1, HatcheryOutput, 4);
        string shown = player.Execute("show");
        Assert.Contains("m_nameText: Imp", shown);

        player.Execute("press DefenderSelection.TrapsTabClicked");
        PickForHatchery(player, "DefenderSelectTrap");
        Assert.Equal(1, Spikes.RoomIndex);
        Assert.Contains("m_nameText: Spikes", player.Execute("show"));

        // Picking the room's own imp again takes it off
        PickForHatchery(player, "DefenderSelectItem");
        Assert.False(Imp.IsAssigned());
        Assert.Equal(output, HatcheryOutput, 4);
        // Back goes to the monsters tab, then closes the picker
        player.Execute("back");
        Assert.Contains("Popup: DefenderSelect", player.Execute("show"));
        player.Execute("back");
        Assert.DoesNotContain("Popup:", player.Execute("show"));
    }

    // An imp and spikes in the Hatchery, as the first audit's chest gives them
    private static void GuardHatchery(GamePlayer player)
    {
        Imp.AddDuplicates(1);
        Spikes.AddDuplicates(1);
        OpenHatcheryPicker(player);
        PickForHatchery(player, "DefenderSelectItem");
        player.Execute("press DefenderSelection.TrapsTabClicked");
        PickForHatchery(player, "DefenderSelectTrap");
        player.Execute("press DefenderSelection._Close");
    }

    private static void CloseRaidSummary(GamePlayer player)
    {
        player.Execute("press RaidSummaryScreen.ContinuePressed");
        player.Execute("wait 1");
        player.Execute("press ChestOpenScreen._Close");
        player.Execute("wait 1");
    }

    private static void WaitUntil(GamePlayer player, Func<bool> condition, int seconds)
    {
        for (int i = 0; i < seconds && !condition(); i++)
        {
            player.Execute("wait 1");
        }
    }

    [Fact]
    public void AKilledDefenderRevivesOnItsTimerOrForGemsAndAUsedTrapRecharges()
    {
        GamePlayer player = NewGame(4);
        GuardHatchery(player);
        Audit audit = StartAudit(player);
        WaitUntil(player, () => Spikes.Charges == 0, 60);
        Assert.Equal(0, Spikes.Charges);
        Imp.Kill();
        WaitUntil(player, () => !RaidManager.IsActive(audit), 120);
        CloseRaidSummary(player);

        // The spikes recharge over a minute of game time; the imp's revive timer runs on the real clock
        WaitUntil(player, () => Spikes.Charges == 1, 70);
        Assert.Equal(1, Spikes.Charges);
        Assert.False(Imp.IsAlive());
        Assert.InRange(Imp.DetermineTimeToRevive(), 1, 60);
        string status = player.Execute("show");
        Assert.True(status.Contains("ReviveCost: 1"), status);

        // No gems to revive it now: the popup leads to the store
        player.Execute("press RoomUIDefenderStatus._PurchaseRevive 1");
        player.Execute("wait 1");
        string shown = player.Execute("show");
        Assert.Contains("Popup: NotEnoughGems", shown);
        Assert.Contains("Title: Not enough gems\nMessage: You don't have enough gems for that. Get more in the store.\nLabel: Store", shown);
        Assert.False(Imp.IsAlive());
        player.Execute("press NotEnoughGemsPopup._Store");
        player.Execute("wait 1");
        Assert.Contains("Popup: Store", player.Execute("show"));
        player.Execute("back");

        // Its revive time past, it is back on the next start
        player.Execute("quit");
        KeyValueStorage.TryGetKeyValue("DEF-imp", out DictionaryValue saved);
        Assert.True(saved.Get<DateTime>("rev") > DateTime.UtcNow);
        saved.BulkSet("rev", DateTime.UtcNow.AddSeconds(-1));
        KeyValueStorage.Flush();
        player = TestData.Boot();
        player.Execute("wait 1");
        Assert.True(Imp.IsAssigned());
        Assert.True(Imp.IsAlive());
        Assert.Equal(Imp.MaxHealth, Imp.Health);
    }

    private static int OwnedUnits()
    {
        return ManagerCollection.Get<CharacterManager>().Defenders.Count(d => d.IsOwned) + ManagerCollection.Get<TrapManager>().Traps.Count(t => t.IsOwned)
            + ManagerCollection.Get<SpellCardManager>().SpellCards.Count(c => c.IsOwned);
    }

    // Taps the Lair's raiders down as they come, until the audit is over
    private static void DefendByTapping(GamePlayer player, Raid audit)
    {
        for (int i = 0; i < 3000 && RaidManager.IsActive(audit); i++)
        {
            player.Execute("press RoomUI.OnRoomTapped 0");
            player.Execute("wait 0.1");
        }
    }

    [Fact]
    public void AuditsStartOnTheirTimerAreDefendedOrRaidedTheSummarySaysWhichAndTheNextStartGoesOnToTheNextAudit()
    {
        GamePlayer player = NewGame(4);
        // The Lair bought up at MAX, for taps that count
        for (int i = 0; i < 3; i++)
        {
            player.Execute("press MultiplierButton._ToggleMultiplier");
        }
        player.Execute("press RoomUIPurchasedState.OnBuyButton 0");
        WaitUntil(player, () => Raids.IsInRaid(), 300);
        var audit = (Audit)Raids.GetCurrentRaid();
        Assert.Equal("dungeon_raid_1", audit.Definition.ID);
        DefendByTapping(player, audit);
        player.Execute("wait 2");
        string shown = player.Execute("show");
        Assert.Contains("Popup: RaidSummary", shown);
        Assert.True(shown.Contains("m_titleText: Audit defended!\nm_raidersDefeatedText: 2/2"), shown);
        // Its chest gives the first units
        Assert.Equal(0, OwnedUnits());
        player.Execute("press RaidSummaryScreen.ContinuePressed");
        player.Execute("wait 2");
        Assert.Contains("Popup: ChestSummary", player.Execute("show"));
        Assert.True(OwnedUnits() > 0);
        player.Execute("press ChestOpenScreen._Close");

        // The next start goes on with the next audit; tapped on its timer, it starts at once
        player.Execute("quit");
        player = TestData.Boot();
        player.Execute("wait 1");
        audit = StartAudit(player);
        Assert.Equal("dungeon_raid_2", audit.Definition.ID);
        // Nobody stops its raiders: they get through with gold
        double gold = Wallet(Currency.SoftCurrency).Value;
        WaitUntil(player, () => !RaidManager.IsActive(audit), 300);
        player.Execute("wait 2");
        Assert.True(audit.CurrencyLost > 0);
        shown = player.Execute("show");
        Assert.True(shown.Contains("m_titleText: The auditors got through!") && shown.Contains("m_currencyLostText: -<img=soft/>" + audit.CurrencyLost.CurrencyToString(2)), shown);
    }

    // The health of the first raider walking into the Lair
    private static Raider RaiderInLair(GamePlayer player, Raid audit)
    {
        Raider raider = null;
        WaitUntil(player, () => (raider = audit.RaidingParty.AliveRaiders.FirstOrDefault(r => r.RoomIndex == 0)) != null, 60);
        return raider;
    }

    [Fact]
    public void TappingARoomDuringAnAuditHurtsItsRaiderByTheRoomsTapDamage()
    {
        GamePlayer player = NewGame(4);
        player.Execute("press RoomUI.OnRoomTapped 0");
        Assert.Null(Raids.GetCurrentRaid());

        Audit audit = StartAudit(player);
        Raider raider = RaiderInLair(player, audit);
        int health = raider.Health;
        player.Execute("press RoomUI.OnRoomTapped 0");
        int tap = ManagerCollection.Get<TapDamageManager>().CalculateTapDamage(0, 0);
        Assert.True(tap > 0);
        Assert.Equal(health - tap, raider.Health);
    }

    [Fact]
    public void AutoTapSpendsPoisonOrGemsAndHurtsTheRaidersEverySecondUntilTheAuditEnds()
    {
        GamePlayer player = NewGame(4);
        Wallet poison = Wallet(Currency.PoisonCurrency);
        poison.Add(2, EconomyTracking.Context.Debug);
        Audit audit = StartAudit(player);
        RaiderInLair(player, audit);
        player.Execute("press AutoTapBtn.OnClick");
        Assert.Equal(1, poison.Value);
        Assert.True(ManagerCollection.Get<AutoTapManager>().IsActive);
        // Poison rain on every room: each room's raider loses a tap's damage each second, with nobody tapping
        var log = new System.IO.StringWriter();
        System.IO.TextWriter console = Console.Out;
        Console.SetOut(log);
        try
        {
            Raider[] raiders = audit.RaidingParty.AliveRaiders.Where(r => r.RoomIndex >= 0).ToArray();
            int[] health = raiders.Select(r => r.Health).ToArray();
            player.Execute("wait 1");
            Assert.All(raiders.Select((r, i) => r.Health < health[i]), Assert.True);
            WaitUntil(player, () => !RaidManager.IsActive(audit), 300);
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.DoesNotContain("Exception", log.ToString());
        CloseRaidSummary(player);
        Assert.False(ManagerCollection.Get<AutoTapManager>().IsActive);

        // No poison left: gems buy it
        poison.Spend(1, EconomyTracking.Context.Debug);
        Wallet(Currency.PremiumCurrency).Add(10, EconomyTracking.Context.Debug);
        audit = StartAudit(player);
        player.Execute("press AutoTapBtn.OnClick");
        Assert.Equal(0, Wallet(Currency.PremiumCurrency).Value);
        Assert.True(ManagerCollection.Get<AutoTapManager>().IsActive);
    }

    // A PvP attack from the hub, as in the Player, up to the first monster sent in
    private static void SendInTheFirstMonster(GamePlayer player)
    {
        foreach (string command in new[] { "press BottomBar.OnPvPHubClicked", "press PVPHubRaidingTab._StartRaidClicked", "press RaiderPicker.AutoChoose",
            "press PVPHubRaidingTab._RaiderPickerReadyClicked", "press PVPMatchmakingPopup.OkayButtonPressed", "press PVPMonsterPortrait.OnClicked" })
        {
            player.Execute(command);
            player.Execute("wait 3");
        }
    }

    [Fact]
    public void ASpellCardCastInAPvPAttackHitsADefenderForTheDamageItsTextGivesAndShowsItsVisual()
    {
        GamePlayer player = NewGame(1);
        Imp.AddDuplicates(1);
        SpellCard fireball = ManagerCollection.Get<SpellCardManager>().SpellCards.First(c => c.Definition.ID == "fireball");
        fireball.AddDuplicates(1);
        TestData.OpenPvP();
        player.Execute("wait 5");
        SendInTheFirstMonster(player);
        Assert.Contains("m_nameText: Fireball", player.Execute("show"));

        // When the imp has reached a room with a defender, the card is sent in
        Raid raid = Raids.GetCurrentRaid();
        DefenseSetup defense = ManagerCollection.Get<DefenseSetupManager>().GetCurrentDefenseSetup();
        PVPSpellCardPortrait card = Engine.FindAll<PVPSpellCardPortrait>()[0];
        Character target = null;
        WaitUntil(player, () => card.SendCooldownRemainingSeconds <= 0
            && (target = defense.GetCharacterSpellTargets().OfType<Character>().FirstOrDefault(d => d.RoomIndex == raid.RoomIndexReached && d.IsAlive())) != null, 60);
        int health = target.Health;
        player.Execute("press PVPSpellCardPortrait.OnClicked");
        // Its visual shows the damage; the defender took it (and maybe a blow of the imp's besides)
        string shown = player.Execute("show");
        int at = shown.IndexOf("fireball_spell: ");
        Assert.True(at >= 0, shown);
        int damage = int.Parse(shown.Substring(at + 16, shown.IndexOf('\n', at) - at - 16));
        Assert.True(target.Health == 0 || health - target.Health >= damage);
        // Twice a card's damage roll, which its text gives from the lowest
        Assert.InRange(damage, 2 * fireball.DetermineMinDamage(), 2 * fireball.DetermineMaxDamage());
        Assert.Equal("Hurls a fireball at a raider in the room for " + 2 * fireball.DetermineMinDamage() + " damage. Cooldown: 10.0s.",
            LocalisationStrings.GetFullSpellDescription(fireball, fireball.ActiveSpell.Definition));
        // The visual plays for a second
        player.Execute("wait 2");
        Assert.Empty(Engine.FindAll<SpellVisual>().Where(v => v.name.StartsWith("SpellVisual_fireball")));
    }

    // A skeleton archer's arrows hit without an exception
    [Fact]
    public void SkeletonArchersShootThroughAPvPAttackWithoutAnException()
    {
        GamePlayer player = NewGame(1);
        ManagerCollection.Get<CharacterManager>().GetDefenderByStringId("skeleton_archer").AddDuplicates(1);
        TestData.OpenPvP();
        player.Execute("wait 5");
        string log = TestData.Logged(() =>
        {
            SendInTheFirstMonster(player);
            player.Execute("wait 60");
        });
        Assert.Contains("no Projectile visual for skeleton_archer", log);
        Assert.DoesNotContain("Exception", log);
    }

    [Fact]
    public void ACouriersGoldSpellDoublesTheRoomsOutputForItsFiveMinutesThenEnds()
    {
        GamePlayer player = NewGame(2);
        double output = HatcheryOutput;
        PresentSpells courier = ManagerCollection.Get<PresentManager>().SpellController;
        Assert.True(courier.AddSpell(ManagerCollection.Get<CharacterManager>().SpellDatabase.GetDefinitionByStringId("courier_gold_spell")));
        player.Execute("wait 1");
        Assert.Equal(output * 2, HatcheryOutput, 4);
        Assert.Equal("Every room produces x2 gold for 5m 0.0s.", LocalisationStrings.GetFullSpellDescription(courier.Caster, courier.ActiveSpells[0].Definition, 300));
        player.Execute("wait 298");
        Assert.Equal(output * 2, HatcheryOutput, 4);
        player.Execute("wait 2");
        Assert.Equal(output, HatcheryOutput, 4);
        Assert.Empty(courier.ActiveSpells);
    }

    [Fact]
    public void TheCollectionBadgesTellNewUnitsAndUnitsReadyToLevelAndGoOnceSeen()
    {
        GamePlayer player = NewGame(4);
        Assert.DoesNotContain("MonsterCollectionBadging", player.Execute("show"));

        // A chest gives an imp: new on the rooms' defender buttons
        Imp.AddDuplicates(1);
        player.Execute("wait 1");
        Assert.Contains("MonsterCollectionBadging: New!", player.Execute("show"));
        // Two more: ready to level, counted
        Imp.AddDuplicates(2);
        player.Execute("wait 1");
        Assert.Contains("MonsterCollectionBadging: 1\n", player.Execute("show"));
        Assert.True(Imp.LevelUp());
        player.Execute("wait 1");
        Assert.Contains("MonsterCollectionBadging: New!", player.Execute("show"));

        // The picker shows the monsters, then the traps the dungeon brought: each seen, its badge goes
        OpenHatcheryPicker(player);
        string shown = player.Execute("show");
        Assert.DoesNotContain("MonsterCollectionBadging", shown);
        Assert.Contains("TrapCollectionBadging: New!", shown);
        player.Execute("press DefenderSelection.TrapsTabClicked");
        player.Execute("press DefenderSelection.StaffTabClicked");
        Assert.DoesNotContain("CollectionBadging", player.Execute("show"));
    }

    [Fact]
    public void TheGoblinsHealingSpellHealsTheDefenderOfItsRoomAndShowsTheHealthHealed()
    {
        GamePlayer player = NewGame(4);
        Defender goblin = ManagerCollection.Get<CharacterManager>().GetDefenderByStringId("goblin");
        goblin.AddDuplicates(1);
        OpenHatcheryPicker(player);
        PickForHatchery(player, "DefenderSelectItem");
        player.Execute("press DefenderSelection._Close");
        StartAudit(player);
        goblin.Damage(new DamageInfo(30, DamageType.None));
        Assert.Equal(50, goblin.Health);

        // 30% of its 80 health
        player.Execute("press SpellButton.OnSpellButtonPressed");
        Assert.Equal(74, goblin.Health);
        Assert.Contains("healing_spell: 24\n", player.Execute("show"));
    }

    [Fact]
    public void AnAssignedDefenderIsShownInItsRoomAfterARestartAndItsSpellButtonCastsItsSpell()
    {
        GamePlayer player = NewGame(4);
        Goblin.AddDuplicates(1);
        OpenHatcheryPicker(player);
        PickForHatchery(player, "DefenderSelectItem");
        player.Execute("press DefenderSelection._Close");
        player.Execute("quit");

        player = TestData.Boot();
        player.Execute("wait 1");
        StartAudit(player);
        Goblin.Damage(new DamageInfo(30, DamageType.None));
        player.Execute("press SpellButton.OnSpellButtonPressed");
        Assert.Equal(74, Goblin.Health);
    }

    [Fact]
    public void ADefenderKilledInAnAuditIsShownAliveOnceRevivedForGemsAndItsPassiveIsOffWhileItIsDead()
    {
        GamePlayer player = NewGame(4);
        double output = HatcheryOutput;
        GuardHatchery(player);
        Audit audit = StartAudit(player);
        Imp.Kill();
        WaitUntil(player, () => !RaidManager.IsActive(audit), 120);
        CloseRaidSummary(player);
        // Dead, its x1.1 gold is off, as it is after a restart
        Assert.Equal(output, HatcheryOutput, 4);
        Assert.Contains("ReviveCost: 1", player.Execute("show"));

        Wallet(Currency.PremiumCurrency).Add(1, EconomyTracking.Context.Debug);
        player.Execute("press RoomUIDefenderStatus._PurchaseRevive 1");
        player.Execute("wait 1");
        string shown = player.Execute("show");
        Assert.True(Imp.IsAlive());
        Assert.DoesNotContain("ReviveCost", shown);
        Assert.DoesNotContain("ReviveTime", shown);
        Assert.Equal(output * 1.1, HatcheryOutput, 4);
    }

    [Fact]
    public void AUnitWithEnoughCopiesLevelsUpFromItsInfoPopupWithTooFewIsOfferedNoneAndATrapsInfoTellsWhatItDoes()
    {
        GamePlayer player = NewGame(4);
        // Owned with one copy of the two its next level needs
        Imp.AddDuplicates(2);
        Spikes.AddDuplicates(1);
        OpenHatcheryPicker(player);
        player.Execute("press DefenderSelectItem.OnClicked");
        player.Execute("wait 1");
        Assert.DoesNotContain("Level up", player.Execute("show"));
        player.Execute("press CollectableInfoPopup.LevelUpPressed");
        Assert.Equal(1, Imp.Level);
        player.Execute("back");

        Imp.AddDuplicates(1);
        player.Execute("wait 1");
        Assert.Contains("MonsterCollectionBadging: 1\n", player.Execute("show"));
        player.Execute("press DefenderSelectItem.OnClicked");
        player.Execute("wait 1");
        Assert.Contains("m_progressText: 2/2", player.Execute("show"));
        player.Execute("press CollectableInfoPopup.LevelUpPressed");
        player.Execute("wait 1");
        Assert.Equal(2, Imp.Level);
        Assert.Equal(0, Imp.Duplicates);
        string shown = player.Execute("show");
        Assert.Contains("m_progressText: 0/4", shown);
        Assert.DoesNotContain("Level up", shown);
        Assert.DoesNotContain("MonsterCollectionBadging: 1\n", shown);

        // A trap's card tells what it does, as a monster's does
        player.Execute("back");
        player.Execute("press DefenderSelection.TrapsTabClicked");
        player.Execute("press DefenderSelectTrap.OnClicked");
        player.Execute("wait 1");
        Assert.Contains("m_activeSkillText: Spikes stab the first raider to step on them for 5 damage.\n", player.Execute("show"));
    }

}
