/// <summary>
/// Holds the PVP raid bot definitions, loaded from Data/PVPRaidBotDatabase.
/// </summary>
public class PVPRaidBotDatabase : SerializableDatabase<PVPRaidBotDefinition>
{
	public PVPRaidBotDatabase()
	{
	}

	public const string ResourcesDataFile = "Data/PVPRaidBotDatabase";
}
