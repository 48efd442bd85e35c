/*
 * Advances the audit timer by a levelled number of seconds without completing it. This only
 * happens while in the player's own dungeon.
 */
using Clicker.Core;
using UnityEngine;

public static class ShortenAuditTimerEffect {
	public static void TryApplyEffect(OngoingEffect effect, SpellTargetingLogic targets) {
		if (effect.Definition.ShortenAuditTimerSeconds > 0 && EnvironmentManager.IsInOwnDungeon) {
			ApplyEffect(effect, targets);
		}
	}
	private static void ApplyEffect(OngoingEffect effect, SpellTargetingLogic targets) {
		float delay = effect.LevelledMultiply(effect.Definition.ShortenAuditTimerSeconds);
		// The levelled value is passed straight through as the delay.
		ManagerCollection.Get<AuditManager>().AddTimeButDontComplete(delay);
	}
}
