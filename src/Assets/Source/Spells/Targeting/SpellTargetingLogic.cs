/*
 * Chooses the targets for one application of a spell effect and keeps them in a list that callers
 * read by index, trim with RemoveAt, or take whole through AllTargets. PickTargets clears the
 * list, then either takes the trigger target or the caster directly, or works out which side the
 * caster is on, gathers raiders, defenders or traps from the scope named by the definition's
 * location, and finally narrows them by targeting mode. Every gather goes through AddTarget, so
 * null and dead candidates never enter the list.
 */
using System;
using System.Collections.Generic;

public sealed class SpellTargetingLogic
{
	public SpellTargetingLogic(ISpellCaster caster, SpellDefinition definition)
	{
		m_currentTargets = new List<ISpellTarget>();
		m_caster = caster;
		m_definition = definition;
	}
	
	public int Count
	{
		get { return m_currentTargets.Count; }
	}
	
	public ISpellTarget this[int i]
	{
		get { return m_currentTargets[i]; }
	}
	
	/// <summary>
	/// Indexes after the removed one shift down, so a caller removing while walking the list should
	/// walk it from the end.
	/// </summary>
	public void RemoveAt(int index)
	{
		m_currentTargets.RemoveAt(index);
	}
	
	/// <summary>
	/// Returns the internal list itself, so a later PickTargets or RemoveAt changes what any holder
	/// of it sees.
	/// </summary>
	public List<ISpellTarget> AllTargets()
	{
		return m_currentTargets;
	}
	
	public bool Contains(ISpellTarget target)
	{
		return m_currentTargets.Contains(target);
	}
	
	/// <summary>
	/// Gather methods pass candidates straight in and rely on this check to drop null or dead ones.
	/// </summary>
	private void AddTarget(ISpellTarget target)
	{
		if (target != null && target.IsAlive())
		{
			m_currentTargets.Add(target);
		}
	}

	/// <summary>
	/// AllCharacters makes both HitsEnemies and HitsAllies true, so both sides are gathered.
	/// </summary>
	private bool HitsEnemies()
	{
		return ((m_definition.TargetType == SpellTargetType.Enemies) || (m_definition.TargetType == SpellTargetType.AllCharacters));
	}

	private bool HitsAllies()
	{
		return ((m_definition.TargetType == SpellTargetType.Allies) || (m_definition.TargetType == SpellTargetType.AllCharacters));	
	}
	
