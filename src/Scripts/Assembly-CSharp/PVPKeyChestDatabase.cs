/// <summary>
/// Holds the PVP key chest definitions, loaded from Data/PVPKeyChestDatabase.
/// </summary>
public class PVPKeyChestDatabase : SerializableDatabase<PVPKeyChestDefinition>
{
	public PVPKeyChestDatabase()
	{
	}

	public const string ResourcesDataFile = "Data/PVPKeyChestDatabase";
}
