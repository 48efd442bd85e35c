/*
 * Deals spell damage equal to one rolled caster attack, after the caster's own modifiers, scaled
 * by the levelled Nuke factor.
 */
using Clicker.Core;
using UnityEngine;

public static class NukeEffect {
	public static void TryApplyEffect(OngoingEffect effect, SpellTargetingLogic targets) {
		if (effect.Definition.Nuke > 0F) {
			ApplyEffect(effect, targets);
		}
	}
	private static void ApplyEffect(OngoingEffect effect, SpellTargetingLogic targets) {
		float nuke = effect.LevelledMultiply(effect.Definition.Nuke);
		// Damage is rolled once, so every target takes the same amount.
		float damage = effect.Caster.GenerateRandomUnmodifiedAttackDamage();
		float modified = effect.Caster.ModifyAttackDamage(damage);
		float amount = modified * nuke;
		// The amount is floored for damage, while the visual shows the float amount cast to int.
		int intNuke = Mathf.FloorToInt(amount);
		for (int i = 0; i < targets.Count; ++i) {
			targets[i].Damage(new DamageInfo(intNuke, DamageType.Spell));
			ManagerCollection.Get<SpellVisualsManager>().SpawnSpellVisuals(effect, targets[i], SpellVisualTriggers.Nuke, ((int)amount).ToStringStandard());
		}
	}
}
