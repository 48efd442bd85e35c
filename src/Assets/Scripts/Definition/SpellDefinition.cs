using System;
using UnityEngine;
using Clicker.Core;

/// <summary>
/// Defines static properties of a spell
/// </summary>

[Serializable]
public class SpellDefinition : DatabaseDefinition
{
    /// <summary>
    /// Returned as ID.
    /// </summary>
    [SerializeField]
    private string m_spellId;

    [SerializeField]
    private SpellTargetType m_targetType;

    [SerializeField]
    private SpellTargetLocation m_targetLocation;

    [SerializeField]
    private SpellTargeting m_target;

    [SerializeField]
    private SpellCastTrigger m_trigger;

    [SerializeField]
    private int m_triggerValue;

    [SerializeField]
    private float m_chance; //Chance to cast. Value up to 1.0.

    [SerializeField]
    private float m_cooldownSeconds;

    [SerializeField]
    private int m_stackingMax; //Can this spell apply mulitple times to the same target?

    [SerializeField]
    private float m_chainingChance; //Chance to cast on a chain target

    //Chain Parameters can be overriden if not specified on the effect
    [SerializeField]
    private float m_chainDelaySeconds;

    [SerializeField]
    private float m_chainingTargetsMin; //Can spells chain to multiple targets?

    [SerializeField]
    private float m_chainingTargetsMax; //Can spells chain to multiple targets?

    [SerializeField]
    private SpellTargetType m_chainingTargetType;

    [SerializeField]
    private SpellTargetLocation m_chainingTargetLocation;

    [SerializeField]
    private SpellTargeting m_chainingTarget;

    [SerializeField]
    private bool m_chainingCanStack; //Can the same spell chain to the same target?

    [SerializeField]
    private float m_chainingChanceLevelMultiplier;

    [SerializeField]
    private float m_chainingTargetsMinLevelMultiplier;

    [SerializeField]
    private float m_chainingTargetsMaxLevelMultiplier;

    [SerializeField]
    private string m_spellEffectId1;

    [SerializeField]
    private string m_spellEffectId2;

    public override string ID
    {
        get
        {
            return m_spellId;
        }
    }

    public SpellTargetLocation TargetLocation
    {
        get
        {
            return m_targetLocation;
        }
    }

    public SpellTargeting Targeting
    {
        get
        {
            return m_target;
        }
    }

    public SpellTargetType TargetType
    {
        get
        {
            return m_targetType;
        }
    }

    /// <summary>
    /// Backed by the trigger value field, since this class has no separate max-targets field. The
    /// same serialized number serves both meanings.
    /// </summary>
    public int MaxTargets
    {
        get
        {
            return m_triggerValue;
        }
    }

    public SpellCastTrigger CastTrigger
    {
        get
        {
            return m_trigger;
        }
    }

    /// <summary>
    /// Returns m_chance as stored, with no clamping. Values above 1.0 or below 0 pass straight
    /// through.
    /// </summary>
    public float SuccessChance
    {
        get
        {
            return m_chance;
        }
    }

    public float CooldownSeconds
    {
        get
        {
            return m_cooldownSeconds;
        }
    }

    /// <summary>
    /// Maximum number of stacks, read from m_stackingMax.
    /// </summary>
    public int Stacking
    {
        get
        {
            return m_stackingMax;
        }
    }

    /// <summary>
    /// Raw chain chance. None of the other chaining fields have accessors in this class.
    /// </summary>
    public float ChanceToChain
    {
        get
        {
            return m_chainingChance;
        }
    }
    public string Effect1
    {
        get
        {
            return m_spellEffectId1;
        }
    }

    /// <summary>
    /// Effect1 and Effect2 hold effect IDs as stored strings. An empty slot is returned unchanged.
    /// </summary>
    public string Effect2
    {
        get
        {
            return m_spellEffectId2;
        }
    }
}
