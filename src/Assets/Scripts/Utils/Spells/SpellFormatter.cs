/*
 * Builds a spell description by filling a nine-slot parameter array and passing it to
 * string.Format with the caller's format string, so {0} to {8} follow SpellValue.
 * GetSpellDescription looks up as many as two effect definitions in CharacterManager's
 * SpellEffectDatabase. Each Fill method writes its effect's value, scaled value, duration and
 * delay into its slots, and the cooldown fills the last slot. GetSpellEffectValue turns an effect
 * into one number from the caster's level and stats.
 */
using System;

public static class SpellFormatter
{
    private const int PARAMETER_COUNT = 9;
    
    /// <summary>
    /// The values are indexes into the parameter array and placeholder numbers in the format
    /// string; Count equals PARAMETER_COUNT.
    /// </summary>
    public enum SpellValue
    {
        Effect1ValueFormatted = 0,
        Effect1Value = 1,
        Effect1Duration = 2,
        Effect1Delay = 3,
        Effect2ValueFormatted = 4,
        Effect2Value = 5,
        Effect2Duration = 6,
        Effect2Delay = 7,
        SpellCooldown = 8,
        Count = PARAMETER_COUNT,
    }

    public static string GetSpellDescription(ISpellCaster caster, SpellDefinition spellDefinition, string format, double durationOverride = -1.0d, int precision = 1)
    {
        if (spellDefinition == null)
        {
            // A null definition yields "-" and never reads the format string.
            return "-";
        }

        object[] parameters = new object[PARAMETER_COUNT];
        var effect1 = ManagerCollection.Get<CharacterManager>().SpellEffectDatabase.GetDefinitionByStringId(spellDefinition.Effect1, true);
        var effect2 = ManagerCollection.Get<CharacterManager>().SpellEffectDatabase.GetDefinitionByStringId(spellDefinition.Effect2, true);
        // When an effect is missing, its four slots stay null, which string.Format renders as
        // empty text.
        if (effect1 != null)
        {
            FillSpellEffect1Parameters(caster, effect1, parameters, durationOverride, precision);
        }
        if (effect2 != null)
        {
            FillSpellEffect2Parameters(caster, effect2, parameters, durationOverride, precision);
        }

        var cooldownSeconds = spellDefinition.CooldownSeconds;

        var timeInMinutes = (cooldownSeconds / 60d);
        // Example: 120 seconds is 2.0 minutes, so precision drops to 0; 90 seconds is 1.5 minutes
        // and keeps the caller's precision.
        bool isWholeMinuteCooldown = ((timeInMinutes % 1) == 0);

        precision = isWholeMinuteCooldown ? 0 : precision;
        // The cooldown is formatted through the TimeFormatter extensions in the short form.
        parameters[(int)SpellValue.SpellCooldown] = cooldownSeconds.TimeToString(precision);

        return string.Format(format, parameters);
    }

    public static void FillSpellEffect1Parameters(ISpellCaster caster, SpellEffectDefinition spellEffect, object[] parameters, double durationOverride, int precision)
    {
        double effectValue = GetSpellEffectValue(caster, spellEffect);

        string resultString = string.Empty;
        string resultStringNoPercent = string.Empty;
        // A positive stun duration makes both values durations. Otherwise the absolute value is
        // shown as currency, and the copy multiplied by 100 goes to the Formatted slot.
        if (spellEffect.StunDurationSeconds > 0)
        {
            resultString = effectValue.TimeToString(precision);
            resultStringNoPercent = (effectValue * 100.0d).TimeToString(precision);
        }
        else
        {
            effectValue = Math.Abs(effectValue);
            resultString = effectValue.CurrencyToString(2, true, true);
            resultStringNoPercent = (effectValue * 100.0d).CurrencyToString(0, true, true);
        }
        parameters[(int)SpellValue.Effect1Value] = resultString;
        parameters[(int)SpellValue.Effect1ValueFormatted] = resultStringNoPercent;
        // Any override above -1, including 0, replaces the levelled duration; the default of -1.0
        // means the effect's own levelled duration is used. The same override applies to both
        // effects.
        double duration = durationOverride > -1.0d ? durationOverride : SpellEffects.LevelledDuration(spellEffect, caster.Level);
        parameters[(int)SpellValue.Effect1Duration] = duration.TimeToString(precision);
        parameters[(int)SpellValue.Effect1Delay] = spellEffect.DelaySeconds.TimeToString(precision);
    }

