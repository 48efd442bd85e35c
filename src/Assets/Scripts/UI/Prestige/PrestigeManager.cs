/*
 * Computes and performs prestige. It works out the prestige currency a player would earn from
 * rooms unlocked, total room level and raids won this run, then performs the reset that grants it.
 * Balancing comes from the first PrestigeDatabase entry, so LoadData must run before any reward is
 * computed. Prestige grants the reward and resets soft currency and generators. It then raises the
 * data and visual callbacks in that order and saves at once.
 */
using MelriLor.Core.Storage;
using System;
using UnityEngine;

public class PrestigeManager : MonoBehaviour, IDataLoadable
{
    /// <summary>
    /// Upgrades sums the room unlock and room level parts, Audits and Raids are the audit and PvP
    /// raid parts, SpellBonus is what the character effect multiplier adds, and Total includes that
    /// bonus.
    /// </summary>
    public struct PrestigeReward
    {
        public double Upgrades;
        public double Audits;
        public double Raids;
        public double SpellBonus;
        public double Total;
    }

    public Action OnPrestigeDataPass;

    public Action OnPrestigeVisualPass;

    [SerializeField]
    private PrestigeVisualDatabase m_visualDatabase;

    private bool m_alwaysAllowPrestige;

    private PrestigeDataDefinition m_balancing;

    /// <summary>
    /// The setter also writes the flag to key-value storage; the getter reads only the field.
    /// </summary>
    public bool DEBUG_AlwaysAllowPrestige
    {
        get
        {
            return this.m_alwaysAllowPrestige;
        }
        set
        {
            this.m_alwaysAllowPrestige = value;
            KeyValueStorage.SetValue("PrestigeManager.AlwaysAllowPrestige", (Value)this.m_alwaysAllowPrestige);
        }
    }

    public PrestigeVisualDatabase VisualDatabase
    {
        get
        {
            return this.m_visualDatabase;
        }
    }

    private void Awake()
    {
    }

    public void LoadData(IDataLoader loader)
    {
        PrestigeDatabase prestigeDatabase = loader.Load<PrestigeDatabase>("Data/PrestigeDatabase");
        this.m_balancing = prestigeDatabase[0];
    }

    public void Prestige()
    {
        // The reward is computed here, before the soft-currency reset and
        // CurrencyGeneratorManager.OnPrestige, so it reads the state as it was before those calls.
        SingletonInstance<Profile>.Instance.GetWallet(Currency.PrestigeCurrency).Add(this.GetCurrentPrestigeReward().Total, EconomyTracking.Context.Prestige_Event, null);
        SingletonInstance<Profile>.Instance.GetWallet(Currency.SoftCurrency).Set(Profile.DefaultSoftCurrency);
        SingletonInstance<Clicker.Core.CurrencyGeneratorManager>.Instance.OnPrestige();
        // Each callback is copied to a local before its null check, and the data pass runs before
        // the visual pass.
        Action onPrestigeDataPass = this.OnPrestigeDataPass;
        if (onPrestigeDataPass != null)
        {
            onPrestigeDataPass();
        }
        Action onPrestigeVisualPass = this.OnPrestigeVisualPass;
        if (onPrestigeVisualPass != null)
        {
            onPrestigeVisualPass();
        }
        ManagerCollection.Get<MissionManager>().Tracker.OnPrestiged();
        // Saves everything and processes the save queue right away instead of leaving it queued.
        SingletonInstance<Profile>.Instance.SaveAll();
        SingletonInstance<Profile>.Instance.ProcessSaveQueueNow(true, false);
    }

    public PrestigeManager.PrestigeReward GetCurrentPrestigeReward()
    {
        // Each part is floored on its own before summing, and the multiplied total is floored
        // again. For example, parts 10.7, 5.2, 3.9 and 0 give 10 + 5 + 3 + 0 = 18. A multiplier of
        // 1.5 gives 27, so SpellBonus is 9.
        double roomUnlockPrestige = Math.Floor(this.PrestigeEarnedByUnlockingRooms());
        double roomUpgradePrestige = Math.Floor(this.PrestigeEarnedByUpgradingRooms());
        RaidManager raidManager = ManagerCollection.Get<RaidManager>();
        int auditRaidsWonThisPrestige = raidManager.AuditRaidsWonThisPrestige;
        double auditPrestige = Math.Floor(this.PrestigeEarnedByRaids(auditRaidsWonThisPrestige));
        int pVPRaidsWonThisPrestige = raidManager.PVPRaidsWonThisPrestige;
        double pvpRaidPrestige = Math.Floor(this.PrestigeEarnedByPVPRaids(pVPRaidsWonThisPrestige));
        double total = roomUnlockPrestige + roomUpgradePrestige + auditPrestige + pvpRaidPrestige;
        CharacterEffectManager characterEffectManager = ManagerCollection.Get<CharacterEffectManager>();
        double prestigeMultiplier = characterEffectManager.GlobalDungeonDollarsPrestigeMultiplier();
        double multipliedTotal = Math.Floor(total * prestigeMultiplier);
        double spellBonus = multipliedTotal - total;
        total = multipliedTotal;
        PrestigeManager.PrestigeReward result = default(PrestigeManager.PrestigeReward);
        result.Upgrades = roomUnlockPrestige + roomUpgradePrestige;
        result.Audits = auditPrestige;
        result.Raids = pvpRaidPrestige;
        result.SpellBonus = spellBonus;
        result.Total = total;
        return result;
    }

