/*
 * Pushes every target back by a levelled distance and spawns a knockback visual on each.
 */
using Clicker.Core;
using UnityEngine;

public static class KnockbackEffect {
	public static void TryApplyEffect(OngoingEffect effect, SpellTargetingLogic targets) {
		if (effect.Definition.PushDistance > 0) {
			ApplyEffect(effect, targets);
		}
	}
	private static void ApplyEffect(OngoingEffect effect, SpellTargetingLogic targets) {
		// The levelled value is divided after levelling, so a stored 25 becomes 0.25.
		float pushDistance = effect.LevelledMultiply(effect.Definition.PushDistance) / 100f; // Push distance in % in database
		for (int i = 0; i < targets.Count; ++i) {
			targets[i].Knockback(pushDistance);
			ManagerCollection.Get<SpellVisualsManager>().SpawnSpellVisuals(effect, targets[i], SpellVisualTriggers.Knockback, string.Empty);
		}
	}
}