	// Note: I initially had this work by looping over all potential targets
	// within the targeting location area and testing if the target has an ongoing
	// effect that cares about that target.  However, this is more expensive
	// so now it has a specific story for each area.
	public void PickTargets(OngoingEffect forEffect)
	{
		// Clearing first means an early return below still leaves no target from the previous
		// application.
		m_currentTargets.Clear();
		
		DefenseSetupType setupType = ManagerCollection.Get<DefenseSetupManager>().SetupType;

		// The trigger is the simplest case.
		if (m_definition.Targeting == SpellTargeting.Trigger)
		{
			// Trigger mode takes only the effect's initial target, with no side, location or
			// targeting filter applied.
			AddTarget(forEffect.InitialTarget);	
			return;
		}

		if (m_definition.Targeting == SpellTargeting.Self)
		{
			// not supported by traps or artifacts, but also not a problem because it
			// doesn't gather roles and artifacts are not ISpellTarget
			ISpellTarget caster = m_caster as ISpellTarget;
			// A caster that is not an ISpellTarget casts to null here, which AddTarget drops,
			// leaving the list empty.
			AddTarget(caster);
			return;
		}

		int castEnvironmentIndex = forEffect.CastEnvironmentIndex;
		int castRoomIndex = forEffect.CastRoomIndex;
		float castPosition = forEffect.CastPosition;
		// A negative cast position falls back to the caster's current room position; it is used
		// only by the Closest filter.
		if ( castPosition < 0 )
		{
			castPosition = m_caster.RoomPosition;
		}

		// Defenders, traps and AutoTapCaster are on the defending side; an artifact's side depends
		// on its owner and the current setup type.
		bool isCasterADefender = m_caster is Defender || m_caster is Trap || m_caster is AutoTapCaster;
		if (m_caster is Artifact)
		{
			Artifact artifact = m_caster as Artifact;
			// A player-owned artifact defends only during OwnAuditDefense and any other artifact
			// only during OpponentPvPDefense; in every other setup it counts as attacking.
			if (artifact.IsOwnedByPlayer)
			{
				isCasterADefender = setupType == DefenseSetupType.OwnAuditDefense;
			}
			else
			{
				isCasterADefender = setupType == DefenseSetupType.OpponentPvPDefense;
			}
		}

		// An attacking caster with PlayersDungeon, or a defending one with EnemyDungeon, returns
		// with an empty list.
		if (!isCasterADefender && (m_definition.TargetLocation == SpellTargetLocation.PlayersDungeon))
		{
			// This is a power-up, no targets
			return;
		}
		if( isCasterADefender && (m_definition.TargetLocation == SpellTargetLocation.EnemyDungeon))
		{
			// This is a power-up, no targets
			return;
		}

		// Enemies and allies map to raiders or defenders by side: a defender with TargetType
		// Enemies gathers raiders, an attacker with Enemies gathers defenders.
		bool gatherRaiders = (isCasterADefender)? HitsEnemies() : HitsAllies();
		bool gatherDefenders = (isCasterADefender)? HitsAllies() : HitsEnemies();
		bool gatherTraps = false;

		// Trap targeting replaces character gathering, collecting only traps on the side that
		// HitsAllies or HitsEnemies picks for this caster.
		if (m_definition.Targeting == SpellTargeting.Trap)
		{
			gatherRaiders = false;
			gatherDefenders = false;
			gatherTraps = (isCasterADefender)? HitsAllies() : HitsEnemies();
		}

		switch (m_definition.TargetLocation)
		{
			// All three locations gather across the whole game; the side that does not match was
			// already turned away above.
			case SpellTargetLocation.Global:
			case SpellTargetLocation.EnemyDungeon:
			case SpellTargetLocation.PlayersDungeon:
				if (gatherRaiders) GatherGlobalRaiders();
				if (gatherDefenders) GatherGlobalDefenders();
				if (gatherTraps) GatherGlobalTraps();
				break;
			case SpellTargetLocation.Location:
			{
				if (gatherRaiders) GatherEnvironmentRaiders(castEnvironmentIndex);
				if (gatherDefenders) GatherEnvironmentDefenders(castEnvironmentIndex);
				if (gatherTraps) GatherEnvironmentTraps(castEnvironmentIndex);
			} break;
			case SpellTargetLocation.Room:
			{
				if (gatherRaiders) GatherRoomRaiders(castEnvironmentIndex, castRoomIndex);
				if (gatherDefenders) GatherRoomDefenders(castEnvironmentIndex, castRoomIndex);
				if (gatherTraps) GatherRoomTraps(castEnvironmentIndex, castRoomIndex);
			} break;
			// TrapZone has no defender gather, so a spell of this location aimed at defenders ends
			// up with no targets.
			case SpellTargetLocation.TrapZone:
			{
				if (gatherRaiders) GatherTrapZoneRaiders(m_caster, castEnvironmentIndex, castRoomIndex);
				if (gatherTraps) GatherRoomTraps(castEnvironmentIndex, castRoomIndex);
			} break;
		}

		// Facing is -1 for defending casters and 1 for attacking ones, and filtering runs only
		// when something was gathered.
		if (m_currentTargets.Count > 0)
		{
			float facing = (isCasterADefender)? -1 : 1;
			FilterOnTargetingType(m_definition.Targeting, forEffect, facing, castPosition);
		}
	}

	/// <summary>
	/// Uses the current raid rather than one per environment, adding every alive raider while it is
	/// active.
	/// </summary>
	private void GatherGlobalRaiders()
	{
		RaidManager raidManager = ManagerCollection.Get<RaidManager>();
		Raid raid = raidManager.GetCurrentRaid();
    	if (RaidManager.IsActive(raid))
		{
			List<Raider> raiders = raid.RaidingParty.AliveRaiders;
			for (int i = 0; i < raiders.Count; ++i)
			{
				ISpellTarget countRaider = raiders[i];
				AddTarget(countRaider);
			}
		}
	}