    private double PrestigeEarnedByUnlockingRooms()
    {
        double generatorsUnlocked = (double)ManagerCollection.Get<Clicker.Core.CurrencyGeneratorManager>().GeneratorsUnlocked;
        double multiplierPerRoom = this.m_balancing.MultiplierPerRoom;
        return this.CalculateAmount(generatorsUnlocked, multiplierPerRoom);
    }

    private double PrestigeEarnedByUpgradingRooms()
    {
        double totalRoomLevel = (double)ManagerCollection.Get<Clicker.Core.CurrencyGeneratorManager>().CalculateTotalRoomLevel();
        double multiplierPerStar = this.m_balancing.MultiplierPerStar;
        return this.CalculateAmount(totalRoomLevel, multiplierPerStar);
    }

    private double PrestigeEarnedByRaids(int auditsWon)
    {
        double multiplierPerRaid = this.m_balancing.MultiplierPerRaid;
        double bonusPerRaid = this.m_balancing.BonusPerRaid;
        CharacterEffectManager characterEffectManager = ManagerCollection.Get<CharacterEffectManager>();
        double addOnPerRaid = characterEffectManager.GlobalDungeonDollarsAddOn(false);
        // Audit raids earn the growing amount from CalculateAmount, plus a linear bonus per raid
        // and a per-raid add-on from character effects. The PvP version below uses its own
        // balancing values and passes true for the add-on.
        return this.CalculateAmount((double)auditsWon, multiplierPerRaid) + this.CalculateRaidBonus((double)auditsWon, bonusPerRaid) + addOnPerRaid * (double)auditsWon;
    }

    private double PrestigeEarnedByPVPRaids(int pvpsWon)
    {
        double basePVPMultiplier = this.m_balancing.BasePVPMultiplier;
        double bonusPerPVPRaid = this.m_balancing.BonusPerPVPRaid;
        CharacterEffectManager characterEffectManager = ManagerCollection.Get<CharacterEffectManager>();
        double addOnPerRaid = characterEffectManager.GlobalDungeonDollarsAddOn(true);
        return this.CalculateAmount((double)pvpsWon, basePVPMultiplier) + this.CalculateRaidBonus((double)pvpsWon, bonusPerPVPRaid) + addOnPerRaid * (double)pvpsWon;
    }

    private double CalculateRaidBonus(double count, double muliplier)
    {
        return count * muliplier;
    }

    /// <summary>
    /// Returns count squared times (count + 1) / 2, times the given and base multipliers. For
    /// example, count 4 gives 4 × 5 / 2 = 10, times 4 = 40, before the multipliers; count 0 gives
    /// 0.
    /// </summary>
    private double CalculateAmount(double count, double muliplier)
    {
        double baseMultiplier = this.m_balancing.BaseMultiplier;
        return count * (count + 1.0) / 2.0 * count * muliplier * baseMultiplier;
    }

    /// <summary>
    /// Gain from the latest audit raid: the total at the current audit count minus the total at one
    /// fewer. The PvP part is the same in both and cancels, and each part is floored as in
    /// GetCurrentPrestigeReward. The character effect multiplier is not applied.
    /// </summary>
    public double GetLastRaidPrestigeEarnAmount()
    {
        RaidManager raidManager = ManagerCollection.Get<RaidManager>();
        double earnedBefore = Math.Floor(this.PrestigeEarnedByRaids(raidManager.AuditRaidsWonThisPrestige - 1)) + Math.Floor(this.PrestigeEarnedByPVPRaids(raidManager.PVPRaidsWonThisPrestige));
        double earnedNow = Math.Floor(this.PrestigeEarnedByRaids(raidManager.AuditRaidsWonThisPrestige)) + Math.Floor(this.PrestigeEarnedByPVPRaids(raidManager.PVPRaidsWonThisPrestige));
        double earnedByLast = earnedNow - earnedBefore;
        return Math.Floor(earnedByLast);
    }

    /// <summary>
    /// The same difference for the latest PvP raid, with the audit count held fixed.
    /// </summary>
    public double GetLastPVPRaidPrestigeEarnAmount()
    {
        RaidManager raidManager = ManagerCollection.Get<RaidManager>();
        double earnedBefore = Math.Floor(this.PrestigeEarnedByRaids(raidManager.AuditRaidsWonThisPrestige)) + Math.Floor(this.PrestigeEarnedByPVPRaids(raidManager.PVPRaidsWonThisPrestige - 1));
        double earnedNow = Math.Floor(this.PrestigeEarnedByRaids(raidManager.AuditRaidsWonThisPrestige)) + Math.Floor(this.PrestigeEarnedByPVPRaids(raidManager.PVPRaidsWonThisPrestige));
        double earnedByLast = earnedNow - earnedBefore;
        return Math.Floor(earnedByLast);
    }
}
