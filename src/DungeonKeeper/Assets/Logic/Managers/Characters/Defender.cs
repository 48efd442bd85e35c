using System;
using System.Collections.Generic;
using MelriLor.Core.Storage;
using UnityEngine;

/// <summary>
/// A collectable monster defending a room: owned and levelled with duplicates, assigned to a room by a defense setup,
/// fights the raiders of its room, dies and revives over time (or for premium currency).
/// </summary>
public class Defender : Character, ICollectable
{
    // Where in its room (0 = entrance, 1 = exit) a defender stands
    public const float ROOM_POSITION = 0.8f;

    // How far in front of it (in room units) a defender reaches, by attack range
    private static readonly float[] s_reach = { 0.25f, 0.5f, 1f };

    private bool m_ownedByPlayer;
    private CollectionState m_collection;
    private DateTime m_reviveTime = DateTime.MinValue;
    private double m_cooldownElapsed = double.MaxValue;
    private Raider m_attackTarget;

    public event Action NewStatusChanged;

    public Defender(CharacterManager manager, CharacterDefinition definition, bool ownedByPlayer)
        : base(manager, definition, 0)
    {
        m_ownedByPlayer = ownedByPlayer;
        m_roomPosition = ROOM_POSITION;
        m_collection = new CollectionState(manager, ownedByPlayer ? "DEF-" + definition.ID : null, ownedByPlayer, RaiseNewStatusChanged, () => m_manager.RaiseNewStatusChanged());
    }

    #region ICollectable

    public Rarity Rarity
    {
        get { return m_definition.Rarity; }
    }

    public bool IsOwned
    {
        get { return m_level > 0; }
    }

