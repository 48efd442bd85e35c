using System;
using UnityEngine;

/// <summary>
/// Describes a monster (a defender of the player's dungeon or a raider): where it unlocks, its stats per level and spells.
/// </summary>
[Serializable]
public class CharacterDefinition : DatabaseDefinition
{
    [SerializeField]
    private string m_characterId;

    [SerializeField]
    private Rarity m_rarity;

    [SerializeField]
    private string m_monsterType;

    [SerializeField]
    private int m_maxLevel = 1;

    [SerializeField]
    private bool m_canBeOwned = true;

    [SerializeField]
    private bool m_isLimitedEdition;

    // Location (generator group) ID whose unlock makes this character obtainable; empty if never
    [SerializeField]
    private string m_locationUnlock;

    [SerializeField]
    private int m_weight;

    [SerializeField]
    private int m_firstTimeWeight;

    [SerializeField]
    private string m_activeSpellId;

    [SerializeField]
    private string m_passiveSpellId;

    [SerializeField]
    private int m_baseHealth = 100;

    [SerializeField]
    private float m_healthPerLevel = 0.1f;

    [SerializeField]
    private int m_minDamage = 5;

    [SerializeField]
    private int m_maxDamage = 10;

    [SerializeField]
    private float m_damagePerLevel = 0.1f;

    [SerializeField]
    private float m_attackCooldownSeconds = 1f;

    [SerializeField]
    private Range m_attackRange;

    // Units per second, a room is 10 units long
    [SerializeField]
    private float m_movementSpeed = 2f;

    [SerializeField]
    private float m_healthRegenPerSecond = 1f;

    [SerializeField]
    private float m_reviveTimeSeconds = 60f;

    // Premium currency to revive at once, per minute of revive time left
    [SerializeField]
    private float m_reviveCostPerMinute = 1f;

    [SerializeField]
    private float m_pushbackResistancePercentage;

    [SerializeField]
    private float m_basePowerLevel = 10f;

    [SerializeField]
    private float m_powerPerLevel = 0.2f;

    // Duplicates needed to go from level 1 to 2; each further level needs this many more
    [SerializeField]
    private int m_levelUpDuplicates = 2;

    public CharacterDefinition()
    {
    }

    // A definition standing in for a character that isn't a monster (a trap), so it still has an ID, rarity and spell
    public CharacterDefinition(string id, Rarity rarity, int maxLevel, string activeSpellId)
    {
        m_characterId = id;
        m_rarity = rarity;
        m_maxLevel = maxLevel;
        m_activeSpellId = activeSpellId;
        m_passiveSpellId = string.Empty;
        m_canBeOwned = false;
    }

    public override string ID
    {
        get { return m_characterId; }
    }

    public Rarity Rarity
    {
        get { return m_rarity; }
    }

    public string MonsterType
    {
        get { return m_monsterType; }
    }

    public int MaxLevel
    {
        get { return m_maxLevel; }
    }

    public bool CanBeOwned
    {
        get { return m_canBeOwned; }
    }

    public bool IsLimitedEdition
    {
        get { return m_isLimitedEdition; }
    }

    public string UnlockLocation
    {
        get { return m_locationUnlock; }
    }

    public int Weight
    {
        get { return m_weight; }
    }

    public int FirstTimeWeight
    {
        get { return m_firstTimeWeight; }
    }

    public string ActiveSpellID
    {
        get { return m_activeSpellId; }
    }

    public string PassiveSpellID
    {
        get { return m_passiveSpellId; }
    }

    public int BaseHealth
    {
        get { return m_baseHealth; }
    }

    public float HealthPerLevel
    {
        get { return m_healthPerLevel; }
    }

    public int MinDamage
    {
        get { return m_minDamage; }
    }

    public int MaxDamage
    {
        get { return m_maxDamage; }
    }

    public float DamagePerLevel
    {
        get { return m_damagePerLevel; }
    }

    public float AttackCooldownSeconds
    {
        get { return m_attackCooldownSeconds; }
    }

    public Range AttackRange
    {
        get { return m_attackRange; }
    }

    public float MovementSpeed
    {
        get { return m_movementSpeed; }
    }

    public float HealthRegenPerSecond
    {
        get { return m_healthRegenPerSecond; }
    }

    public float ReviveTime
    {
        get { return m_reviveTimeSeconds; }
    }

    public float ReviveCostPerMinute
    {
        get { return m_reviveCostPerMinute; }
    }

    public float PushbackResistancePercentage
    {
        get { return m_pushbackResistancePercentage; }
    }

    public float BasePowerLevel
    {
        get { return m_basePowerLevel; }
    }

    public float PowerPerLevel
    {
        get { return m_powerPerLevel; }
    }

    public int LevelUpDuplicates
    {
        get { return m_levelUpDuplicates; }
    }
}
