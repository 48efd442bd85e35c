using System;
using System.Collections.Generic;
using MelriLor.Core.Storage;
using UnityEngine;

/// <summary>
/// A collectable trap assigned to a room: owned and levelled with duplicates; when a raider walks into its trigger zone
/// it spends a charge to cast its spell, then waits its retrigger time. Spent charges recharge over time (or for premium currency).
/// </summary>
public class Trap : Character, ICollectable
{
    public const float DEFAULT_ROOM_POSITION = 0.5f;

    private TrapManager m_trapManager;
    private TrapDefinition m_trapDefinition;
    private TrapVisualDefinition m_visuals;
    private TrapUnlockDefinition m_unlock;
    private bool m_ownedByPlayer;
    private CollectionState m_collection;
    private int m_charges;
    private double m_rechargeElapsed;
    private double m_retriggerRemaining;
    private bool m_wasAssigned;

    public event Action AssignedStateChanged;

    public event Action ChargesChanged;

    public event Action RechargeProgress;

    // The trap was triggered (its spell cast)
    public event Action SpecialAttack;

    public Trap(TrapManager trapManager, TrapDefinition definition, TrapVisualDefinition visuals, TrapUnlockDefinition unlock, bool ownedByPlayer)
        : base(ManagerCollection.Get<CharacterManager>(), new CharacterDefinition(definition.ID, definition.Rarity, definition.MaxLevel, definition.SpellID), 0)
    {
        m_trapManager = trapManager;
        m_trapDefinition = definition;
        m_visuals = visuals;
        m_unlock = unlock;
        m_ownedByPlayer = ownedByPlayer;
        m_roomPosition = DEFAULT_ROOM_POSITION;
        m_collection = new CollectionState(trapManager, ownedByPlayer ? "TRAP-" + definition.ID : null, ownedByPlayer, () => m_trapManager.RaiseNewStatusChanged(), () => m_trapManager.RaiseNewStatusChanged());
    }

    public new TrapDefinition Definition
    {
        get { return m_trapDefinition; }
    }

    public TrapVisualDefinition Visuals
    {
        get { return m_visuals; }
    }

    #region ICollectable

    public Rarity Rarity
    {
        get { return m_trapDefinition.Rarity; }
    }

    public bool IsOwned
    {
        get { return m_level > 0; }
    }

    public bool IsNew
    {
        get { return m_collection.IsNew; }
    }

    public bool IsUnlocked
    {
        get { return m_collection.IsUnlocked; }
    }

    public bool IsLimitedEdition
    {
        get { return false; }
    }

    public int Weight
    {
        get { return m_unlock != null ? m_unlock.Weight : 0; }
    }

    public int FirstTimeWeight
    {
        get { return m_unlock != null ? m_unlock.FirstTimeWeight : 0; }
    }

    public int CalculateTotalDuplicatesAcquired()
    {
        return m_collection.TotalDuplicatesAcquired;
    }

    #endregion

    public override Teams Team
    {
        get { return m_ownedByPlayer ? Teams.Player : Teams.Enemy; }
    }

    public bool CanBeUnlocked
    {
        get { return !m_collection.IsUnlocked && m_trapDefinition.CanBeOwned; }
    }

    public int Duplicates
    {
        get { return m_collection.Duplicates; }
    }

    public bool IsMaxLevel
    {
        get { return m_level >= m_trapDefinition.MaxLevel; }
    }

    public bool IsReadyToLevel
    {
        get { return IsOwned && !IsMaxLevel && m_collection.Duplicates >= DuplicatesRequiredForNextLevel(); }
    }

    #region Collection

    public bool Unlock()
    {
        return CanBeUnlocked && m_collection.Unlock();
    }

    public bool Adopt()
    {
        if (IsOwned)
        {
            return false;
        }

        m_level = 1;
        m_health = MaxHealth;
        m_charges = MaxCharges;
        m_rechargeElapsed = 0.0;
        m_activeSpell.RecalculateLevelMultipliers();
        m_collection.Adopt();
        m_trapManager.OnTrapAdopted(this);
        return true;
    }

    // The first copy of an unowned trap adopts it, the others are duplicates towards its next levels
    public void AddDuplicates(int amount)
    {
        m_collection.AddDuplicates(amount, IsOwned, Adopt);
    }

    public int DuplicatesRequiredForNextLevel()
    {
        TrapLevelDefinition level = m_trapManager.GetLevelData(Mathf.Max(1, m_level));
        if (level == null)
        {
            return int.MaxValue;
        }
        return CollectionState.DuplicatesByRarity(m_trapDefinition.Rarity, level.NextLevelCostCommon, level.NextLevelCostRare, level.NextLevelCostEpic);
    }

    public bool LevelUp()
    {
        return m_collection.LevelUp(IsOwned && !IsMaxLevel, DuplicatesRequiredForNextLevel, () => SetLevel(m_level + 1), () => m_trapManager.OnTrapLevelledUp(this));
    }

