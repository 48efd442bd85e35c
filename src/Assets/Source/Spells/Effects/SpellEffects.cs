using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns the timed effects started by one spell. Each stays in m_ongoingEffects until it expires, is
/// stopped, or its caster dies while EndWhenCasterDies is set.
/// </summary>
public class SpellEffects
{
	private List<OngoingEffect> m_ongoingEffects;
	public const int MAX_ONGOING_EFFECTS = 100;
	public const int SAFE_MAX_ONGOING_EFFECTS = 74;

#region Public Properties and Functions
	public SpellDefinition SpellDefinition
	{
		get { return m_spellDefinition; }
	}

	public SpellEffects (ISpellCaster caster, SpellDefinition definition, Spell owner)
	{
		m_targeting		  = new SpellTargetingLogic(caster, definition);
		m_spellDefinition = definition;
		m_caster = caster;
		m_owner = owner;

		m_ongoingEffects = new List<OngoingEffect>();
	}

	/// <summary>
	/// Rebuilds gold production effects after a level change. Effects with neither multiplier are
	/// terminated and dropped. The rest are terminated and reapplied so their cached multipliers
	/// are recalculated.
	/// </summary>
	public void RecalculateLevelMultipliers()
	{
		// remove the effects without levelling multipliers in preparation for re-calcuating
		for ( int i = m_ongoingEffects.Count - 1; i >= 0; --i )
		{
			OngoingEffect ongoingEffect = m_ongoingEffects[i];
			if ( ongoingEffect.ActiveMultiplier == null
				&& ongoingEffect.ActiveSpeedMultiplier == null )
			{
				ongoingEffect.Terminate();
				m_ongoingEffects.RemoveAt(i);
			}
		}

		// apply the more up to date levelling based effects
		for ( int i = m_ongoingEffects.Count - 1; i >= 0; --i )
		{
			OngoingEffect oldOngoingEffect = m_ongoingEffects[i];
			if ( oldOngoingEffect.IsActuallyOngoing() )
			{
				if( oldOngoingEffect.ActiveMultiplier != null )
				{
					// The effect goes back in at the same index, which keeps list order and the
					// backwards loop position valid.
					m_ongoingEffects.RemoveAt(i);
					oldOngoingEffect.Terminate();				
					GoldProductionEffect.TryApplyEffect(oldOngoingEffect, this);
					m_ongoingEffects.Insert(i, oldOngoingEffect);
				}

				if( oldOngoingEffect.ActiveSpeedMultiplier != null )
				{
					m_ongoingEffects.RemoveAt(i);
					oldOngoingEffect.Terminate();				
					GoldProductionSpeedEffect.TryApplyEffect(oldOngoingEffect, this);
					m_ongoingEffects.Insert(i, oldOngoingEffect);
				}
			}
		}
	}

