/*
 * A serializable, read-only record of a trap's static data, keyed by trap ID. It holds rarity,
 * maximum level, linked spell ID, base recharge time per charge, base power level, whether the
 * trap can be owned, base spell damage range and health, and a UI scale factor. Every property
 * returns its field unchanged.
 */
using System;
using UnityEngine;

/// <summary>
/// Describes a Trap:
/// ID
/// Class
/// Max Star Level
/// Spell ID
/// </summary>
[Serializable]
public class TrapDefinition : DatabaseDefinition
{
    [SerializeField]
    private string m_trapId;

    /// <summary>
    /// The trap's rarity value, exposed through Rarity.
    /// </summary>
    [SerializeField]
    private Rarity m_rarity;

    [SerializeField]
    private int m_maxLevel;

    [SerializeField]
    private string m_spellId;

    /// <summary>
    /// Stored in whole seconds per charge.
    /// </summary>
    [SerializeField]
    private int m_baseRechargeTimePerChargeSeconds;

    [SerializeField]
    private int m_basePowerLevel;

    [SerializeField]
    private bool m_canBeOwned;

    /// <summary>
    /// Paired with m_baseSpellDamageMax below as the two ends of the base spell damage range.
    /// </summary>
    [SerializeField]
    private int m_baseSpellDamageMin;

    [SerializeField]
    private int m_baseSpellDamageMax;

    [SerializeField]
    private int m_baseSpellHealth;

    /// <summary>
    /// How much of a scale bump to we do when the charge amount changes/changes back
    /// </summary>
    [SerializeField]
    private float m_rechargeShowUIScale;

    public override string ID
    {
        get { return m_trapId; }
    }

    public Rarity Rarity
    {
        get { return m_rarity; }
    }

    public int MaxLevel
    {
        get { return m_maxLevel; }
    }

    public string SpellID
    {
        get { return m_spellId; }
    }

    public int BaseRechargeTimePerChargeSeconds
    {
        get { return m_baseRechargeTimePerChargeSeconds; }
    }

    public int BasePowerLevel
    {
        get { return m_basePowerLevel; }
    }

    public bool CanBeOwned
    {
        get { return m_canBeOwned; }
    }

    public int BaseSpellDamageMin
    {
        get { return m_baseSpellDamageMin; }
    }

    public int BaseSpellDamageMax
    {
        get { return m_baseSpellDamageMax; }
    }

    public int BaseSpellHealth
    {
        get { return m_baseSpellHealth; }
    }

    public float RechargeShowUIScale
    {
        get { return m_rechargeShowUIScale; }
    }
}