    public void SetLevel(int level)
    {
        int maxCharges = MaxCharges;
        m_level = Mathf.Clamp(level, 0, m_trapDefinition.MaxLevel);
        m_health = MaxHealth;
        m_charges = m_ownedByPlayer ? Mathf.Clamp(m_charges + MaxCharges - maxCharges, 0, MaxCharges) : MaxCharges;
        m_activeSpell.RecalculateLevelMultipliers();
        RaiseChargesChanged();
    }

    public void MarkSeen()
    {
        m_collection.MarkSeen();
    }

    #endregion

    #region Assignment

    // Where it is placed in the defense setup in play (-1 when it isn't placed there)
    public override int EnvironmentIndex
    {
        get
        {
            int environmentIndex;
            int roomIndex;
            m_trapManager.FindPlacement(this, out environmentIndex, out roomIndex);
            return environmentIndex;
        }
    }

    public override int RoomIndex
    {
        get
        {
            int environmentIndex;
            int roomIndex;
            m_trapManager.FindPlacement(this, out environmentIndex, out roomIndex);
            return roomIndex;
        }
    }

    public bool IsAssigned()
    {
        int environmentIndex;
        int roomIndex;
        return m_trapManager.FindPlacement(this, out environmentIndex, out roomIndex);
    }

    // Tells the listeners when it has been placed in or taken out of the defense setup in play
    public void RefreshAssignedState()
    {
        bool isAssigned = IsAssigned();
        if (isAssigned != m_wasAssigned)
        {
            m_wasAssigned = isAssigned;
            if (!isAssigned)
            {
                m_activeSpell.StopAllEffects();
            }
            if (AssignedStateChanged != null)
            {
                AssignedStateChanged();
            }
        }
    }

    #endregion

    #region Charges

    public int Charges
    {
        get { return m_charges; }
    }

    public int MaxCharges
    {
        get
        {
            if (!IsOwned)
            {
                return 0;
            }
            TrapChargeDefinition charges = m_trapManager.GetChargeData(m_trapDefinition.ID);
            if (charges == null || charges.ChargeAmounts == null || charges.ChargeAmounts.Count == 0)
            {
                return 1;
            }
            return charges.ChargeAmounts[Mathf.Clamp(m_level - 1, 0, charges.ChargeAmounts.Count - 1)];
        }
    }

    public double RechargeTimePerCharge
    {
        get
        {
            TrapLevelDefinition level = m_trapManager.GetLevelData(Mathf.Max(1, m_level));
            float multiplier = level != null && level.RechargeTimePerChargeMultiplier > 0f ? level.RechargeTimePerChargeMultiplier : 1f;
            return Math.Max(1.0, m_trapDefinition.BaseRechargeTimePerChargeSeconds * multiplier);
        }
    }

    // No charges left
    public bool IsCoolingDown()
    {
        return IsOwned && m_charges <= 0;
    }

    // Waiting to be able to trigger again, or disabled by a spell
    public bool IsBusy()
    {
        return m_retriggerRemaining > 0.0 || HasEffect(e => e.DisableTrap) || DetermineIfStunned();
    }

    // Progress (0 to 1) of the charge being recharged
    public float CalculateRechargeAmount()
    {
        if (m_charges >= MaxCharges)
        {
            return 1f;
        }
        return Mathf.Clamp01((float)(m_rechargeElapsed / RechargeTimePerCharge));
    }

    public int CalculateRemainingSecondsToFullyRecharge()
    {
        int missing = MaxCharges - m_charges;
        if (missing <= 0)
        {
            return 0;
        }
        return Mathf.CeilToInt((float)(missing * RechargeTimePerCharge - m_rechargeElapsed));
    }

    // Premium currency to recharge fully at once: one per started minute of recharging left
    public int CalculateTotalRechargePrice()
    {
        int seconds = CalculateRemainingSecondsToFullyRecharge();
        return seconds > 0 ? Mathf.CeilToInt(seconds / 60f) : 0;
    }

    public void RefillCharges()
    {
        m_charges = MaxCharges;
        m_rechargeElapsed = 0.0;
        m_collection.SaveChange();
        RaiseChargesChanged();
    }

    // Recharges spent charges over this much time
    public void Recharge(double deltaTime)
    {
        int maxCharges = MaxCharges;
        if (m_charges >= maxCharges)
        {
            m_rechargeElapsed = 0.0;
            return;
        }

        m_rechargeElapsed += deltaTime;
        double perCharge = RechargeTimePerCharge;
        bool changed = false;
        while (m_rechargeElapsed >= perCharge && m_charges < maxCharges)
        {
            m_rechargeElapsed -= perCharge;
            m_charges++;
            changed = true;
        }
        if (m_charges >= maxCharges)
        {
            m_rechargeElapsed = 0.0;
        }

        if (RechargeProgress != null)
        {
            RechargeProgress();
        }
        if (changed)
        {
            m_collection.SaveChange();
            RaiseChargesChanged();
        }
    }

