/// <summary>
/// Maps every location onto the current PvP defense location, and when that location changes, moves
/// each character and trap assignment from the other locations into the same room of the new one.
/// </summary>
public class LocalPvPDefenseSetup : PvPDefenseSetup
{
	private int m_storedIndex = -1;

	public LocalPvPDefenseSetup(CharacterCollection characterCollection, TrapCollection trapCollection, int locationCount, int roomCount)
		: base(characterCollection, trapCollection, locationCount, roomCount)
	{
	}

	protected override int ValidateLocationIndex(int locationIndex)
	{
		int pvPDefenseLocationIndex = EnvironmentManager.PvPDefenseLocationIndex;
		// The move runs once per change of location, not on every call.
		if (pvPDefenseLocationIndex != m_storedIndex)
		{
			m_storedIndex = pvPDefenseLocationIndex;
			for (int i = 0; i < m_locationCount; i++)
			{
				if (i == EnvironmentManager.PvPDefenseLocationIndex)
				{
					continue;
				}
				for (int j = 0; j < m_roomCount; j++)
				{
					if (!string.IsNullOrEmpty(m_characterAssignmentsByLocation[i][j].ID))
					{
						// A later location's assignment overwrites an earlier one for the same
						// room.
						m_characterAssignmentsByLocation[m_storedIndex][j].ID = m_characterAssignmentsByLocation[i][j].ID;
						m_characterAssignmentsByLocation[i][j].ID = string.Empty;
					}
					if (!string.IsNullOrEmpty(m_trapAssignmentsByLocation[i][j].ID))
					{
						m_trapAssignmentsByLocation[m_storedIndex][j].ID = m_trapAssignmentsByLocation[i][j].ID;
						m_trapAssignmentsByLocation[i][j].ID = string.Empty;
					}
				}
			}
		}
		// -1 still means no location.
		return (locationIndex != -1) ? pvPDefenseLocationIndex : (-1);
	}
}
