using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A unit of a raid (defender, raider, trap): level, health, spells, ongoing spell effects, attacks and projectiles.
/// </summary>
public abstract class Character : ISpellCaster, ISpellTarget, IDataBasedUnit, IAnimatedUnit
{
    public enum Side
    {
        Attack,
        Defense
    }

    public struct ProjectileSpawn
    {
        public Character Target;

        public ProjectileSpawn(Character target)
        {
            Target = target;
        }
    }

    // Time from an attack starting (Attack fired) to its hit landing, unless its animation lands it first
    protected const float ATTACK_HIT_SECONDS = 0.5f;

    // Movement speeds are in units per second, a room is this many units long
    protected const float ROOM_LENGTH_UNITS = 10f;

    protected CharacterManager m_manager;
    protected CharacterDefinition m_definition;
    protected int m_level;
    protected int m_health;
    protected int m_environmentIndex = -1;
    protected int m_roomIndex = -1;
    protected float m_roomPosition;
    protected float m_targetPosition;
    protected bool m_isAttacking;
    protected ISpell m_activeSpell;
    protected ISpell m_passiveSpell;

    private float m_attackElapsed;
    private float m_regenerated;
    private int m_hitsTaken;
    private List<OngoingEffect> m_ongoingEffects = new List<OngoingEffect>();
    private Queue<ProjectileSpawn> m_projectiles = new Queue<ProjectileSpawn>();

    // Fired when an attack starts; its hit lands at the animation's hit frame, or ATTACK_HIT_SECONDS later
    public Action Attack;

    // Fired when an attack's hit lands on its target
    public Action DealDamageTarget;

    public event Action HealthChanged;

    public event Action<DamageInfo> Hurt;

    protected Character(CharacterManager manager, CharacterDefinition definition, int level)
    {
        m_manager = manager;
        m_definition = definition;
        m_level = level;
        m_activeSpell = CreateSpell(definition != null ? definition.ActiveSpellID : null);
        m_passiveSpell = CreateSpell(definition != null ? definition.PassiveSpellID : null);
        m_health = CalculateBaseMaxHealth();
    }

    public CharacterDefinition Definition
    {
        get { return m_definition; }
    }

    public string Id
    {
        get { return m_definition != null ? m_definition.ID : string.Empty; }
    }

    public virtual int Level
    {
        get { return m_level; }
    }

    public int Health
    {
        get { return m_health; }
    }

    public int MaxHealth
    {
        get
        {
            int baseHealth = CalculateBaseMaxHealth();
            return baseHealth <= 0 ? 0 : Mathf.Max(1, Mathf.RoundToInt(baseHealth * EffectFactor(e => e.BaseHealthMultiplier)));
        }
    }

    public float HealthRatio
    {
        get
        {
            int maxHealth = MaxHealth;
            return maxHealth > 0 ? Mathf.Clamp01(m_health / (float)maxHealth) : 0f;
        }
    }

    public int HitsTaken
    {
        get { return m_hitsTaken; }
    }

    public virtual Teams Team
    {
        get { return Teams.Player; }
    }

    public virtual int EnvironmentIndex
    {
        get { return m_environmentIndex; }
    }

    public virtual int RoomIndex
    {
        get { return m_roomIndex; }
    }

    public float RoomPosition
    {
        get { return m_roomPosition; }
        set { m_roomPosition = value; }
    }

    public ISpell ActiveSpell
    {
        get { return m_activeSpell; }
    }

    public ISpell PassiveSpell
    {
        get { return m_passiveSpell; }
    }

    #region Health

    public bool IsAlive()
    {
        return m_health > 0;
    }

    public virtual bool Damage(DamageInfo damageInfo)
    {
        if (!IsAlive() || damageInfo.Amount <= 0)
        {
            return false;
        }

        int amount = damageInfo.Amount;
        if (damageInfo.Type != DamageType.None)
        {
            // Curses multiply the damage taken, spell shields block a fraction of it
            float taken = amount * EffectFactor(e => e.Curse) * Mathf.Max(0f, 1f - EffectSum(e => e.SpellShield));
            amount = Mathf.Max(0, Mathf.RoundToInt(taken));
        }

        m_health = Mathf.Max(0, m_health - amount);
        m_hitsTaken++;

        if (Hurt != null)
        {
            Hurt(new DamageInfo(amount, damageInfo.Type));
        }
        if (damageInfo.Type != DamageType.None)
        {
            m_activeSpell.WhenDamageReceived();
            m_passiveSpell.WhenDamageReceived();
        }
        RaiseHealthChanged();

        if (m_health <= 0)
        {
            OnKilled();
            return true;
        }
        return false;
    }

    public virtual void Heal(DamageInfo healInfo)
    {
        if (!IsAlive() || healInfo.Amount <= 0)
        {
            return;
        }

        int before = m_health;
        m_health = Mathf.Min(MaxHealth, m_health + healInfo.Amount);
        if (m_health != before)
        {
            if (healInfo.Type != DamageType.None)
            {
                m_activeSpell.WhenHealed();
                m_passiveSpell.WhenHealed();
            }
            RaiseHealthChanged();
        }
    }

