using System;
using System.Collections.Generic;
using Clicker.Core;
using MelriLor.Core.Storage;

/// <summary>
/// What the player has done over the life of the profile, kept through prestiges: time played, purchases,
/// currency earned, raids, the furthest location owned and the most rooms upgraded to each rarity.
/// </summary>
public class LifetimeStats : SingletonInstance<LifetimeStats>, IInitialised, IProfileDelegate, IUpdatable
{
    private const string k_profileKey = "lt";

    private PurchaseStats m_purchaseStats = new PurchaseStats();
    private Dictionary<CurrencyGeneratorRarity, uint> m_maxRoomUpgrades = CreateRoomUpgrades();

    private double m_totalSeconds = 0.0;
    private double m_totalSecondsTravelledBackwards = 0.0;
    private double m_lifetimePremiumCurrency = 0.0;
    private double m_lifetimePrestigeCurrency = 0.0;
    private int m_lifetimePrestiges = 0;
    private ulong m_lifetimePVERaidsCompleted = 0;
    private int m_totalPVPRaidsWon = 0;
    private int m_highestOwnedEnvironment = 0;

    #region Properties

    /// <summary>Seconds the profile has progressed: played, and away.</summary>
    public double TotalSeconds { get { return m_totalSeconds; } }

    public double TotalSecondsTravelledBackwards { get { return m_totalSecondsTravelledBackwards; } }

    public double LifetimePremiumCurrency { get { return m_lifetimePremiumCurrency; } }

    public double LifetimePrestigeCurrency { get { return m_lifetimePrestigeCurrency; } }

    public int LifetimePrestiges { get { return m_lifetimePrestiges; } }

    public PurchaseStats LifetimePurchaseStats { get { return m_purchaseStats; } }

    /// <summary>In-app purchases made.</summary>
    public int LifetimePurchases
    {
        get
        {
            int count = 0;
            List<PurchaseStats.PurchaseInfo> purchases = m_purchaseStats.Purchases;
            for (int i = 0; i < purchases.Count; i++)
            {
                count += purchases[i].PurchaseCount;
            }
            return count;
        }
    }

    public ulong LifetimePVERaidsCompleted { get { return m_lifetimePVERaidsCompleted; } }

    public int TotalPVPRaidsWon { get { return m_totalPVPRaidsWon; } }

    /// <summary>The index of the furthest location ever unlocked.</summary>
    public int HighestOwnedEnvironment { get { return m_highestOwnedEnvironment; } }

    /// <summary>For each rarity, the most rooms that have been at it or above at once.</summary>
    public Dictionary<CurrencyGeneratorRarity, uint> MaxRoomUpgrades { get { return m_maxRoomUpgrades; } }

    #endregion

    public void AddSecondsProgressed(double seconds)
    {
        if (seconds > 0.0)
        {
            m_totalSeconds += seconds;
            SingletonInstance<Profile>.Instance.QueueSave(this);
        }
    }

    public void AddSecondsTravelledBackwards(double seconds)
    {
        if (seconds > 0.0)
        {
            m_totalSecondsTravelledBackwards += seconds;
            SingletonInstance<Profile>.Instance.QueueSave(this);
        }
    }

    public void OnPVPRaidComplete(bool won)
    {
        if (won)
        {
            m_totalPVPRaidsWon++;
            SingletonInstance<Profile>.Instance.QueueSave(this);
        }
    }

    #region Tracking

    private void OnPremiumCurrencyAdded(double amount)
    {
        if (amount > 0.0)
        {
            m_lifetimePremiumCurrency += amount;
            SingletonInstance<Profile>.Instance.QueueSave(this);
        }
    }

    private void OnPrestigeCurrencyAdded(double amount)
    {
        if (amount > 0.0)
        {
            m_lifetimePrestigeCurrency += amount;
            SingletonInstance<Profile>.Instance.QueueSave(this);
        }
    }

    private void OnPrestige()
    {
        m_lifetimePrestiges++;
        SingletonInstance<Profile>.Instance.QueueSave(this);
    }

    private void OnRaidEnded(Raid raid)
    {
        if (!raid.IsPvP())
        {
            m_lifetimePVERaidsCompleted++;
            SingletonInstance<Profile>.Instance.QueueSave(this);
        }
    }

    private void OnLocationPurchased(int index)
    {
        if (index > m_highestOwnedEnvironment)
        {
            m_highestOwnedEnvironment = index;
            SingletonInstance<Profile>.Instance.QueueSave(this);
        }
    }

    #endregion

    #region IInitialised

    public void Initialise()
    {
        m_purchaseStats.Initialise();
        Subscribe(true);
    }

    public void Shutdown()
    {
        m_purchaseStats.Shutdown();
        Subscribe(false);

        Profile profile = SingletonInstance<Profile>.Instance;
        if (profile != null)
        {
            profile.GetWallet(Currency.PremiumCurrency).OnCurrencyAdded -= OnPremiumCurrencyAdded;
            profile.GetWallet(Currency.PrestigeCurrency).OnCurrencyAdded -= OnPrestigeCurrencyAdded;
        }
    }

