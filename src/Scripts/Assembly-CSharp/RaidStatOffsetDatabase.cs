/// <summary>
/// Holds rows that map dungeon power level thresholds to raid attacker level offsets, searched in
/// list order.
/// </summary>
public class RaidStatOffsetDatabase : SerializableDatabase<RaidStatOffsetDefinition>
{
	public RaidStatOffsetDatabase()
	{
	}

	public float RaidAttackerLevelMultiplier
	{
		get
		{
			// The multiplier comes from the first row only, and 0 is returned when no rows are
			// loaded.
			if (this.m_definitions == null || this.m_definitions.Count == 0)
			{
				return 0f;
			}
			return this.m_definitions[0].RaidAttackerLevelMultiplier;
		}
	}

	/// <summary>
	/// Returns the first row whose threshold is at least powerLevel, which assumes ascending
	/// thresholds. With thresholds 100 and 200, 150 picks the second row and 250 falls back to the
	/// last row. An empty list throws.
	/// </summary>
	public RaidStatOffsetDefinition GetOffsetForPowerLevel(float powerLevel)
	{
		for (int i = 0; i < this.m_definitions.Count; i++)
		{
			if (powerLevel <= (float)this.m_definitions[i].DungeonPowerLevelThreshold)
			{
				return this.m_definitions[i];
			}
		}
		return this.m_definitions[this.m_definitions.Count - 1];
	}

	public const string ResourcesDataFile = "Data/RaidStatOffsetDatabase";
}