    public void Kill()
    {
        if (IsAlive())
        {
            m_health = 0;
            RaiseHealthChanged();
            OnKilled();
        }
    }

    public virtual void Revive()
    {
        m_health = MaxHealth;
        m_regenerated = 0f;
        ResetAttack();
        RaiseHealthChanged();
    }

    protected virtual void OnKilled()
    {
        ResetAttack();
        m_projectiles.Clear();
        m_activeSpell.WhenDied();
        m_passiveSpell.WhenDied();
    }

    protected void RaiseHealthChanged()
    {
        if (HealthChanged != null)
        {
            HealthChanged();
        }
    }

    protected virtual int CalculateBaseMaxHealth()
    {
        if (m_definition == null || m_level <= 0)
        {
            return 0;
        }
        return Mathf.RoundToInt(m_definition.BaseHealth * LevelMultiplier(m_definition.HealthPerLevel));
    }

    #endregion

    #region Attacking

    public virtual int DetermineMinDamage()
    {
        if (m_definition == null)
        {
            return 0;
        }
        return Mathf.RoundToInt(m_definition.MinDamage * LevelMultiplier(m_definition.DamagePerLevel));
    }

    public virtual int DetermineMaxDamage()
    {
        if (m_definition == null)
        {
            return 0;
        }
        return Mathf.Max(DetermineMinDamage(), Mathf.RoundToInt(m_definition.MaxDamage * LevelMultiplier(m_definition.DamagePerLevel)));
    }

    public int GenerateRandomUnmodifiedAttackDamage()
    {
        return UnityEngine.Random.Range(DetermineMinDamage(), DetermineMaxDamage() + 1);
    }

    public float ModifyAttackDamage(float baseDamage)
    {
        return baseDamage * EffectFactor(e => e.AttackDamageMultiplier);
    }

    public double DetermineAttackCooldownTime()
    {
        float cooldown = m_definition != null ? m_definition.AttackCooldownSeconds : 1f;
        return Mathf.Max(0.1f, cooldown * EffectFactor(e => e.AttackCooldownMultiplier));
    }

    public float DetermineModifiedMovementSpeedInRoomUnits()
    {
        float speed = m_definition != null ? m_definition.MovementSpeed : 0f;
        return speed * EffectFactor(e => e.MovementSpeedMultiplier) / ROOM_LENGTH_UNITS;
    }

    public float CalculateTapDamageMultiplier()
    {
        return EffectFactor(e => e.TapDamageMultiplier);
    }

    public Range GetCurrentAttackRangeBand()
    {
        return m_definition != null ? m_definition.AttackRange : Range.Melee;
    }

    protected float GenerateModifiedAttackDamage()
    {
        return ModifyAttackDamage(GenerateRandomUnmodifiedAttackDamage());
    }

    // Starts an attack; its hit (DealDamage) lands at the animation's hit frame, or ATTACK_HIT_SECONDS later
    protected void BeginAttack()
    {
        m_isAttacking = true;
        m_attackElapsed = 0f;
        if (Attack != null)
        {
            Attack();
        }
    }

    protected void ResetAttack()
    {
        m_isAttacking = false;
        m_attackElapsed = 0f;
    }

    protected abstract void DealDamage();

    // The attack animation reached its hit frame: the running attack's hit lands now
    public void HandleAnimDealDamage()
    {
        if (m_isAttacking)
        {
            ResetAttack();
            if (IsAlive())
            {
                DealDamage();
            }
        }
    }

    public void HandleAnimDeathComplete()
    {
    }

    // Queues a projectile at the target, for the raid to launch
    protected void FireProjectile(Character target)
    {
        m_projectiles.Enqueue(new ProjectileSpawn(target));
    }

    public bool HasProjectilesQueued()
    {
        return m_projectiles.Count > 0;
    }

    public ProjectileSpawn DequeueProjectile()
    {
        return m_projectiles.Dequeue();
    }

    public virtual void Knockback(float pushInRoomUnits)
    {
    }

    public virtual float DeterminePowerLevel(Side side)
    {
        if (m_definition == null || m_level <= 0)
        {
            return 0f;
        }
        return m_definition.BasePowerLevel * LevelMultiplier(m_definition.PowerPerLevel);
    }

    #endregion

    #region Spells and effects

    public virtual bool IsAllowedToCastSpells()
    {
        for (int i = 0; i < m_ongoingEffects.Count; i++)
        {
            if (m_ongoingEffects[i].Definition != null && m_ongoingEffects[i].Definition.Silence)
            {
                return false;
            }
        }
        return true;
    }

    public virtual bool ShouldAutoCastCastableSpells()
    {
        return false;
    }

    public virtual void OnSpellCast(ISpell spell)
    {
    }

    public virtual void OnSpellEffectApplied(OngoingEffect effect, ISpellTarget target)
    {
    }

