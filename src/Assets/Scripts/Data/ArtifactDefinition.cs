/*
 * One artifact row: its id, linked passive spell, unlock weight, level cap, power level base and
 * multiplier, relic count prerequisite and per-level upgrade costs. Values come from serialized
 * fields, and definitions sort by ID through IComparable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ArtifactDefinition : DatabaseDefinition, IComparable<ArtifactDefinition>
{
    [SerializeField]
    private string m_relicId;

    [SerializeField]
    private string m_passiveSpellId;

    [SerializeField]
    private int m_unlockWeight;

    [SerializeField]
    private int m_maxLevel;

    [SerializeField]
    private float m_baseRelicPowerLevel;

    [SerializeField]
    private float m_relicPowerLevelMultiplier;

    [SerializeField]
    private int m_relicCountPrerequisite;

    [SerializeField]
    private List<int> m_upgradeCostLevel;

    /// <summary>
    /// Holds the serialized field names as plain strings in declaration order. The compiler does
    /// not check them, so renaming a field leaves its entry unchanged.
    /// </summary>
    public static string[] CSVMappings = new string[]
    {
        "m_relicId",
        "m_passiveSpellId",
        "m_unlockWeight",
        "m_maxLevel",
        "m_baseRelicPowerLevel",
        "m_relicPowerLevelMultiplier",
        "m_relicCountPrerequisite",
        "m_upgradeCostLevel|"
    };

    public override string ID
    {
        get
        {
            return this.m_relicId;
        }
    }

    public string SpellID
    {
        get
        {
            return this.m_passiveSpellId;
        }
    }

    public int UnlockWeight
    {
        get
        {
            return this.m_unlockWeight;
        }
    }

    public int MaxLevel
    {
        get
        {
            return this.m_maxLevel;
        }
    }

    public float BasePowerLevel
    {
        get
        {
            return this.m_baseRelicPowerLevel;
        }
    }

    public float RelicPowerLevelMultiplier
    {
        get
        {
            return this.m_relicPowerLevelMultiplier;
        }
    }

    public int RelicCountPrerequisite
    {
        get
        {
            return this.m_relicCountPrerequisite;
        }
    }

    public List<int> UpgradeCostPerLevel
    {
        get
        {
            return this.m_upgradeCostLevel;
        }
    }

    /// <summary>
    /// Compares IDs with string.CompareTo, which is culture-sensitive. A null other, or a null ID
    /// on this instance, throws NullReferenceException.
    /// </summary>
    public int CompareTo(ArtifactDefinition other)
    {
        return this.ID.CompareTo(other.ID);
    }
}