    // Not yet seen in the collection since it was unlocked or adopted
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
        get { return m_definition.IsLimitedEdition; }
    }

    public int Weight
    {
        get { return m_definition.Weight; }
    }

    public int FirstTimeWeight
    {
        get { return m_definition.FirstTimeWeight; }
    }

    public int CalculateTotalDuplicatesAcquired()
    {
        return m_collection.TotalDuplicatesAcquired;
    }

    #endregion

    public bool CanBeUnlocked
    {
        get { return !m_collection.IsUnlocked && m_definition.CanBeOwned; }
    }

    public int Duplicates
    {
        get { return m_collection.Duplicates; }
    }

    public bool IsMaxLevel
    {
        get { return m_level >= m_definition.MaxLevel; }
    }

    public bool IsReadyToLevel
    {
        get { return IsOwned && !IsMaxLevel && m_collection.Duplicates >= DuplicatesRequiredForNextLevel(); }
    }

    public DateTime ReviveTime
    {
        get { return m_reviveTime; }
    }

    public override Teams Team
    {
        get { return m_ownedByPlayer ? Teams.Player : Teams.Enemy; }
    }

    // Opponents' defenders use their castable spells on their own
    public override bool ShouldAutoCastCastableSpells()
    {
        return !m_ownedByPlayer;
    }

    // Only while it is owned and placed in the defense setup in play
    public override bool IsAllowedToCastSpells()
    {
        return IsOwned && IsAssigned() && base.IsAllowedToCastSpells();
    }

    #region Collection

    public bool Unlock()
    {
        return CanBeUnlocked && m_collection.Unlock();
    }

    // Becomes owned at level 1
    public bool Adopt()
    {
        if (IsOwned)
        {
            return false;
        }

        m_level = 1;
        m_health = MaxHealth;
        m_reviveTime = DateTime.MinValue;
        m_activeSpell.RecalculateLevelMultipliers();
        m_passiveSpell.RecalculateLevelMultipliers();
        m_collection.Adopt();
        m_manager.OnDefenderAdopted(this);
        return true;
    }

    // The first copy of an unowned defender adopts it, the others are duplicates towards its next levels
    public void AddDuplicates(int amount)
    {
        m_collection.AddDuplicates(amount, IsOwned, Adopt);
    }

    public int DuplicatesRequiredForNextLevel()
    {
        return Mathf.Max(1, m_level) * Mathf.Max(1, m_definition.LevelUpDuplicates);
    }

    // Levels up once, spending the duplicates it needs (or as many as there are)
    public bool LevelUp()
    {
        return m_collection.LevelUp(IsOwned && !IsMaxLevel, DuplicatesRequiredForNextLevel, () => SetLevel(m_level + 1), () => m_manager.OnDefenderLevelledUp(this));
    }

    public void SetLevel(int level)
    {
        int maxHealth = MaxHealth;
        m_level = Mathf.Clamp(level, 0, m_definition.MaxLevel);
        if (IsAlive() || maxHealth == 0 || !m_ownedByPlayer)
        {
            m_health = m_ownedByPlayer ? Mathf.Clamp(m_health + MaxHealth - maxHealth, m_level > 0 ? 1 : 0, MaxHealth) : MaxHealth;
        }
        m_activeSpell.RecalculateLevelMultipliers();
        m_passiveSpell.RecalculateLevelMultipliers();
        RaiseHealthChanged();
    }

    public void MarkSeen()
    {
        m_collection.MarkSeen();
    }

    private void RaiseNewStatusChanged()
    {
        if (NewStatusChanged != null)
        {
            NewStatusChanged();
        }
        m_manager.RaiseNewStatusChanged();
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
            m_manager.FindPlacement(this, out environmentIndex, out roomIndex);
            return environmentIndex;
        }
    }

    public override int RoomIndex
    {
        get
        {
            int environmentIndex;
            int roomIndex;
            m_manager.FindPlacement(this, out environmentIndex, out roomIndex);
            return roomIndex;
        }
    }

    public bool IsAssigned()
    {
        int environmentIndex;
        int roomIndex;
        return m_manager.FindPlacement(this, out environmentIndex, out roomIndex);
    }

    public bool ShouldBeShownAsAssigned()
    {
        return IsAssigned();
    }

    public int GetActiveEnvironmentIndex()
    {
        return EnvironmentIndex;
    }

    public int GetActiveRoomIndex()
    {
        return RoomIndex;
    }

    #endregion

    #region Health and reviving

    public override bool Damage(DamageInfo damageInfo)
    {
        if (m_ownedByPlayer && m_manager.DefendersImmortal && damageInfo.Type != DamageType.None)
        {
            return false;
        }
        return base.Damage(damageInfo);
    }

    public override void Revive()
    {
        m_reviveTime = DateTime.MinValue;
        base.Revive();
        m_collection.SaveChange();
        // The room shows it alive
        m_manager.RaiseNewStatusChanged();
    }

    protected override void OnKilled()
    {
        base.OnKilled();
        m_attackTarget = null;
        if (m_ownedByPlayer)
        {
            m_reviveTime = DKCTime.UtcNow.AddSeconds(m_definition.ReviveTime);
            m_collection.SaveChange();
        }
        MissionManager missions = ManagerCollection.Get<MissionManager>();
        if (missions != null && missions.Tracker != null)
        {
            missions.Tracker.OnRaidDefenderKilled(this);
        }
    }

    // Seconds until this defender revives on its own
    public int DetermineTimeToRevive()
    {
        if (IsAlive() || !IsOwned)
        {
            return 0;
        }
        return Mathf.Max(0, Mathf.CeilToInt((float)(m_reviveTime - DKCTime.UtcNow).TotalSeconds));
    }

    // Premium currency to revive this defender at once
    public int DetermineCostToReviveNow()
    {
        int seconds = DetermineTimeToRevive();
        if (seconds <= 0)
        {
            return 0;
        }
        return Mathf.Max(1, Mathf.CeilToInt(seconds / 60f * m_definition.ReviveCostPerMinute));
    }

    #endregion

    #region Updates

    // Every frame while it is in the current defense setup: spells, attacks landing, regeneration and reviving
    public void AssignedUpdate(double deltaTime)
    {
        if (!IsOwned)
        {
            return;
        }

        UpdateTime(deltaTime);
        if (IsAlive())
        {
            m_activeSpell.OnTimer();
            m_passiveSpell.OnTimer();
            Regenerate(deltaTime);
        }
        else if (m_ownedByPlayer && m_reviveTime != DateTime.MinValue && DKCTime.UtcNow >= m_reviveTime)
        {
            Revive();
        }
    }

    // Every frame of a raid: attacks the nearest raider of its room within reach
    public void RaidUpdate(double deltaTime)
    {
        m_cooldownElapsed += deltaTime;
        if (!IsOwned || !IsAlive() || m_isAttacking || DetermineIfStunned())
        {
            return;
        }

        if (m_cooldownElapsed < DetermineAttackCooldownTime())
        {
            return;
        }

        m_attackTarget = FindTarget();
        if (m_attackTarget != null)
        {
            m_cooldownElapsed = 0.0;
            BeginAttack();
        }
    }

    public void OnPvPSpawn()
    {
        m_cooldownElapsed = 0.0;
        m_attackTarget = null;
        if (IsOwned)
        {
            base.Revive();
            m_activeSpell.EnterCooldown();
            m_passiveSpell.OnTimer();
        }
    }

    public void Victory()
    {
        ResetAttack();
        m_attackTarget = null;
    }

    protected override void DealDamage()
    {
        Raider target = m_attackTarget;
        m_attackTarget = null;
        if (target == null || !target.IsAlive())
        {
            return;
        }

        if (m_definition.AttackRange >= Range.Ranged)
        {
            FireProjectile(target);
            return;
        }

        int damage = Mathf.FloorToInt(GenerateModifiedAttackDamage());
        bool killed = target.Damage(new DamageInfo(damage, DamageType.Raider));
        if (DealDamageTarget != null)
        {
            DealDamageTarget();
        }
        target.ActiveSpell.WhenAttacked(this);
        target.PassiveSpell.WhenAttacked(this);
        m_activeSpell.OnAttack(target);
        m_passiveSpell.OnAttack(target);
        if (killed)
        {
            m_activeSpell.OnKilledEnemy();
            m_passiveSpell.OnKilledEnemy();
        }
    }

    private Raider FindTarget()
    {
        int environmentIndex;
        int roomIndex;
        if (!m_manager.FindPlacement(this, out environmentIndex, out roomIndex))
        {
            return null;
        }

        Raid raid = ManagerCollection.Get<RaidManager>().GetRaidInEnvironment(environmentIndex);
        if (!RaidManager.IsRaiding(raid) || raid.RaidingParty == null)
        {
            return null;
        }

        float reach = s_reach[Mathf.Clamp((int)m_definition.AttackRange, 0, s_reach.Length - 1)];
        Raider closest = null;
        List<Raider> raiders = raid.RaidingParty.AliveRaiders;
        for (int i = 0; i < raiders.Count; i++)
        {
            Raider raider = raiders[i];
            if (raider.RoomIndex != roomIndex || !raider.IsAlive() || raider.RoomPosition < m_roomPosition - reach)
            {
                continue;
            }
            if (closest == null || raider.RoomPosition > closest.RoomPosition)
            {
                closest = raider;
            }
        }
        return closest;
    }

    #endregion

    #region Profile

    public void SaveProfile()
    {
        m_collection.SaveProfile(m_level, data =>
        {
            data.BulkSet("hp", m_health);
            data.BulkSet("rev", m_reviveTime);
        });
    }

    public void LoadProfile()
    {
        StopAllEffects();
        m_reviveTime = DateTime.MinValue;

        DictionaryValue data;
        m_level = m_collection.LoadProfile(m_definition.MaxLevel, out data);
        if (data != null)
        {
            m_reviveTime = data.SafeGet("rev", DateTime.MinValue);
            m_health = Mathf.Clamp(data.SafeGet("hp", MaxHealth), 0, MaxHealth);
        }
        else
        {
            m_health = MaxHealth;
        }

        if (m_level > 0 && m_health <= 0 && m_reviveTime == DateTime.MinValue)
        {
            m_health = MaxHealth;
        }
        m_activeSpell.RecalculateLevelMultipliers();
        m_passiveSpell.RecalculateLevelMultipliers();
    }

    #endregion

    public override string ToString()
    {
        return string.Format("Defender {0} (lvl {1})", m_definition.ID, m_level);
    }
}
