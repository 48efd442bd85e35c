/*
 * Sends every location index used by assignment reads and writes through ValidateLocationIndex,
 * which subclasses override to map locations onto the single PvP defense location; the base
 * version returns the index unchanged.
 */
using System.Collections.Generic;

public abstract class PvPDefenseSetup : DefenseSetup
{
	public PvPDefenseSetup(CharacterCollection characterCollection, TrapCollection trapCollection, int locationCount, int roomCount)
		: base(characterCollection, trapCollection, locationCount, roomCount)
	{
	}

	protected virtual int ValidateLocationIndex(int locationIndex)
	{
		return locationIndex;
	}

	public override void AssignCharacter(Defender defender, int locationIndex, int roomIndex)
	{
		locationIndex = ValidateLocationIndex(locationIndex);
		base.AssignCharacter(defender, locationIndex, roomIndex);
	}

	public override void AssignTrap(Trap trap, int locationIndex, int roomIndex)
	{
		locationIndex = ValidateLocationIndex(locationIndex);
		base.AssignTrap(trap, locationIndex, roomIndex);
	}

	protected override bool FindAssignment(string id, List<List<Assignment>> assignments, out int location, out int room)
	{
		bool result = base.FindAssignment(id, assignments, out location, out room);
		// A found assignment is reported at its mapped location.
		location = ValidateLocationIndex(location);
		return result;
	}

	protected override string GetAssignedID(List<List<Assignment>> assignments, int location, int room)
	{
		int validatedLocation = ValidateLocationIndex(location);
		// Reads succeed only for a location that maps to itself; any other location reports no
		// assignment.
		if (location == validatedLocation)
		{
			return base.GetAssignedID(assignments, validatedLocation, room);
		}
		return string.Empty;
	}

	protected override void SetAssignedID(List<List<Assignment>> assignments, int location, int room, string value)
	{
		// Writes land in the mapped location.
		location = ValidateLocationIndex(location);
		base.SetAssignedID(assignments, location, room, value);
	}
}
