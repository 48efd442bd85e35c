/*
 * A serializable data record for one spell effect, keyed by its effect ID. It holds timing,
 * level-scaling and per-stat modifier values, exposed through read-only properties. Most
 * properties return their field unchanged. The two computed ones are IsUsingExponentialScaling,
 * taken from the level exponent, and MultiplierAppState, which folds the online and offline flags
 * into one enum value.
 */
using System;
using UnityEngine;
using Clicker.Core;

[Serializable]
public class SpellEffectDefinition : DatabaseDefinition
{
    /// <summary>
    /// Exposed as ID through the override below.
    /// </summary>
    [SerializeField]
    private string m_spellEffectId;

    [SerializeField]
    private float m_delayTimeSeconds; //Effects may be delayed from their starting point
    [SerializeField]
    private float m_durationSeconds; //Effects' details exist for a timed duration. -1 = Infinite

    [SerializeField]
    private float m_durationLevelMultiplier; //How much to change by per level

    /// <summary>
    /// Read through EndWhenCasterDies.
    /// </summary>
    [SerializeField]
    private bool m_removeOnCasterDeath; //Caster can be removed

    //Value of the effect = value * (level * levelMultiplier) ^ (level * levelToThePowerOfLevel)
    //All operations occur on Base Job stats so that items can modify Derived stats freely
    [SerializeField]
    private float m_levelToThePowerOfLevel; //Effect = (value+increment(level)) * levelMultipler^(level*levelToThePowerOfLevel)
    /// <summary>
    /// Read through PerLevelEffectMultiplier. The exponent field above is read through
    /// PerLevelEffectExponent.
    /// </summary>
    [SerializeField]
    private float m_levelMultiplier;

    [SerializeField]
    private float m_heal; //Heal damage

    [SerializeField]
    private float m_nuke; //Nuke cards/monsters/trap can reduce the damage as well as give a boost

    [SerializeField]
    private float m_baseHealthMultiplier;

    [SerializeField]
    private float m_attackDamageMultiplier;

    [SerializeField]
    private float m_attackCooldownMultiplier;

    [SerializeField]
    private float m_movementSpeedMultiplier;

    /// <summary>
    /// Unlike the neighbouring fields, this is a seconds modifier rather than a multiplier.
    /// </summary>
    [SerializeField]
    private float m_baseReviveTimeSecondsModifier;

    [SerializeField]
    private float m_tapDamageMultiplier;

    /// <summary>
    /// The stun length in seconds, read through StunDurationSeconds.
    /// </summary>
    [SerializeField]
    private float m_stunDurationSeconds;

    /// <summary>
    /// A switch rather than a scale, read through DisableTrap.
    /// </summary>
    [SerializeField]
    private bool m_disableTrap;

    /// <summary>
    /// Exposed as PushDistance rather than under a force name.
    /// </summary>
    [SerializeField]
    private float m_pushForce;

    [SerializeField]
    private float m_goldProductionMultiplier;

    [SerializeField]
    private float m_goldProductionSpeedMultiplier;

    /// <summary>
    /// A duration in seconds rather than a multiplier, read through GenerateGoldSeconds.
    /// </summary>
    [SerializeField]
    private float m_generateGoldSeconds;

    [SerializeField]
    private float m_dungeonDollarBonusIncrease;

    [SerializeField]
    private float m_dungeonDollarPrestigeMultiplier;

    [SerializeField]
    private float m_wheelMultiplier;

    [SerializeField]
    private float m_bonusRaidKeyMultiplier;

    [SerializeField]
    private float m_curse;

    /// <summary>
    /// A switch, read through Silence.
    /// </summary>
    [SerializeField]
    private bool m_silence;

    [SerializeField]
    private float m_spellShield;

    /// <summary>
    /// A value in seconds, read through ShortenAuditTimerSeconds.
    /// </summary>
    [SerializeField]
    private float m_shortenAuditTimerSeconds;

    /// <summary>
    /// Both flags default to true, so a definition whose data leaves them untouched maps to
    /// MultiplierAppState.Any.
    /// </summary>
    [SerializeField]
    private bool m_online = true;
    [SerializeField]
    private bool m_offline = true;

    public override string ID
    {
        get
        {
            return m_spellEffectId;
        }
    }

