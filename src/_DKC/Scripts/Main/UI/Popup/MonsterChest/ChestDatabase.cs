/// <summary>
/// The chests (ChestDefinition), by ID.
/// </summary>
public class ChestDatabase : SerializableDatabase<ChestDefinition>
{
    public const string ResourcesDataFile = "Data/ChestDatabase";
}
