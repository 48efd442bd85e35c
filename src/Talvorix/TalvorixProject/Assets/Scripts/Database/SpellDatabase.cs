/// <summary>
/// Database of SpellDefinition entries; ResourcesDataFile holds its data path.
/// </summary>
public class SpellDatabase : SerializableDatabase<SpellDefinition>
{
	public const string ResourcesDataFile = "Data/SpellDatabase";
}