    /// <summary>
    /// Follows the same steps as FillSpellEffect1Parameters, writing into the Effect2 slots.
    /// </summary>
    public static void FillSpellEffect2Parameters(ISpellCaster caster, SpellEffectDefinition spellEffect, object[] parameters, double durationOverride, int precision)
    {
        double effectValue = GetSpellEffectValue(caster, spellEffect);
        string resultString = string.Empty;
        string resultStringNoPercent = string.Empty;

        if (spellEffect.StunDurationSeconds > 0)
        {
            resultString = effectValue.TimeToString(precision);
            resultStringNoPercent = (effectValue * 100.0d).TimeToString(precision);
        }
        else
        {
            effectValue = Math.Abs(effectValue);
            resultString = effectValue.CurrencyToString(2, true, true);
            resultStringNoPercent = (effectValue * 100.0d).CurrencyToString(0, true, true);
        }
        parameters[(int)SpellValue.Effect2Value] = resultString;
        parameters[(int)SpellValue.Effect2ValueFormatted] = resultStringNoPercent;
        double duration = durationOverride > -1.0d ? durationOverride : SpellEffects.LevelledDuration(spellEffect, caster.Level);
        parameters[(int)SpellValue.Effect2Duration] = duration.TimeToString(precision);
        parameters[(int)SpellValue.Effect2Delay] = spellEffect.DelaySeconds.TimeToString(precision);
    }

    private static double GetSpellEffectValue(ISpellCaster caster, SpellEffectDefinition definition)
    {
        // The fields are tried in a fixed order and the first valid one decides the value, so an
        // effect with several fields set reports only the earliest.
        if (SpellHelper.IsValidMultiplier(definition.Heal))
        {
            // Heal and Nuke are multipliers, scaled by the caster's max health and by its minimum
            // damage respectively.
            return SpellEffects.LevelledMultiply(definition.Heal, definition, caster.Level) * caster.MaxHealth;
        }
        if (SpellHelper.IsValidMultiplier(definition.Nuke))
        {
            return SpellEffects.LevelledMultiply(definition.Nuke, definition, caster.Level) * caster.DetermineMinDamage();
        }
        if (SpellHelper.IsValidMultiplier(definition.StunDurationSeconds))
        {
            return SpellEffects.LevelledMultiply(definition.StunDurationSeconds, definition, caster.Level);
        }
        if (SpellHelper.IsValidMultiplier(definition.PushDistance))
        {
            return SpellEffects.LevelledMultiply(definition.PushDistance, definition, caster.Level);
        }
        if (SpellHelper.IsValidMultiplier(definition.GenerateGoldSeconds))
        {
            // Gold generation is expressed as seconds of current output: levelled seconds times
            // gold per second with the listed multiplier types.
            double goldProductionPerSecond = ManagerCollection.Get<Clicker.Core.CurrencyGeneratorManager>().CalculateTotalMultipliedOutputPerSecond(Clicker.Core.MultiplierTypes.Spell | Clicker.Core.MultiplierTypes.Trophy | Clicker.Core.MultiplierTypes.Wheel | Clicker.Core.MultiplierTypes.OnlyOnline);
            float generatedSeconds = SpellEffects.LevelledMultiply(definition.GenerateGoldSeconds, definition, caster.Level);
            return generatedSeconds * goldProductionPerSecond;
        }
        if (SpellHelper.IsValidMultiplier(definition.BaseHealthMultiplier))
        {
            return SpellEffects.LevelledMultiply(definition.BaseHealthMultiplier, definition, caster.Level);
        }
        if (SpellHelper.IsValidMultiplier(definition.AttackDamageMultiplier))
        {
            return SpellEffects.LevelledMultiply(definition.AttackDamageMultiplier, definition, caster.Level);
        }
        if (SpellHelper.IsValidMultiplier(definition.AttackCooldownMultiplier))
        {
            return SpellEffects.LevelledMultiply(definition.AttackCooldownMultiplier, definition, caster.Level);
        }
        if (SpellHelper.IsValidMultiplier(definition.TapDamageMultiplier))
        {
            return SpellEffects.LevelledMultiply(definition.TapDamageMultiplier, definition, caster.Level);
        }
        if (SpellHelper.IsValidMultiplier(definition.GoldProductionMultiplier))
        {
            return SpellEffects.LevelledMultiply(definition.GoldProductionMultiplier, definition, caster.Level);
        }
        if (SpellHelper.IsValidMultiplier(definition.GoldProductionSpeedMultiplier))
        {
            return SpellEffects.LevelledMultiply(definition.GoldProductionSpeedMultiplier, definition, caster.Level);
        }
        if (SpellHelper.IsValidMultiplier(definition.MovementSpeedMultiplier))
        {
            return SpellEffects.LevelledMultiply(definition.MovementSpeedMultiplier, definition, caster.Level);
        }
        // This field is checked with > 0 instead of IsValidMultiplier.
        if (definition.DungeonDollarBonusIncrease>0)
        {
            return SpellEffects.LevelledMultiply(definition.DungeonDollarBonusIncrease, definition, caster.Level);
        }
        if (SpellHelper.IsValidMultiplier(definition.Curse))
        {
            return SpellEffects.LevelledMultiply(definition.Curse, definition, caster.Level);
        }
       
        // No recognised field gives 0.
        return 0;
    }
}
