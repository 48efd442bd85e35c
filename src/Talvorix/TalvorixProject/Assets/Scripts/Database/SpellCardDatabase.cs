/// <summary>
/// Database of SpellCardDefinition entries; ResourcesDataFile holds its data path.
/// </summary>
public class SpellCardDatabase : SerializableDatabase<SpellCardDefinition>
{
	public const string ResourcesDataFile = "Data/SpellCardDatabase";
}