	/// <summary>
	/// Builds the effect, decides whether it lasts, applies it once, then rolls chaining and spawns
	/// visuals per target. Once MAX_ONGOING_EFFECTS (100) effects are live, the call is logged and
	/// ignored.
	/// </summary>
	public void BeginEffect(SpellEffectDefinition effectDef, ISpellTarget target, float castPosition, bool createVisuals, double initialElapsedTime)
	{
		if(m_ongoingEffects.Count >= MAX_ONGOING_EFFECTS)
		{
			DKCLog.Error("Whoa there! A spell seems to be casting out of control!");
			return;
		}

		OngoingEffect ongoingEffect = new OngoingEffect
		{
			Definition = effectDef,
			DurationSeconds = LevelledDuration(effectDef, m_caster.Level),
			ElapsedTime = initialElapsedTime,

			Id = 0,
			CastEnvironmentIndex = m_caster.EnvironmentIndex,
			CastRoomIndex = m_caster.RoomIndex,
			CastPosition = castPosition,

			Caster = m_caster,
			InitialTarget = target,
			SpellDefinition = SpellDefinition,

			IsStun = effectDef.StunDurationSeconds > 0.0001,
		};

		bool effectIsOngoing = false;
		// Constant-cast spells with no cooldown stay ongoing even when their definition has zero
		// duration.
		if( SpellHelper.IsConstantCast( m_caster, m_spellDefinition ) &&
			(m_spellDefinition.CooldownSeconds <= 0.0001))
		{
			// Since we do not know how long a continuous passive spell will run for
			// we set it to an arbitary time long enough that both the character and the
			// enemy will be dead or clear before the effect ends naturally.  
			if( ongoingEffect.DurationSeconds <= 0.0001 )
			{
				// int.MaxValue seconds is about 68 years.
				ongoingEffect.DurationSeconds = int.MaxValue;
				ongoingEffect.ContinuousPassive = true;
			}
			else
			{
				ongoingEffect.ContinuousPassive = false;
			}
			effectIsOngoing = true;
		}
		else
		{
			effectIsOngoing = (effectDef.DurationSeconds > 0);
			ongoingEffect.ContinuousPassive = false;
		}

		// A stun replaces any duration with the levelled stun duration and is always ongoing.
		if( ongoingEffect.IsStun )
		{
			ongoingEffect.DurationSeconds = ongoingEffect.LevelledMultiply(effectDef.StunDurationSeconds);
			effectIsOngoing = true;
		}

		if (effectIsOngoing)
		{
			// The Id is taken before ApplyEffect because targets store and look up the effect by
			// it. Effects that are not ongoing keep Id 0.
			ongoingEffect.Id = ManagerCollection.Get<CharacterEffectManager>().TakeNextOngoingEffectId();
			ManagerCollection.Get<CharacterEffectManager>().AddOngoingEffect(ongoingEffect);
		}

		ApplyEffect(ongoingEffect);

		if(effectIsOngoing)
		{
			// This is added after ApplyEffect, so the stack counts taken while trimming targets do
			// not include the new effect.
			m_ongoingEffects.Add(ongoingEffect);
		}

		SpellVisualsManager spellVisualsManager = ManagerCollection.Get<SpellVisualsManager>();
		// ChanceToChain is a percentage: 25 becomes 0.25, so each target chains about one time in
		// four. m_targeting holds the targets left after ApplyEffect trimmed them.
		float ChainingPercent = m_spellDefinition.ChanceToChain / 100.0f;
		for (int i=0; i < m_targeting.Count; ++i)
		{
			ISpellTarget countTarget =  m_targeting[i];

			bool	result	 = UnityEngine.Random.value < ChainingPercent;		
			if( result)
			{
				m_owner.ChainCast (countTarget, createVisuals);
			}

			spellVisualsManager.SpawnSpellVisuals(ongoingEffect, countTarget, SpellVisualTriggers.BeginEffect_Target);
		}
		spellVisualsManager.SpawnSpellVisuals(ongoingEffect, null, SpellVisualTriggers.BeginEffect_Caster);
	}

