/*
 * Static checks on casters, spells and multipliers, used by the spell effect and targeting code.
 */
using UnityEngine;

public static class SpellHelper
{
	private const float MIN_MULTIPLIER = 0.001f;

	/// <summary>
	/// Uses the absolute value, so -0.0005 fails just as 0.0005 does, and exactly 0.001 also fails.
	/// </summary>
	public static bool IsValidMultiplier(float amount)
	{
		return Mathf.Abs(amount) > MIN_MULTIPLIER;
	}

	public static bool CanBeUsedByCaster(ISpellCaster caster, SpellEffectDefinition effect)
	{
		return caster.IsAllowedToCastSpells();
	}

	public static bool CasterIsDead(ISpellCaster caster)
	{
		return !caster.IsAlive();
	}

	public static bool IsConstantCast( ISpellCaster caster, SpellDefinition spellDefinition )
	{
		SpellCastTrigger castTrigger = spellDefinition.CastTrigger;
		// A Castable trigger counts as constant only when the caster asks to auto-cast castable
		// spells.
		return ( castTrigger == SpellCastTrigger.Constant )
			|| ( castTrigger == SpellCastTrigger.Castable && caster.ShouldAutoCastCastableSpells() );
	}
}