    // Taps reach it while it is alive
    public virtual bool IsTargetable()
    {
        return IsAlive();
    }

    public virtual void OnTap()
    {
        m_activeSpell.OnTap();
        m_passiveSpell.OnTap();
    }

    public bool AddOngoingEffect(OngoingEffect effect)
    {
        if (effect == null || HasOngoingEffect(effect.Id))
        {
            return false;
        }

        int maxHealth = MaxHealth;
        m_ongoingEffects.Add(effect);
        OnMaxHealthChanged(maxHealth);
        return true;
    }

    public bool HasOngoingEffect(ulong effectId)
    {
        return m_ongoingEffects.Exists(e => e.Id == effectId);
    }

    public void ClearOngoingEffect(ulong effectId)
    {
        int maxHealth = MaxHealth;
        if (m_ongoingEffects.RemoveAll(e => e.Id == effectId) > 0)
        {
            OnMaxHealthChanged(maxHealth);
        }
    }

    public bool DetermineIfStunned()
    {
        return m_ongoingEffects.Exists(e => e.IsStun && e.ElapsedTime < e.DurationSeconds);
    }

    protected bool HasEffect(Predicate<SpellEffectDefinition> match)
    {
        return m_ongoingEffects.Exists(e => e.Definition != null && match(e.Definition));
    }

    public virtual void StopAllEffects()
    {
        m_activeSpell.StopAllEffects();
        m_passiveSpell.StopAllEffects();
        int maxHealth = MaxHealth;
        m_ongoingEffects.Clear();
        OnMaxHealthChanged(maxHealth);
    }

    // Spells, ongoing effects, the running attack and health regeneration
    public virtual void UpdateTime(double deltaTime)
    {
        m_activeSpell.UpdateTime(deltaTime);
        m_passiveSpell.UpdateTime(deltaTime);
        PruneFinishedEffects();

        if (!m_isAttacking)
        {
            m_attackElapsed = 0f;
        }
        else
        {
            m_attackElapsed += (float)deltaTime;
            if (m_attackElapsed >= ATTACK_HIT_SECONDS)
            {
                ResetAttack();
                if (IsAlive())
                {
                    DealDamage();
                }
            }
        }
    }

    protected void Regenerate(double deltaTime)
    {
        if (!IsAlive() || m_definition == null || m_health >= MaxHealth)
        {
            m_regenerated = 0f;
            return;
        }

        m_regenerated += (float)(m_definition.HealthRegenPerSecond * deltaTime);
        int amount = Mathf.FloorToInt(m_regenerated);
        if (amount > 0)
        {
            m_regenerated -= amount;
            m_health = Mathf.Min(MaxHealth, m_health + amount);
            RaiseHealthChanged();
        }
    }

    private void PruneFinishedEffects()
    {
        int maxHealth = MaxHealth;
        if (m_ongoingEffects.RemoveAll(e => e.ElapsedTime >= e.DurationSeconds) > 0)
        {
            OnMaxHealthChanged(maxHealth);
        }
    }

    private void OnMaxHealthChanged(int previousMaxHealth)
    {
        int maxHealth = MaxHealth;
        if (maxHealth != previousMaxHealth && maxHealth > 0 && IsAlive())
        {
            m_health = Mathf.Clamp(m_health + maxHealth - previousMaxHealth, 1, maxHealth);
            RaiseHealthChanged();
        }
    }

    // Product of the levelled multipliers of the ongoing effects on this character (0 in the data means no effect)
    protected float EffectFactor(Func<SpellEffectDefinition, float> value)
    {
        float factor = 1f;
        for (int i = 0; i < m_ongoingEffects.Count; i++)
        {
            OngoingEffect effect = m_ongoingEffects[i];
            if (effect.Definition != null && effect.Caster != null && SpellHelper.IsValidMultiplier(value(effect.Definition)))
            {
                factor *= effect.LevelledMultiply(value(effect.Definition));
            }
        }
        return Mathf.Max(0f, factor);
    }

    protected float EffectSum(Func<SpellEffectDefinition, float> value)
    {
        float sum = 0f;
        for (int i = 0; i < m_ongoingEffects.Count; i++)
        {
            OngoingEffect effect = m_ongoingEffects[i];
            if (effect.Definition != null && effect.Caster != null)
            {
                sum += effect.LevelledMultiply(value(effect.Definition));
            }
        }
        return sum;
    }

    protected float LevelMultiplier(float perLevel)
    {
        return 1f + Mathf.Max(0, m_level - 1) * perLevel;
    }

    protected ISpell CreateSpell(string spellId)
    {
        if (string.IsNullOrEmpty(spellId))
        {
            return SpellFactory.CreateFromDefinition(this, null);
        }
        return SpellFactory.CreateFromDefinitionID(this, spellId);
    }

    #endregion

    public override string ToString()
    {
        return string.Format("{0} {1} (lvl {2})", GetType().Name, m_definition != null ? m_definition.ID : string.Empty, m_level);
    }
}