	/// <summary>
	/// Advances time and ends expired effects without reapplying them. UpdateTime is the variant
	/// that reapplies on each tick.
	/// </summary>
	public void AddTime(double deltaTime)
	{
		for (int i = m_ongoingEffects.Count - 1; i >= 0; --i)
		{
			OngoingEffect ongoingEffect = m_ongoingEffects[i];

			ongoingEffect.ElapsedTime += deltaTime;

			bool effectDone = (ongoingEffect.ElapsedTime >= ongoingEffect.DurationSeconds)
				|| (ongoingEffect.Definition.EndWhenCasterDies && SpellHelper.CasterIsDead(ongoingEffect.Caster));

			if (effectDone)
			{
				ongoingEffect.Terminate();
				m_ongoingEffects.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Advances time and reapplies each unexpired effect that is not a stun, then ends the expired
	/// ones. Stuns are applied only once, in BeginEffect.
	/// </summary>
	public void UpdateTime(double deltaTime)
	{
		for (int i = m_ongoingEffects.Count - 1; i >= 0; --i)
		{
			OngoingEffect ongoingEffect = m_ongoingEffects[i];

			ongoingEffect.ElapsedTime += deltaTime;
			if( ongoingEffect.ElapsedTime < ongoingEffect.DurationSeconds && !ongoingEffect.IsStun )
			{
				if( SpellHelper.IsConstantCast( ongoingEffect.Caster, ongoingEffect.SpellDefinition ) )
				{
					// Set the cast environment index and room index to the caster so that if 
					// a defender is running an ongoing effect spell in trap zone and he has 
					// moved back to his home slot he doesn't still act as if he is in the 
					// trap zone.
					ongoingEffect.CastEnvironmentIndex = ongoingEffect.Caster.EnvironmentIndex;
					ongoingEffect.CastRoomIndex = ongoingEffect.Caster.RoomIndex;
				}

				ApplyEffect(ongoingEffect);
			}

			bool effectDone = (ongoingEffect.ElapsedTime >= ongoingEffect.DurationSeconds)
							||(ongoingEffect.Definition.EndWhenCasterDies && SpellHelper.CasterIsDead(ongoingEffect.Caster));

			if (effectDone)
			{
				ongoingEffect.Terminate();
				m_ongoingEffects.RemoveAt(i);
			}
		}
	}

	public bool HasOngoingEffects()
	{
		return m_ongoingEffects.Count > 0;
	}

	public bool HasOngoingEffect(SpellEffectDefinition effectDefinition)
	{
		for (int i = 0; i < m_ongoingEffects.Count; ++i)
		{
			if (m_ongoingEffects[i].Definition == effectDefinition) return true;
		}
		return false;
	}

	/// <summary>
	/// Iterating forwards is fine here because nothing is removed until the final Clear.
	/// </summary>
	public void StopAllOngoingEffects()
	{
		for (int i = 0; i < m_ongoingEffects.Count; ++i)
		{
			OngoingEffect ongoingEffect = m_ongoingEffects[i];

			ongoingEffect.Terminate();
		}
		m_ongoingEffects.Clear();
	}

	/// <summary>
	/// Largest remaining time across all effects. It is 0 when there are none and is never
	/// negative.
	/// </summary>
	public double EffectsTimeRemaining()
	{
		double longestEffectDuration = 0;
		for (int i = 0; i < m_ongoingEffects.Count; ++i)
		{
			OngoingEffect ongoingEffect = m_ongoingEffects[i];
			double remaining = ongoingEffect.DurationSeconds - ongoingEffect.ElapsedTime;
			if (remaining > longestEffectDuration)
			{
				longestEffectDuration = remaining;
			}
		}
		return longestEffectDuration;
    }

    /// <summary>
    /// Longest total duration, ignoring elapsed time. Continuous passives report int.MaxValue.
    /// </summary>
    public double Duration()
    {
        double longestDuration = 0;
        for (int i = 0; i < m_ongoingEffects.Count; ++i)
        {
            OngoingEffect ongoingEffect = m_ongoingEffects[i];
            longestDuration = Math.Max(longestDuration, ongoingEffect.DurationSeconds);
        }
        return longestDuration;
    }
	/// <summary>
	/// Linear scaling is value * (1 + (level - 1) * PerLevelEffectMultiplier): 10 at level 5 with
	/// 0.1 gives 14, and level 1 leaves the value unchanged. Exponential scaling is value ^ (level
	/// * PerLevelEffectExponent): 4 at level 3 with 0.5 gives 8.
	/// </summary>
	public static float LevelledMultiply(float effectValue, SpellEffectDefinition definition, int casterLevel)
	{
		float levelMultiplier = CalculateLevelMultiplier(definition, casterLevel);
		float result = LevelledMultiply(effectValue, levelMultiplier, definition.IsUsingExponentialScaling);
		return result;
	}

	private static float LevelledMultiply( float effectValue, float multiplierValue, bool usingExponentialScaling )
    {
		float result;
		if( usingExponentialScaling )
		{
			result = Mathf.Pow(effectValue, multiplierValue);
		} 
		else 
		{
			result = effectValue * multiplierValue;
		}
        return result;
    }

	private static float CalculateLevelMultiplier(SpellEffectDefinition effectDefinition, int casterLevel)
	{
		float multiplier = 0.0f;
		if (effectDefinition.IsUsingExponentialScaling)
		{
			multiplier = (casterLevel) * effectDefinition.PerLevelEffectExponent;
		}
		else
		{
			float number = (casterLevel - 1);
			multiplier = 1.0f + (number * effectDefinition.PerLevelEffectMultiplier);
		}

		return multiplier;
	}

	/// <summary>
	/// 10 s at level 3 with PerLevelDurationMultiplier 0.25 gives 10 * 1.5 = 15 s. Level 1 returns
	/// the base duration.
	/// </summary>
	public static float LevelledDuration(SpellEffectDefinition effectDefinition, int casterLevel)
	{
		float levelMinus1 = (casterLevel - 1);
		float durationModifier = 1.0f + (levelMinus1 * effectDefinition.PerLevelDurationMultiplier);
		return effectDefinition.DurationSeconds * durationModifier;
	}

	/// <summary>
	/// Picks fresh targets and applies one tick. Ongoing effects are also registered on each
	/// target. Nuke, heal, knockback, gold and audit-timer parts run on every call against the
	/// trimmed targets.
	/// </summary>
	private void ApplyEffect(OngoingEffect ongoingEffect)
	{
		SpellVisualsManager spellVisualsManager = ManagerCollection.Get<SpellVisualsManager>();

		m_targeting.PickTargets(ongoingEffect);

		if (ongoingEffect.IsActuallyOngoing())
		{
			// Due to the way I applied the ongoingEffect.ActiveMultiplier i needed to move the 
			// effect if it was changing after being created.  We keep track of each ongoing effect
			// and when we need to adjust an effect value using an ongoing effect we cache the previously
			// calculated amount in ongoingEffect.ActiveMultiplier.  As its ongoing we can then just remove
			// the cached value and recalculate it using the latest characters level.  Recalulating the entire
			// level is a huge hassle and the fact this is the only case I have the effect would recalculate 
			//based on damage received or dealt I did not want to do.
			GoldProductionEffect.TryApplyEffect(ongoingEffect, this); 
			GoldProductionSpeedEffect.TryApplyEffect(ongoingEffect, this); 


			// If we are a continuous passive spell we must remove previous visuals and debuggs on any character that is no-longer a target.
			// The primary reason for this was Potion of Swiftness which will update its targeting based on room position if the target gets shuffeled.
			if (ongoingEffect.ContinuousPassive)
			{
				// This must run before Targets is overwritten, because it compares the previous
				// targets with the fresh picks.
				for (int i = 0; i < ongoingEffect.Targets.Count; ++i)
				{
					ISpellTarget countTarget =  ongoingEffect.Targets[i];

					if( !m_targeting.Contains(countTarget) )
					{
						countTarget.ClearOngoingEffect(ongoingEffect.Id);
						spellVisualsManager.EndVisualsForTarget(ongoingEffect, countTarget);
					}
				}
			}

			ongoingEffect.Targets.Clear();
			// Targets is copied before trimming, so it keeps targets that already hold this
			// effect.
			ongoingEffect.Targets.AddRange(m_targeting.AllTargets());

			// Remove any targets that do not have space for more stacks
			TrimTargets(ongoingEffect);

			for (int i=0; i < m_targeting.Count; ++i)
			{
				ISpellTarget countTarget =  m_targeting[i];
				// Visuals spawn only when the target accepted the effect.
				bool effectApplied = countTarget.AddOngoingEffect(ongoingEffect);
				if (effectApplied) 
				{		
					spellVisualsManager.SpawnSpellVisuals(ongoingEffect, countTarget, SpellVisualTriggers.ApplyEffect);
				}
			}
		}

		NukeEffect.TryApplyEffect(ongoingEffect, m_targeting);
		HealEffect.TryApplyEffect(ongoingEffect, m_targeting);
		KnockbackEffect.TryApplyEffect(ongoingEffect, m_targeting);

		GenerateGoldEffect.TryApplyEffect(ongoingEffect, m_targeting);
		ShortenAuditTimerEffect.TryApplyEffect(ongoingEffect, m_targeting);

		for (int i = 0; i < m_targeting.Count; ++i)
		{
			ISpellTarget countTarget =  m_targeting[i];
			ongoingEffect.Caster.OnSpellEffectApplied(ongoingEffect, countTarget);
		}

		// With no targets, the visual still spawns once with a null target.
		if (m_targeting.Count == 0)
		{
			spellVisualsManager.SpawnSpellVisuals(ongoingEffect, null, SpellVisualTriggers.ApplyEffect);
		}
	}

	// Sometimes people want to create a spell with no stacking but have it only go if the room is not ruined.
	// So we should not try to apply a spell to a target that has the effect if its targetting a multi room
	// zone.
	private void TrimTargets(OngoingEffect ongoingEffect)
	{
		for (int i = m_targeting.Count - 1; i >= 0; --i)
		{
			ISpellTarget countTarget = m_targeting[i];

			int stacking = m_spellDefinition.Stacking;
			int stackCount = this.StackCount(ongoingEffect.Definition, countTarget);
			
			// A target is dropped when it already holds this effect Id, or when its count for this
			// definition exceeds Stacking.
			if(countTarget.HasOngoingEffect(ongoingEffect.Id) || stackCount > stacking)
			{
				m_targeting.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Counts this owner's effects of the given definition that the target currently holds.
	/// </summary>
	public int StackCount(SpellEffectDefinition effect, ISpellTarget target)
	{
		int stackCount = 0;
		for (int i = 0; i < m_ongoingEffects.Count; ++i)
		{
			OngoingEffect countOngoingEffect = m_ongoingEffects[i];
			if (countOngoingEffect.Definition == effect && target.HasOngoingEffect(countOngoingEffect.Id))
			{
				stackCount++;
			}
		}
		return stackCount;
	}

	/// <summary>
	/// Counts every effect of the definition, regardless of target or location.
	/// </summary>
	public int GlobalMineStackCount(SpellEffectDefinition effect)
	{
		int stackCount = 0;
		for (int i = 0; i < m_ongoingEffects.Count; ++i)
		{
			OngoingEffect countOngoingEffect = m_ongoingEffects[i];
			if (countOngoingEffect.Definition == effect)
			{
				stackCount++;
			}
		}
		return stackCount;
	}
	
	public int EnvironmentMineStackCount(SpellEffectDefinition effect, int environmentIndex)
	{
		int stackCount = 0;
		for (int i = 0; i < m_ongoingEffects.Count; ++i)
		{
			OngoingEffect countOngoingEffect = m_ongoingEffects[i];
			if (countOngoingEffect.Definition == effect && countOngoingEffect.CastEnvironmentIndex == environmentIndex)
			{
				stackCount++;
			}
		}
		return stackCount;
	}
	
	/// <summary>
	/// Matches on where the effect was cast. For constant casts, UpdateTime keeps these indices
	/// following the caster.
	/// </summary>
	public int SpecificMineStackCount(SpellEffectDefinition effect, int environmentIndex, int roomIndex)
	{
		int stackCount = 0;
		for (int i = 0; i < m_ongoingEffects.Count; ++i)
		{
			OngoingEffect countOngoingEffect = m_ongoingEffects[i];
			if (countOngoingEffect.Definition == effect && countOngoingEffect.CastEnvironmentIndex == environmentIndex && countOngoingEffect.CastRoomIndex == roomIndex)
			{
				stackCount++;
			}
		}
		return stackCount;
	}
#endregion

	private ISpellCaster m_caster;
	private SpellDefinition m_spellDefinition;
	private SpellTargetingLogic m_targeting;
	private Spell m_owner;
}
