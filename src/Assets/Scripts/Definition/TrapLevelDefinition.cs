/*
 * A serializable record for one trap level. It holds upgrade costs to the next level, split into
 * common, rare and epic. It also holds multipliers for spell damage, spell health, recharge time
 * per charge and power level. The level is stored as a string that doubles as the ID and is parsed
 * when read as Level.
 */
using System;
using UnityEngine;

/// <summary>
/// defines trap upgrade costs and stat multipliers for a level.
/// </summary>
[Serializable]
public class TrapLevelDefinition : DatabaseDefinition
{
    [SerializeField]
    private string m_trapLevel;

    /// <summary>
    /// The cost for a common trap. The rare and epic fields follow.
    /// </summary>
    [SerializeField]
    private int m_nextLevelCostCommon;

    [SerializeField]
    private int m_nextLevelCostRare;

    [SerializeField]
    private int m_nextLevelCostEpic;

    [SerializeField]
    private float m_spellDamageMinMultiplier;

    [SerializeField]
    private float m_spellDamageMaxMultiplier;

    [SerializeField]
    private float m_spellHealthMultipler;

    [SerializeField]
    private float m_rechargeTimePerChargeMultiplier;

    [SerializeField]
    private float m_powerLevelMultiplier;

    /// <summary>
    /// Unique identification.
    /// Do not expect this value to be the same between builds/platforms/releases!
    /// </summary>
    public override string ID
    {
        get { return m_trapLevel; }
    }

    public int Level
    {
        // Parsed on every read, so "3" gives 3 but a non-numeric value such as "3a" throws
        // FormatException. TrapLevelDatabase.GetDataForLevel compares against this value.
        get { return int.Parse(m_trapLevel); }
    }

    public int NextLevelCostCommon
    {
        get { return m_nextLevelCostCommon; }
    }

    public int NextLevelCostRare
    {
        get { return m_nextLevelCostRare; }
    }

    public int NextLevelCostEpic
    {
        get { return m_nextLevelCostEpic; }
    }

    public float SpellDamageMinMultiplier
    {
        get { return m_spellDamageMinMultiplier; }
    }

    public float SpellDamageMaxMultiplier
    {
        get { return m_spellDamageMaxMultiplier; }
    }

    public float SpellHealthMultipler
    {
        get { return m_spellHealthMultipler; }
    }

    public float RechargeTimePerChargeMultiplier
    {
        get { return m_rechargeTimePerChargeMultiplier; }
    }

    public float PowerLevelMultiplier
    {
        get { return m_powerLevelMultiplier; }
    }
}
