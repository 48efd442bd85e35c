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

    private static Trap Spikes => ManagerCollection.Get<TrapManager>().GetTrapByStringId("spikes");

    private static RaidManager Raids => ManagerCollection.Get<RaidManager>();

    private static GamePlayer NewGame(int rooms)
    {
        Wipe();
        GamePlayer player = Boot();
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
        Wipe();
    }

    private static void Wipe()
    {
        Application.Quit();
        PlayerPrefs.DeleteAll();
        string cloud = System.IO.Path.Combine(Application.persistentDataPath, "cloud");
        if (System.IO.Directory.Exists(cloud))
        {
            System.IO.Directory.Delete(cloud, true);
        }
    }

    private static GamePlayer Boot()
    {
        var player = new GamePlayer();
        player.Start();
        return player;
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
        player = Boot();
        player.Execute("wait 1");
        Assert.True(Imp.IsAssigned());
        Assert.True(Imp.IsAlive());
        Assert.Equal(Imp.MaxHealth, Imp.Health);
    }
}
