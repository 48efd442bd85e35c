/// <summary>
/// A database of trap charge definitions, with its Resources data path.
/// </summary>
public class TrapChargeDatabase : SerializableDatabase<TrapChargeDefinition>
{
    public TrapChargeDatabase() : base()
    {
    }

    public const string ResourcesDataFile = "Data/TrapChargeDatabase";
}