    private void RaiseChargesChanged()
    {
        if (ChargesChanged != null)
        {
            ChargesChanged();
        }
    }

    #endregion

    #region Raid

    public override bool IsAllowedToCastSpells()
    {
        return IsOwned && IsAssigned() && !HasEffect(e => e.DisableTrap) && base.IsAllowedToCastSpells();
    }

    public override bool ShouldAutoCastCastableSpells()
    {
        return true;
    }

    // Traps take no damage
    public override bool Damage(DamageInfo damageInfo)
    {
        return false;
    }

    public override int DetermineMinDamage()
    {
        TrapLevelDefinition level = m_trapManager.GetLevelData(Mathf.Max(1, m_level));
        return Mathf.RoundToInt(m_trapDefinition.BaseSpellDamageMin * (level != null ? level.SpellDamageMinMultiplier : 1f));
    }

    public override int DetermineMaxDamage()
    {
        TrapLevelDefinition level = m_trapManager.GetLevelData(Mathf.Max(1, m_level));
        return Mathf.Max(DetermineMinDamage(), Mathf.RoundToInt(m_trapDefinition.BaseSpellDamageMax * (level != null ? level.SpellDamageMaxMultiplier : 1f)));
    }

    public override float DeterminePowerLevel(Side side)
    {
        if (!IsOwned)
        {
            return 0f;
        }
        TrapLevelDefinition level = m_trapManager.GetLevelData(m_level);
        return m_trapDefinition.BasePowerLevel * (level != null ? level.PowerLevelMultiplier : 1f);
    }

    protected override int CalculateBaseMaxHealth()
    {
        if (m_trapDefinition == null || m_level <= 0)
        {
            return 0;
        }
        TrapLevelDefinition level = m_trapManager.GetLevelData(m_level);
        return Mathf.Max(1, Mathf.RoundToInt(m_trapDefinition.BaseSpellHealth * (level != null ? level.SpellHealthMultipler : 1f)));
    }

    protected override void DealDamage()
    {
    }

    // Spells, retriggering, and springing on a raider that walks into its trigger zone
    public override void UpdateTime(double deltaTime)
    {
        base.UpdateTime(deltaTime);
        if (m_retriggerRemaining > 0.0)
        {
            m_retriggerRemaining = Math.Max(0.0, m_retriggerRemaining - deltaTime);
        }
        if (!IsOwned)
        {
            return;
        }

        m_activeSpell.OnTimer();
        if (m_charges > 0 && !IsBusy())
        {
            Raider raider = FindRaiderInTriggerZone();
            if (raider != null)
            {
                Spring(raider);
            }
        }
    }

    private void Spring(Raider raider)
    {
        m_charges--;
        m_retriggerRemaining = m_trapManager.GetRetriggerTime(m_trapDefinition.ID, m_level);
        m_collection.SaveChange();

        m_activeSpell.OnTrap(raider);
        if (SpecialAttack != null)
        {
            SpecialAttack();
        }
        RaiseChargesChanged();
    }

    private Raider FindRaiderInTriggerZone()
    {
        int environmentIndex;
        int roomIndex;
        if (!m_trapManager.FindPlacement(this, out environmentIndex, out roomIndex))
        {
            return null;
        }

        Raid raid = ManagerCollection.Get<RaidManager>().GetRaidInEnvironment(environmentIndex);
        if (!RaidManager.IsRaiding(raid) || raid.RaidingParty == null)
        {
            return null;
        }

        float min = m_visuals != null ? m_visuals.TrapTriggerMin : 0f;
        float max = m_visuals != null ? m_visuals.TrapTriggerMax : 1f;
        List<Raider> raiders = raid.RaidingParty.AliveRaiders;
        for (int i = 0; i < raiders.Count; i++)
        {
            Raider raider = raiders[i];
            if (raider.RoomIndex == roomIndex && raider.IsAlive() && raider.RoomPosition >= min && raider.RoomPosition <= max)
            {
                return raider;
            }
        }
        return null;
    }

    #endregion

    #region Profile

    public void SaveProfile()
    {
        m_collection.SaveProfile(m_level, data =>
        {
            data.BulkSet("chg", m_charges);
            data.BulkSet("rec", m_rechargeElapsed);
        });
    }

    public void LoadProfile()
    {
        StopAllEffects();
        m_rechargeElapsed = 0.0;
        m_retriggerRemaining = 0.0;

        DictionaryValue data;
        m_level = m_collection.LoadProfile(m_trapDefinition.MaxLevel, out data);
        if (data != null)
        {
            m_charges = Mathf.Clamp(data.SafeGet("chg", MaxCharges), 0, MaxCharges);
            m_rechargeElapsed = data.SafeGet("rec", 0.0);
        }
        else
        {
            m_charges = MaxCharges;
        }
        m_health = MaxHealth;
        m_activeSpell.RecalculateLevelMultipliers();
    }

    #endregion

    public override string ToString()
    {
        return string.Format("Trap {0} (lvl {1})", m_trapDefinition.ID, m_level);
    }
}
