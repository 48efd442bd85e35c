/*
 * Runs a spell's one or two effect definitions through SpellEffects, queuing any effect that has a
 * start delay. Each time step first releases due delayed effects, then advances SpellEffects, then
 * calls the base class. DamageInfo is the immutable amount and type passed to Damage and Heal.
 */
using Clicker.Core;
using System.Collections.Generic;

public struct DamageInfo {
	private int m_amount;
	private DamageType m_type;
	public DamageInfo(int amount, DamageType type) {
		m_amount = amount;
		m_type = type;
	}
	public int Amount {
		get {
			return m_amount;
		}
	}
	public DamageType Type {
		get {
			return m_type;
		}
	}
}

public class Spell : ASpell {
	private SpellEffects m_spellEffects;
	private SpellEffectDefinition m_effect1;
	private SpellEffectDefinition m_effect2;
	private List<DelayedEffect> m_delayedEffects;

	public Spell(ISpellCaster caster, SpellDefinition definition)
		: base(caster, definition) {
		// Effect1 and Effect2 may resolve to null, and TriggerEffect skips null effects.
		m_effect1 = ManagerCollection.Get<CharacterManager>().SpellEffectDatabase.GetDefinitionByStringId(definition.Effect1, true);
		m_effect2 = ManagerCollection.Get<CharacterManager>().SpellEffectDatabase.GetDefinitionByStringId(definition.Effect2, true);
		m_delayedEffects = new List<DelayedEffect>();
		m_spellEffects = new SpellEffects(caster, definition, this);
	}

	public override double EffectsTimeRemaining() {
		if (!HasOngoingEffects()) {
			return 0;
		}
		return m_spellEffects.EffectsTimeRemaining();
	}
	public override double Duration() {
		return m_spellEffects.Duration();
	}

	public override bool HasOngoingEffects() {
		// Queued delayed effects count as ongoing even before they begin.
		return (m_delayedEffects.Count > 0) || m_spellEffects.HasOngoingEffects();
	}
	public override void StopAllEffects() {
		base.StopAllEffects();
		// Delayed effects are cleared so that a stopped spell cannot start them on a later tick.
		m_delayedEffects.Clear();
		m_spellEffects.StopAllOngoingEffects();
	}
	public override void AddTime(double deltaTime) {
		// Delayed effects are released first so that an effect becoming due this step is advanced
		// by SpellEffects in the same step.
		UpdateDelayed(deltaTime);
		m_spellEffects.AddTime(deltaTime);
		base.AddTime(deltaTime);
	}
	public override void UpdateTime(double deltaTime) {
		UpdateDelayed(deltaTime);
		m_spellEffects.UpdateTime(deltaTime);
		base.UpdateTime(deltaTime);
	}
	private void UpdateDelayed(double deltaTime) {
		// Iterating backward keeps RemoveAt from skipping the next entry.
		for (int i = m_delayedEffects.Count - 1; i >= 0; --i) {
			DelayedEffect effect = m_delayedEffects[i];
			effect.RemainingTime -= deltaTime;
			if (effect.RemainingTime <= 0) {
				m_spellEffects.BeginEffect(effect.Effect, effect.Target, effect.CastPosition, effect.CreateVisuals, effect.InitialElapsedTime);
				m_delayedEffects.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// A chained cast uses the source's room position as the cast position, passes no target, and
	/// starts with no elapsed time.
	/// </summary>
	public void ChainCast(ISpellTarget chainFrom, bool createVisuals) {
		float castPosition = chainFrom.RoomPosition;
		TriggerEffect(m_effect1, null, createVisuals, castPosition);
		TriggerEffect(m_effect2, null, createVisuals, castPosition);
	}

	protected override void ActivateSpell(ISpellTarget target, double initialElapsedTime) {
		bool isCasted = HasOngoingEffects();
		// OnSpellCast fires only when nothing from this spell is already running or queued.
		if (!isCasted && m_caster != null) {
			m_caster.OnSpellCast(this);
		}

		bool createVisuals = true;
		float position = -1f;
		double cooldown = TotalCooldown;

		// With no cooldown, an effect that is already running is not started again. With a
		// cooldown, each activation triggers it anew.
		if (cooldown > 0 || !m_spellEffects.HasOngoingEffect(m_effect1)) {
			TriggerEffect(m_effect1, target, createVisuals, position, initialElapsedTime);
		}
		if (cooldown > 0 || !m_spellEffects.HasOngoingEffect(m_effect2)) {
			TriggerEffect(m_effect2, target, createVisuals, position, initialElapsedTime);
		}
	}
	private void TriggerEffect(SpellEffectDefinition effect, ISpellTarget target, bool createVisuals, float castPosition = -1f, double initialElapsedTime = 0) {
		if (effect == null || !SpellHelper.CanBeUsedByCaster(m_caster, effect)) {
			return;
		}

		// For example, a delay of 2 s with 0.5 s elapsed queues for 1.5 s with InitialElapsedTime
		// -1.5. With 3 s elapsed, it begins at once with 1 s elapsed.
		double remainingTimeDelay = effect.DelaySeconds - initialElapsedTime;
		initialElapsedTime -= effect.DelaySeconds; // If the reduced initial time is after the delay, we start a tiny bit earlier

		// A remaining delay of exactly 0 begins the effect immediately.
		if (remainingTimeDelay > 0) {
			DelayedEffect d = new DelayedEffect();
			d.RemainingTime = remainingTimeDelay;
			d.InitialElapsedTime = initialElapsedTime;
			d.CastPosition = castPosition;
			d.Effect = effect;
			d.CreateVisuals = createVisuals;
			d.Target = target;
			m_delayedEffects.Add(d);
		}
		else {
			m_spellEffects.BeginEffect(effect, target, castPosition, createVisuals, initialElapsedTime);
		}
	}
	public override void RecalculateLevelMultipliers() {
		m_spellEffects.RecalculateLevelMultipliers();
	}
}

/// <summary>
/// Is a pending effect held by Spell until RemainingTime reaches zero. Its fields are then passed
/// unchanged to SpellEffects.BeginEffect.
/// </summary>
public class DelayedEffect {
	public double RemainingTime;
	public double InitialElapsedTime;
	public float CastPosition;
	public SpellEffectDefinition Effect;
	public bool CreateVisuals;
	public ISpellTarget Target;
}