	private void GatherGlobalDefenders()
	{
		DefenseSetup currentSetup = ManagerCollection.Get<DefenseSetupManager>().GetCurrentDefenseSetup();
		List<ISpellTarget> defenders = currentSetup.GetCharacterSpellTargets();
		for (int i = 0; i < defenders.Count; ++i)
		{
			ISpellTarget countDefender = defenders[i];
			AddTarget(countDefender);
		}
	}
	
	private void GatherGlobalTraps()
	{
		DefenseSetup currentSetup = ManagerCollection.Get<DefenseSetupManager>().GetCurrentDefenseSetup();
		List<ISpellTarget> traps = currentSetup.GetTrapSpellTargets();
		for (int i = 0; i < traps.Count; ++i)
		{
			ISpellTarget countTrap = traps[i];
			AddTarget(countTrap);
		}
	}

	private void GatherEnvironmentRaiders(int environmentIndex)
	{
		Raid raid = ManagerCollection.Get<RaidManager>().GetRaidInEnvironment(environmentIndex);
		// Gathers only when the environment's raid is active and has a raiding party.
		if (RaidManager.IsActive(raid) && raid.RaidingParty != null)
		{
			List<Raider> raiders = raid.RaidingParty.AliveRaiders;
			for (int i = 0; i < raiders.Count; ++i)
			{
				ISpellTarget countRaider = raiders[i];
				AddTarget(countRaider);
			}
		}
	}
	
	private void GatherEnvironmentDefenders(int environmentIndex)
	{
		DefenseSetup currentSetup = ManagerCollection.Get<DefenseSetupManager>().GetCurrentDefenseSetup();
		List<ISpellTarget> defenders = currentSetup.GetCharacterSpellTargets();
		for (int i = 0; i < defenders.Count; ++i)
		{
			ISpellTarget countDefender = defenders[i];
			// Defenders are matched by environment alone, with no room check.
			if (countDefender.EnvironmentIndex == environmentIndex)
			{
				AddTarget(countDefender);
			}
		}
	}

	private void GatherEnvironmentTraps(int environmentIndex)
	{
		DefenseSetup currentSetup = ManagerCollection.Get<DefenseSetupManager>().GetCurrentDefenseSetup();
		List<ISpellTarget> traps = currentSetup.GetTrapSpellTargets();
		for (int i = 0; i < traps.Count; ++i)
		{
			ISpellTarget countTrap = traps[i];
			if (countTrap.EnvironmentIndex == environmentIndex)
			{
				AddTarget(countTrap);
			}
		}
	}
	
	private void GatherRoomRaiders(int environmentIndex, int roomIndex)
	{
		Raid raid = ManagerCollection.Get<RaidManager>().GetRaidInEnvironment(environmentIndex);
		if (RaidManager.IsActive(raid) && raid.RaidingParty != null)
		{
			List<Raider> raiders = raid.RaidingParty.AliveRaiders;
			for (int i = 0; i < raiders.Count; ++i)
			{
				ISpellTarget countRaider = raiders[i];
				// The raid is already the one for this environment, so raiders are matched by room
				// index alone.
				if (countRaider.RoomIndex == roomIndex)
				{
					AddTarget(countRaider);
				}
			}
		}
	}
	
	private void GatherRoomDefenders(int environmentIndex, int roomIndex)
	{
		DefenseSetup currentSetup = ManagerCollection.Get<DefenseSetupManager>().GetCurrentDefenseSetup();
		List<ISpellTarget> defenders = currentSetup.GetCharacterSpellTargets();
		for (int i = 0; i < defenders.Count; ++i)
		{
			ISpellTarget countDefender = defenders[i];
			if (countDefender.EnvironmentIndex == environmentIndex && countDefender.RoomIndex == roomIndex)
			{
				AddTarget(countDefender);
			}
		}
	}
	
	private void GatherRoomTraps(int environmentIndex, int roomIndex)
	{
		DefenseSetup currentSetup = ManagerCollection.Get<DefenseSetupManager>().GetCurrentDefenseSetup();
		List<ISpellTarget> traps = currentSetup.GetTrapSpellTargets();
		for (int i = 0; i < traps.Count; ++i)
		{
			ISpellTarget countTrap = traps[i];
			if (countTrap.EnvironmentIndex == environmentIndex && countTrap.RoomIndex == roomIndex)
			{
				AddTarget(countTrap);
			}
		}
	}
	