    private void Subscribe(bool subscribe)
    {
        CurrencyGeneratorManager generators = ManagerCollection.Get<CurrencyGeneratorManager>();
        if (generators != null)
        {
            generators.OnGeneratorGroupPurchased -= OnLocationPurchased;
            if (subscribe)
            {
                generators.OnGeneratorGroupPurchased += OnLocationPurchased;
            }
        }

        PrestigeManager prestige = ManagerCollection.Get<PrestigeManager>();
        if (prestige != null)
        {
            prestige.OnPrestigeDataPass -= OnPrestige;
            if (subscribe)
            {
                prestige.OnPrestigeDataPass += OnPrestige;
            }
        }

        RaidManager raids = ManagerCollection.Get<RaidManager>();
        if (raids != null)
        {
            raids.OnRaidEnded -= OnRaidEnded;
            if (subscribe)
            {
                raids.OnRaidEnded += OnRaidEnded;
            }
        }
    }

    #endregion

    #region IProfileDelegate

    public string Id { get { return GetType().Name; } }

    public void SaveProfile()
    {
        DictionaryValue data = KeyValueStorage.GrabDictionary(k_profileKey);
        data.BulkClear();
        data.BulkSet("secs", m_totalSeconds);
        data.BulkSet("back", m_totalSecondsTravelledBackwards);
        data.BulkSet("pc", m_lifetimePremiumCurrency);
        data.BulkSet("ptc", m_lifetimePrestigeCurrency);
        data.BulkSet("prestiges", m_lifetimePrestiges);
        data.BulkSet("pve", (long)m_lifetimePVERaidsCompleted);
        data.BulkSet("pvpwon", m_totalPVPRaidsWon);
        data.BulkSet("env", m_highestOwnedEnvironment);
        foreach (KeyValuePair<CurrencyGeneratorRarity, uint> pair in m_maxRoomUpgrades)
        {
            data.BulkSet("rooms" + pair.Key, (long)pair.Value);
        }
        data.FinishBulk();

        m_purchaseStats.SaveProfile();
    }

    public void LoadProfile()
    {
        DictionaryValue data;
        KeyValueStorage.TryGetKeyValue(k_profileKey, out data);
        m_totalSeconds = data.SafeGet("secs", 0.0);
        m_totalSecondsTravelledBackwards = data.SafeGet("back", 0.0);
        m_lifetimePremiumCurrency = data.SafeGet("pc", 0.0);
        m_lifetimePrestigeCurrency = data.SafeGet("ptc", 0.0);
        m_lifetimePrestiges = data.SafeGet("prestiges", 0);
        m_lifetimePVERaidsCompleted = (ulong)Math.Max(0L, data.SafeGet("pve", 0L));
        m_totalPVPRaidsWon = data.SafeGet("pvpwon", 0);
        m_highestOwnedEnvironment = data.SafeGet("env", 0);

        m_maxRoomUpgrades = CreateRoomUpgrades();
        for (CurrencyGeneratorRarity rarity = CurrencyGeneratorRarity.Bronze; rarity < CurrencyGeneratorRarity.Count; rarity++)
        {
            m_maxRoomUpgrades[rarity] = (uint)Math.Max(0L, data.SafeGet("rooms" + rarity, 0L));
        }

        m_purchaseStats.LoadProfile();
    }

    public void PostLoadProfile()
    {
        Profile profile = SingletonInstance<Profile>.Instance;
        profile.GetWallet(Currency.PremiumCurrency).OnCurrencyAdded -= OnPremiumCurrencyAdded;
        profile.GetWallet(Currency.PremiumCurrency).OnCurrencyAdded += OnPremiumCurrencyAdded;
        profile.GetWallet(Currency.PrestigeCurrency).OnCurrencyAdded -= OnPrestigeCurrencyAdded;
        profile.GetWallet(Currency.PrestigeCurrency).OnCurrencyAdded += OnPrestigeCurrencyAdded;

        CurrencyGeneratorManager generators = ManagerCollection.Get<CurrencyGeneratorManager>();
        if (generators != null)
        {
            OnLocationPurchased(generators.GeneratorGroupsUnlocked - 1);
        }

        m_purchaseStats.PostLoadProfile();
    }

    #endregion

    private static Dictionary<CurrencyGeneratorRarity, uint> CreateRoomUpgrades()
    {
        var result = new Dictionary<CurrencyGeneratorRarity, uint>();
        for (CurrencyGeneratorRarity rarity = CurrencyGeneratorRarity.Bronze; rarity < CurrencyGeneratorRarity.Count; rarity++)
        {
            result[rarity] = 0;
        }
        return result;
    }

    #region IUpdatable

    public void UpdateTime(double deltaTime)
    {
        // Played time counts as it passes; it goes out with the next save.
        m_totalSeconds += deltaTime;
    }

    public void AddTime(double deltaTime)
    {
        // Time away is added by the profile through AddSecondsProgressed.
    }

    #endregion
}
