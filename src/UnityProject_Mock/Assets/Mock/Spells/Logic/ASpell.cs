/*
 * Base class for spells that counts seconds since the last cast. Each trigger method casts only
 * when its trigger matches the definition's CastTrigger. Cast drops casts from a dead caster
 * unless the trigger is death, and blocks enemy-team casters from enemy-dungeon spells. It then
 * casts a passive spell once, or rolls the success chance when the cooldown has run out.
 * Subclasses supply ActivateSpell and effect timing; the elapsed time is saved and loaded with the
 * profile.
 */
using MelriLor.Core;
using MelriLor.Core.Storage;
using System;
using UnityEngine;

public abstract class ASpell : ISpell
{
	protected readonly SpellDefinition m_definition;

	protected readonly ISpellCaster m_caster;

	/// <summary>
	/// Starts at the full cooldown, so a new spell is ready at once.
	/// </summary>
	protected double m_secondsElapsedSinceCast;
	
	public SpellDefinition Definition => m_definition;

	public double TotalCooldown => (m_definition != null) ? m_definition.CooldownSeconds : 0.0;

	public double RemainingCooldown
	{
		get
		{
			// Example: a 30 s cooldown with 12 s elapsed leaves 18; after 30 s it stays at 0.
			double remaining = TotalCooldown - m_secondsElapsedSinceCast;
			if (remaining <= 0.0)
			{
				remaining = 0.0;
			}
			return remaining;
		}
	}

	public ASpell(ISpellCaster caster, SpellDefinition definition)
	{
		m_definition = definition;
		m_caster = caster;
		if (m_definition != null)
		{
			m_secondsElapsedSinceCast = TotalCooldown;
		}
	}

	public void WhenDamageReceived()
	{
		CastIfTrigger(SpellCastTrigger.WhenDamaged);
	}

	public void WhenDied()
	{
		CastIfTrigger(SpellCastTrigger.OnDeath);
	}

	public void WhenHealed()
	{
		CastIfTrigger(SpellCastTrigger.WhenHealed);
	}

	public void OnAttack(ISpellTarget target)
	{
		CastIfTrigger(SpellCastTrigger.OnAttack, target);
	}

	public void WhenAttacked(ISpellTarget byTarget)
	{
		CastIfTrigger(SpellCastTrigger.WhenAttacked, byTarget);
	}

	public void OnKilledEnemy()
	{
		CastIfTrigger(SpellCastTrigger.OnKill);
	}

	public void OnTapDamage()
	{
		CastIfTrigger(SpellCastTrigger.OnTapDamage);
	}

	public void PlayerCast()
	{
		CastIfTrigger(SpellCastTrigger.Castable);
	}

	public void OnTimer()
	{
		// Constant-cast spells fire on every timer tick with their own trigger.
		if (SpellHelper.IsConstantCast(m_caster, m_definition))
		{
			Cast(null, m_definition.CastTrigger, 0.0);
		}
	}

	public void OnTrap(ISpellTarget target)
	{
		CastIfTrigger(SpellCastTrigger.OnTrap, target);
	}

	public void OnTap()
	{
		CastIfTrigger(SpellCastTrigger.OnTap);
	}

	public void Recast()
	{
		StopAllEffects();
		double initialElapsedTime = m_secondsElapsedSinceCast;
		// Casts with the elapsed time before the reset as the starting time; the cooldown then
		// restarts at 0, whatever Cast set.
		CastIfTrigger(SpellCastTrigger.Castable, null, initialElapsedTime);
		m_secondsElapsedSinceCast = 0.0;
	}

	public virtual bool HasOngoingEffects()
	{
		return false;
	}

	public virtual double EffectsTimeRemaining()
	{
		return 0.0;
	}

	public virtual double Duration()
	{
		return 0.0;
	}

	public void EnterCooldown()
	{
		m_secondsElapsedSinceCast = 0.0;
	}

	public virtual void AddTime(double deltaTime)
	{
		m_secondsElapsedSinceCast += deltaTime;
	}

	public virtual void UpdateTime(double deltaTime)
	{
		m_secondsElapsedSinceCast += deltaTime;
	}

	public virtual void StopAllEffects()
	{
	}

	public bool CanSaveProfile()
	{
		// Passive spells hold no cooldown state, so nothing is saved for them.
		bool isPassive = SpellHelper.IsConstantCast(m_caster, m_definition) && TotalCooldown <= 0.0;
		return !isPassive;
	}

	public void SaveProfile(DictionaryValue profileData)
	{
		if (CanSaveProfile())
		{
			profileData.BulkSet("spl:esec", m_secondsElapsedSinceCast);
		}
	}

	public void LoadProfile(DictionaryValue profileData)
	{
		if (CanSaveProfile())
		{
			m_secondsElapsedSinceCast = profileData.SafeGet("spl:esec", -1.0);
			// -1 marks a missing value; the time since PrevCastTime is used instead, and with
			// neither stored the spell counts as just cast.
			if (m_secondsElapsedSinceCast < 0.0)
			{
				DateTime lastCasted = profileData.SafeGet("PrevCastTime", DKCTime.UtcNow);
				m_secondsElapsedSinceCast = (DKCTime.UtcNow - lastCasted).TotalSeconds;
			}
		}
	}

	public abstract void RecalculateLevelMultipliers();

	private void CastIfTrigger(SpellCastTrigger trigger, ISpellTarget target = null, double initialElapsedTime = 0.0)
	{
		if (trigger == m_definition.CastTrigger)
		{
			Cast(target, trigger, initialElapsedTime);
		}
	}

	protected bool IsPassive()
	{
		return TotalCooldown <= 0.0 && SpellHelper.IsConstantCast(m_caster, m_definition);
	}

	protected void Cast(ISpellTarget target, SpellCastTrigger trigger, double initialElapsedTime)
	{
		bool isPassive = IsPassive();
		if (SpellHelper.CasterIsDead(m_caster) && trigger != SpellCastTrigger.OnDeath)
		{
			return;
		}
		if (m_definition.TargetLocation == SpellTargetLocation.EnemyDungeon && m_caster.Team == Teams.Enemy)
		{
			return;
		}
		int spellCasts = 0;
		if (isPassive)
		{
			spellCasts = 1;
		}
		else
		{
			double totalCooldown = TotalCooldown;
			// A zero cooldown is always ready.
			bool isOffCooldown = totalCooldown <= 0.0 || m_secondsElapsedSinceCast >= totalCooldown;
			if (isOffCooldown)
			{
				double secondsElapsedSinceCast = m_secondsElapsedSinceCast;
				int castAttempts = 1;
				double initialSinceTime = secondsElapsedSinceCast;
				// The elapsed time minus itself is zero, so the cooldown restarts from
				// initialElapsedTime.
				double leftoverSeconds = Math.Max(secondsElapsedSinceCast - initialSinceTime, 0.0);
				for (int i = 0; i < castAttempts; i++)
				{
					float sucessChance = m_definition.SuccessChance;
					// One roll per ready cast: a chance of 0.25 succeeds when the roll is 0.25 or
					// lower.
					if (UnityEngine.Random.value <= sucessChance)
					{
						spellCasts++;
					}
				}
				m_secondsElapsedSinceCast = leftoverSeconds;
				m_secondsElapsedSinceCast += initialElapsedTime;
			}
		}
		spellCasts = Mathf.Clamp(spellCasts, 0, 74);
		for (int j = 0; j < spellCasts; j++)
		{
			ActivateSpell(target, initialElapsedTime);
		}
	}

	protected abstract void ActivateSpell(ISpellTarget target, double initialElapsedTime);
}
