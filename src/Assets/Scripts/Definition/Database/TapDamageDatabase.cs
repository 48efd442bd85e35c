/// <summary>
/// A database of tap damage definitions, with its Resources data path.
/// </summary>
public class TapDamageDatabase : SerializableDatabase<TapDamageDefinition>
{
    public TapDamageDatabase() : base() { }

    public const string ResourcesDataFile = "Data/TapDamageDatabase";
}
