/// <summary>
/// Holds the per-tier defense level offsets, loaded from Data/PVPDefenseLevelOffsetDatabase.
/// </summary>
public class PVPDefenseLevelOffsetDatabase : SerializableDatabase<PVPDefenseLevelOffsetDefinition>
{
	public PVPDefenseLevelOffsetDatabase()
	{
	}

	public const string ResourcesDataFile = "Data/PVPDefenseLevelOffsetDatabase";
}
