/// <summary>
/// A database of trap definitions, with its Resources data path constant.
/// </summary>
public class TrapDatabase : SerializableDatabase<TrapDefinition>
{
    public TrapDatabase() : base()
    {
    }

    public const string ResourcesDataFile = "Data/TrapDatabase";
}
