/// <summary>
/// A database of spell effect definitions, with its Resources data path.
/// </summary>
public class SpellEffectDatabase : SerializableDatabase<SpellEffectDefinition>
{
    public SpellEffectDatabase() : base()
    {
    }

    public const string ResourcesDataFile = "Data/SpellEffectDatabase";
}