	private void GatherTrapZoneRaiders(ISpellCaster caster, int environmentIndex, int roomIndex)
	{
		// Uses the caster when it is a trap, otherwise the trap assigned to this environment and
		// room, and gathers nothing if neither exists.
		Trap trap = caster as Trap;
		if (trap == null) 
		{
			// fallback to getting the trap, but this is a hack.
			DefenseSetup currentSetup = ManagerCollection.Get<DefenseSetupManager>().GetCurrentDefenseSetup();
			trap = currentSetup.GetAssignedTrap(environmentIndex, roomIndex);
		}
		if (trap == null) 
		{
			return;
		}

		// The zone is the trap's position plus its visuals' offsets: a trap at 10 with min -2 and
		// max 3 takes raiders in its room above 8 and up to 13 inclusive.
		float minimumRoomPosition = trap.RoomPosition + trap.Visuals.TrapZoneMin;
		float maximumRoomPosition = trap.RoomPosition + trap.Visuals.TrapZoneMax;
		Raid raid = ManagerCollection.Get<RaidManager>().GetRaidInEnvironment(environmentIndex);
		if (RaidManager.IsActive(raid) && raid.RaidingParty != null)
		{
			List<Raider> raiders = raid.RaidingParty.AliveRaiders;
			for (int i = 0; i < raiders.Count; ++i)
			{
				ISpellTarget countRaider = raiders[i];
				if (countRaider.RoomIndex == roomIndex && countRaider.RoomPosition > minimumRoomPosition && countRaider.RoomPosition <= maximumRoomPosition)
				{
					AddTarget(countRaider);
				}
			}
		}
	}
	
	private void FilterOnTargetingType(SpellTargeting targeting, OngoingEffect effect, float facing, float castPosition)
	{
		// Closest and Random keep at most one target, AllExceptTrigger and AllExceptSelf drop one,
		// and any other mode leaves the gathered list as it is.
		int defaultToTargetCount = 1;
		switch (targeting)
		{
			case SpellTargeting.Closest:
			{
				// The predicate gets -facing, so for a defender (facing -1) targets with
				// RoomPosition above castPosition are removed, for an attacker those below it;
				// targets exactly at castPosition stay.
				TargetInFront.CachedInstance.ReferencePoint = castPosition;
				TargetInFront.CachedInstance.Facing = -facing;
				m_currentTargets.RemoveAll(TargetInFront.CachedInstance.Predicate);

				if (m_currentTargets.Count > 0)
				{
					CloserComparer.CachedInstance.ReferencePoint = castPosition;
					// Sorts nearest first by absolute distance from the cast position; RemoveRange
					// then keeps only the first, so of targets 0.5 and 2 away the 0.5 one
					// survives.
					m_currentTargets.Sort(CloserComparer.CachedInstance);

					defaultToTargetCount = UnityEngine.Mathf.Min(defaultToTargetCount, m_currentTargets.Count);
					m_currentTargets.RemoveRange(defaultToTargetCount, m_currentTargets.Count - defaultToTargetCount);
				}
			} break;

			case SpellTargeting.Random:
				m_currentTargets.Shuffle();
				// After the shuffle only the first element is kept; an empty list clamps the count
				// to 0 and stays empty.
				defaultToTargetCount = UnityEngine.Mathf.Min(defaultToTargetCount, m_currentTargets.Count);
				m_currentTargets.RemoveRange(defaultToTargetCount, m_currentTargets.Count - defaultToTargetCount);
				break;
            case SpellTargeting.AllExceptTrigger:
                // Remove deletes only the first match and does nothing when the initial target was
                // never gathered.
                m_currentTargets.Remove(effect.InitialTarget);                
                break;
			case SpellTargeting.AllExceptSelf:
				ISpellTarget caster = effect.Caster as ISpellTarget;
				// A caster that is not an ISpellTarget casts to null, which no gathered target
				// equals, so nothing is removed.
				m_currentTargets.Remove(caster);
				break;
		}
	}
	
	private List<ISpellTarget> m_currentTargets;
	
	private ISpellCaster m_caster;
	private SpellDefinition m_definition;
}
