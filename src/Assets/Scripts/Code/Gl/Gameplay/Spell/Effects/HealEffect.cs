/*
 * Heals each living target by a whole-number amount derived from the caster's maximum health, and
 * shows a heal visual per target.
 */
using Clicker.Core;
using UnityEngine;

public static class HealEffect {
	public static void TryApplyEffect(OngoingEffect effect, SpellTargetingLogic targets) {
		if (effect.Definition.Heal > 0) {
			ApplyEffect(effect, targets);
		}
	}
	private static void ApplyEffect(OngoingEffect effect, SpellTargetingLogic targets) {
		float heal = effect.LevelledMultiply(effect.Definition.Heal);
		// The heal scales with the caster's MaxHealth, not the target's. For example, 200 × 0.25
		// gives 50. A caster reporting 0 heals nothing.
		float maxHealthMultiplier = effect.Caster.MaxHealth * heal;
		int healthAmount = Mathf.FloorToInt(maxHealthMultiplier);

		// A floored result of 0 ends the method before any target or visual is touched.
		if (healthAmount == 0) {
			return;
		}
		for (int i = 0; i < targets.Count; ++i) {
			if (targets[i].IsAlive()) {
				targets[i].Heal(new DamageInfo(healthAmount, DamageType.Heal));
				ManagerCollection.Get<SpellVisualsManager>().SpawnSpellVisuals(effect, targets[i], SpellVisualTriggers.Heal, healthAmount.ToStringStandard());
			}
		}
	}
}
