/// <summary>
/// Holds the PVP chest definitions, loaded from the Data/PVPChestDatabase resource path.
/// </summary>
public class PVPChestDatabase : SerializableDatabase<PVPChestDefinition>
{
	public PVPChestDatabase()
	{
	}

	public const string ResourcesDataFile = "Data/PVPChestDatabase";
}
