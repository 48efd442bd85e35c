/// <summary>
/// Holds the reward definitions, loaded from the Data/RewardDatabase resource path.
/// </summary>
public class RewardDatabase : SerializableDatabase<RewardDefinition>
{
	public RewardDatabase()
	{
	}

	public const string ResourcesDataFile = "Data/RewardDatabase";
}
