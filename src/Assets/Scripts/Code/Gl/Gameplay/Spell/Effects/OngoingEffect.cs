/*
 * Holds the runtime state of one applied spell effect: its timing, caster, cast location,
 * definition, targets, and any currency multipliers it has added. The gold effects fill the
 * multiplier fields. Terminate removes the effect from the CharacterEffectManager and pulls those
 * multipliers back out of their collections.
 */
using Clicker.Core;
using System.Collections.Generic;

public class OngoingEffect {
	/// <summary>
	/// Shared across all effects and overwritten with the definition ID on every Terminate.
	/// </summary>
	public static string MostRecentSpellEffectId;
	public ulong Id;
	public double ElapsedTime;
	public double DurationSeconds;
	public ISpellCaster Caster;
	public int CastEnvironmentIndex;
	public int CastRoomIndex;
	public float CastPosition;
	public SpellEffectDefinition Definition;
	public bool IsUsingExponentialScaling;
	public ISpellTarget InitialTarget;
	public SpellDefinition SpellDefinition;
	public bool IsStun;
	public bool ContinuousPassive;
	public List<ISpellTarget> Targets = new List<ISpellTarget>();
	public CurrencyGeneratorMultiplier ActiveMultiplier;
	public MultiplierCollection ActiveMultiplierCollection;
	public CurrencyGeneratorMultiplier ActiveSpeedMultiplier;
	public MultiplierCollection ActiveSpeedMultiplierCollection;
	/// <summary>
	/// Each collection field is nulled after removal, so a second Terminate removes nothing more.
	/// </summary>
	public void Terminate() {
		MostRecentSpellEffectId = Definition.ID;
		ManagerCollection.Get<CharacterEffectManager>().RemoveOngoingEffect(this);

		if (ActiveMultiplierCollection != null) {
			ActiveMultiplierCollection.Remove(ActiveMultiplier);
			ActiveMultiplier = null;
			ActiveMultiplierCollection = null;
		}
		if (ActiveSpeedMultiplierCollection != null) {
			ActiveSpeedMultiplierCollection.Remove(ActiveSpeedMultiplier);
			ActiveSpeedMultiplier = null;
			ActiveSpeedMultiplierCollection = null;
		}
	}
	public bool IsActuallyOngoing() {
		// A duration of zero or less marks an instant effect rather than one that persists.
		return DurationSeconds > 0;
	}
	/// <summary>
	/// This delegates to SpellEffects.LevelledMultiply with the caster's current level.
	/// </summary>
	public float LevelledMultiply(float effectValue) {
		return SpellEffects.LevelledMultiply(effectValue, Definition, Caster.Level);
	}
	/// <summary>
	/// The result is true if any stat multiplier is valid once levelled, or if stun, silence or
	/// trap-disable applies.
	/// </summary>
	public bool IsMultiplier() {
		return
			SpellHelper.IsValidMultiplier(LevelledMultiply(Definition.BaseHealthMultiplier)) ||
			SpellHelper.IsValidMultiplier(LevelledMultiply(Definition.AttackDamageMultiplier)) ||
			SpellHelper.IsValidMultiplier(LevelledMultiply(Definition.AttackCooldownMultiplier)) ||
			SpellHelper.IsValidMultiplier(LevelledMultiply(Definition.MovementSpeedMultiplier)) ||
			SpellHelper.IsValidMultiplier(LevelledMultiply(Definition.TapDamageMultiplier)) ||
			SpellHelper.IsValidMultiplier(LevelledMultiply(Definition.Curse)) ||
			SpellHelper.IsValidMultiplier(LevelledMultiply(Definition.SpellShield)) ||
			IsStun ||
			Definition.Silence ||
			Definition.DisableTrap;
	}
}
