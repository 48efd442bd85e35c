/*
 * Pays the player an instant lump of soft currency worth a number of seconds of current
 * production. It only runs for Player-team casters whose effect has a positive
 * GenerateGoldSeconds. The payout is the levelled seconds times the target count times the
 * filtered output per second. It is credited to the wallet and a gold-gain visual is shown.
 */
using Clicker.Core;
using UnityEngine;

public static class GenerateGoldEffect {
	/// <summary>
	/// Only multipliers of these types count toward the per-second rate used as the payout base.
	/// </summary>
	public const MultiplierTypes MULTIPLIER_FILTER = MultiplierTypes.Spell | MultiplierTypes.Trophy | MultiplierTypes.Wheel | MultiplierTypes.OnlyOnline;

	public static void TryApplyEffect(OngoingEffect effect, SpellTargetingLogic targets) {
		if (effect.Definition.GenerateGoldSeconds > 0 && effect.Caster.Team == Teams.Player) {
			ApplyEffect(effect, targets);
		}
	}
	private static void ApplyEffect(OngoingEffect effect, SpellTargetingLogic targets) {
		// Determine multiplier
		double gpsMultiplier = ManagerCollection.Get<CurrencyGeneratorManager>().CalculateTotalMultipliedOutputPerSecond(MULTIPLIER_FILTER);

		// Determine rewarded gold
		double gpsForRewardTime = effect.LevelledMultiply(effect.Definition.GenerateGoldSeconds);
		// An empty target list still pays once. For example, 30 levelled seconds, 3 targets and 10
		// per second give 900.
		double spellTargets = targets.Count < 1 ? 1 : (double)targets.Count;
		double amount = gpsForRewardTime * spellTargets * gpsMultiplier;

		// Give the player the gold
		if (amount > 0) {
			SingletonInstance<Profile>.Instance.GetWallet(Currency.SoftCurrency).Add(amount, EconomyTracking.Context.Monster_Spells);

			// Display spell visuals above first target
			ISpellTarget target = targets.Count == 0 ? (ISpellTarget)effect.Caster : targets[0];
			ManagerCollection.Get<SpellVisualsManager>().SpawnSpellVisuals(effect, target, SpellVisualTriggers.GoldGain, amount.CurrencyToString(2));
		}
	}
}