    public float DelaySeconds
    {
        get
        {
            return m_delayTimeSeconds;
        }
    }

    public float DurationSeconds
    {
        get
        {
            return m_durationSeconds;
        }
    }

    /// <summary>
    /// Per-level scaling for DurationSeconds, read from the duration level multiplier field.
    /// </summary>
    public float PerLevelDurationMultiplier
    {
        get
        {
            return m_durationLevelMultiplier;
        }
    }

    public bool EndWhenCasterDies
    {
        get
        {
            return m_removeOnCasterDeath;
        }
    }

    /// <summary>
    /// True only for a strictly positive exponent. An exponent of 0 or any negative value counts as
    /// not scaling exponentially.
    /// </summary>
    public bool IsUsingExponentialScaling
    {
        get
        {
            return PerLevelEffectExponent > 0;
        }
    }

    public float PerLevelEffectMultiplier
    {
        get
        {
            return m_levelMultiplier;
        }
    }

    /// <summary>
    /// IsUsingExponentialScaling depends on this value, so changing its sign changes which scaling
    /// callers see.
    /// </summary>
    public float PerLevelEffectExponent
    {
        get
        {
            return m_levelToThePowerOfLevel;
        }
    }

    public float Nuke
    {
        get
        {
            return m_nuke;
        }
    }

    public float Heal
    {
        get
        {
            return m_heal;
        }
    }

    public float BaseHealthMultiplier
    {
        get
        {
            return m_baseHealthMultiplier;
        }
    }

    public float StunDurationSeconds
    {
        get
        {
            return m_stunDurationSeconds;
        }
    }

    public bool DisableTrap
    {
        get
        {
            return m_disableTrap;
        }
    }

    public float PushDistance
    {
        get
        {
            return m_pushForce;
        }
    }

    public float GenerateGoldSeconds
    {
        get
        {
            return m_generateGoldSeconds;
        }
    }

    public float AttackDamageMultiplier
    {
        get
        {
            return m_attackDamageMultiplier;
        }
    }

    public float AttackCooldownMultiplier
    {
        get
        {
            return m_attackCooldownMultiplier;
        }
    }

    public float MovementSpeedMultiplier
    {
        get
        {
            return m_movementSpeedMultiplier;
        }
    }

    public float TapDamageMultiplier
    {
        get
        {
            return m_tapDamageMultiplier;
        }
    }

    public float GoldProductionMultiplier
    {
        get
        {
            return m_goldProductionMultiplier;
        }
    }

    public float GoldProductionSpeedMultiplier
    {
        get
        {
            return m_goldProductionSpeedMultiplier;
        }
    }

    public float DungeonDollarBonusIncrease
    {
        get
        {
            return m_dungeonDollarBonusIncrease;
        }
    }
    public float DungeonDollarPrestigeMultiplier
    {
        get
        {
            return m_dungeonDollarPrestigeMultiplier;
        }
    }

    public float WheelMultiplier
    {
        get
        {
            return m_wheelMultiplier;
        }
    }

    public float BonusRaidKeyMultiplier
    {
        get
        {
            return m_bonusRaidKeyMultiplier;
        }
    }

    public bool Silence
    {
        get
        {
            return m_silence;
        }
    }
    public float Curse
    {
        get
        {
            return m_curse;
        }
    }

    public float SpellShield
    {
        get
        {
            return m_spellShield;
        }
    }

    public float ShortenAuditTimerSeconds
    {
        get
        {
            return m_shortenAuditTimerSeconds;
        }
    }

    /// <summary>
    /// Maps the two flags: both set gives Any, only online gives OnlyFocused, and only offline
    /// gives OnlyUnfocused.
    /// </summary>
    public MultiplierAppState MultiplierAppState
    {
        get
        {
            // Checked first so that a definition with both flags set never falls through to the
            // single-flag cases.
            if (m_online && m_offline)
                return MultiplierAppState.Any;            

            if(m_online)
                return MultiplierAppState.OnlyFocused;

            if (m_offline)
                return MultiplierAppState.OnlyUnfocused;

            // With neither flag set, a warning naming this effect's ID is logged on every read and
            // the effect is treated as online.
            DKCLog.Warning("Online and offline are both unckecked! Need one or the other or both! Treating as online " + ID);

            return MultiplierAppState.OnlyFocused;
        }
    }
}
