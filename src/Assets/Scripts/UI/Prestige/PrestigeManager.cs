using MelriLor.Core.Storage;
using System;
using UnityEngine;

public class PrestigeManager : MonoBehaviour, IDataLoadable
{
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
        SingletonInstance<Profile>.Instance.GetWallet(Currency.PrestigeCurrency).Add(this.GetCurrentPrestigeReward().Total, EconomyTracking.Context.Prestige_Event, null);
        SingletonInstance<Profile>.Instance.GetWallet(Currency.SoftCurrency).Set(Profile.DefaultSoftCurrency);
        SingletonInstance<Clicker.Core.CurrencyGeneratorManager>.Instance.OnPrestige();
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
        SingletonInstance<Profile>.Instance.SaveAll();
        SingletonInstance<Profile>.Instance.ProcessSaveQueueNow(true, false);
    }

    public PrestigeManager.PrestigeReward GetCurrentPrestigeReward()
    {
        double num = Math.Floor(this.PrestigeEarnedByUnlockingRooms());
        double num2 = Math.Floor(this.PrestigeEarnedByUpgradingRooms());
        RaidManager raidManager = ManagerCollection.Get<RaidManager>();
        int auditRaidsWonThisPrestige = raidManager.AuditRaidsWonThisPrestige;
        double num3 = Math.Floor(this.PrestigeEarnedByRaids(auditRaidsWonThisPrestige));
        int pVPRaidsWonThisPrestige = raidManager.PVPRaidsWonThisPrestige;
        double num4 = Math.Floor(this.PrestigeEarnedByPVPRaids(pVPRaidsWonThisPrestige));
        double num5 = num + num2 + num3 + num4;
        CharacterEffectManager characterEffectManager = ManagerCollection.Get<CharacterEffectManager>();
        double num6 = characterEffectManager.GlobalDungeonDollarsPrestigeMultiplier();
        double num7 = Math.Floor(num5 * num6);
        double num8 = num7 - num5;
        num5 = num7;
        PrestigeManager.PrestigeReward result = default(PrestigeManager.PrestigeReward);
        result.Upgrades = num + num2;
        result.Audits = num3;
        result.Raids = num4;
        result.SpellBonus = num8;
        result.Total = num5;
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
        double value = (double)ManagerCollection.Get<Clicker.Core.CurrencyGeneratorManager>().CalculateTotalRoomLevel();
        double multiplierPerStar = this.m_balancing.MultiplierPerStar;
        return this.CalculateAmount(value, multiplierPerStar);
    }

    private double PrestigeEarnedByRaids(int auditsWon)
    {
        double multiplierPerRaid = this.m_balancing.MultiplierPerRaid;
        double bonusPerRaid = this.m_balancing.BonusPerRaid;
        CharacterEffectManager characterEffectManager = ManagerCollection.Get<CharacterEffectManager>();
        double num = characterEffectManager.GlobalDungeonDollarsAddOn(false);
        return this.CalculateAmount((double)auditsWon, multiplierPerRaid) + this.CalculateRaidBonus((double)auditsWon, bonusPerRaid) + num * (double)auditsWon;
    }

    private double PrestigeEarnedByPVPRaids(int pvpsWon)
    {
        double basePVPMultiplier = this.m_balancing.BasePVPMultiplier;
        double bonusPerPVPRaid = this.m_balancing.BonusPerPVPRaid;
        CharacterEffectManager characterEffectManager = ManagerCollection.Get<CharacterEffectManager>();
        double num = characterEffectManager.GlobalDungeonDollarsAddOn(true);
        return this.CalculateAmount((double)pvpsWon, basePVPMultiplier) + this.CalculateRaidBonus((double)pvpsWon, bonusPerPVPRaid) + num * (double)pvpsWon;
    }

    private double CalculateRaidBonus(double count, double muliplier)
    {
        return count * muliplier;
    }

    private double CalculateAmount(double count, double muliplier)
    {
        double baseMultiplier = this.m_balancing.BaseMultiplier;
        return count * (count + 1.0) / 2.0 * count * muliplier * baseMultiplier;
    }

    public double GetLastRaidPrestigeEarnAmount()
    {
        RaidManager raidManager = ManagerCollection.Get<RaidManager>();
        double num = Math.Floor(this.PrestigeEarnedByRaids(raidManager.AuditRaidsWonThisPrestige - 1)) + Math.Floor(this.PrestigeEarnedByPVPRaids(raidManager.PVPRaidsWonThisPrestige));
        double num2 = Math.Floor(this.PrestigeEarnedByRaids(raidManager.AuditRaidsWonThisPrestige)) + Math.Floor(this.PrestigeEarnedByPVPRaids(raidManager.PVPRaidsWonThisPrestige));
        double num3 = num2 - num;
        return Math.Floor(num3);
    }

    public double GetLastPVPRaidPrestigeEarnAmount()
    {
        RaidManager raidManager = ManagerCollection.Get<RaidManager>();
        double num = Math.Floor(this.PrestigeEarnedByRaids(raidManager.AuditRaidsWonThisPrestige)) + Math.Floor(this.PrestigeEarnedByPVPRaids(raidManager.PVPRaidsWonThisPrestige - 1));
        double num2 = Math.Floor(this.PrestigeEarnedByRaids(raidManager.AuditRaidsWonThisPrestige)) + Math.Floor(this.PrestigeEarnedByPVPRaids(raidManager.PVPRaidsWonThisPrestige));
        double num3 = num2 - num;
        return Math.Floor(num3);
    }
}
