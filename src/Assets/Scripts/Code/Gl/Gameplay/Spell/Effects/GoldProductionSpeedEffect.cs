/*
 * Mirrors the gold-production effect but acts on speed multipliers. It picks the global,
 * environment or room collection from the spell's TargetLocation. It gates each scope on the stack
 * count and on ActiveSpeedMultiplier being null or done. The result is stored in
 * ActiveSpeedMultiplier and ActiveSpeedMultiplierCollection, which OngoingEffect.Terminate reads
 * to remove it.
 */
using Clicker.Core;

public static class GoldProductionSpeedEffect {
	public static void TryApplyEffect(OngoingEffect effect, SpellEffects parent) {
		// The effect is skipped unless the multiplier is valid, the caster is on the Player team,
		// and the caster is not a Raider.
		if (SpellHelper.IsValidMultiplier(effect.Definition.GoldProductionSpeedMultiplier) && effect.Caster.Team == Teams.Player && !(effect.Caster is Raider)) {
			ApplyEffect(effect, parent);
		}
	}
	private static void ApplyEffect(OngoingEffect effect, SpellEffects parent) {
		// Unlisted TargetLocation values leave speed untouched.
		switch (parent.SpellDefinition.TargetLocation) {
			case SpellTargetLocation.Global:
				ApplyGlobalMultiplier(effect, parent);
				break;
			case SpellTargetLocation.Location:
				ApplyLocationMultiplier(effect, parent);
				break;
			case SpellTargetLocation.Room:
				ApplyRoomMultiplier(effect, parent);
				break;
		}
	}

	private static void ApplyGlobalMultiplier(OngoingEffect effect, SpellEffects parent) {
		int stackCount = parent.GlobalMineStackCount(effect.Definition);
		// A count equal to Stacking still passes, and only a higher count returns.
		if (stackCount > parent.SpellDefinition.Stacking) {
			return; // Already stacked max times
		}
		// An effect whose speed multiplier is still active is not given another one.
		if (effect.ActiveSpeedMultiplier == null || effect.ActiveSpeedMultiplier.IsDone()) {
			ApplyMultiplierTo(effect, ManagerCollection.Get<CurrencyGeneratorManager>().SpeedMultipliers);
		}

	}
	private static void ApplyLocationMultiplier(OngoingEffect effect, SpellEffects parent) {
		int stackCount = parent.EnvironmentMineStackCount(effect.Definition, effect.CastEnvironmentIndex);
		if (stackCount > parent.SpellDefinition.Stacking) {
			return; // Already stacked max times
		}
		if (effect.ActiveSpeedMultiplier == null || effect.ActiveSpeedMultiplier.IsDone()) {
			CurrencyGeneratorGroup caveGroup = ManagerCollection.Get<CurrencyGeneratorManager>().GetCurrencyGeneratorGroup(effect.CastEnvironmentIndex);
			ApplyMultiplierTo(effect, caveGroup.SpeedMultipliers);
		}
	}
	private static void ApplyRoomMultiplier(OngoingEffect effect, SpellEffects parent) {
		// Room-scoped casts need a non-negative room index to look up a generator.
		bool canBeApplied = effect.CastRoomIndex >= 0;
		if (!canBeApplied) {
			return;
		}
		int stackCount = parent.SpecificMineStackCount(effect.Definition, effect.CastEnvironmentIndex, effect.CastRoomIndex);
		if (stackCount > parent.SpellDefinition.Stacking) {
			return; // Already stacked max times
		}
		if (effect.ActiveSpeedMultiplier == null || effect.ActiveSpeedMultiplier.IsDone()) {
			CurrencyGeneratorGroup caveGroup = ManagerCollection.Get<CurrencyGeneratorManager>().GetCurrencyGeneratorGroup(effect.CastEnvironmentIndex);
			CurrencyGenerator roomGenerator = caveGroup.GetGenerator(effect.CastRoomIndex);
			ApplyMultiplierTo(effect, roomGenerator.SpeedMultipliers);
		}
	}
	private static void ApplyMultiplierTo(OngoingEffect effect, MultiplierCollection collection) {
		// The levelled value is computed as double here and passed to AddTimed as it is.
		double multiplier = effect.LevelledMultiply(effect.Definition.GoldProductionSpeedMultiplier);
		DKCLog.Log("Applying gold speed multiplier: " + effect.Definition.ID + " from spell " + effect.SpellDefinition.ID + " with multiplier: " + multiplier + " from caster: " + effect.Caster);
		MultiplierTypes type = effect.Caster is PresentSpells.PresentSpellCaster ? MultiplierTypes.Present : MultiplierTypes.UpdatableActionableSpell;
		CurrencyGeneratorMultiplier active = null;
		// At or above this duration the multiplier spans DateTime.MinValue to DateTime.MaxValue
		// rather than a timed window.
		if (effect.DurationSeconds >= 2147483637d) {
			active = collection.AddTimed(type, effect.Definition.MultiplierAppState, multiplier, System.DateTime.MinValue, System.DateTime.MaxValue);
		}
		else {
			// Backdating by ElapsedTime keeps the multiplier's end aligned with the effect's
			// remaining time.
			System.DateTime time = DKCTime.UtcNow - System.TimeSpan.FromSeconds(effect.ElapsedTime);
			active = collection.AddTimed(type, effect.Definition.MultiplierAppState, multiplier, time, effect.DurationSeconds);
		}
		effect.ActiveSpeedMultiplier = active;
		effect.ActiveSpeedMultiplierCollection = collection;
		// The speed-boost visual is spawned after every add, with no target.
		ManagerCollection.Get<SpellVisualsManager>().SpawnSpellVisuals(effect, null, SpellVisualTriggers.GoldSpeedBoost, string.Empty);
	}
}
