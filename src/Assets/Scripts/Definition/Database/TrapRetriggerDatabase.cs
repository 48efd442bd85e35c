/// <summary>
/// A database of trap retrigger definitions, with its Resources data path.
/// </summary>
public class TrapRetriggerDatabase : SerializableDatabase<TrapRetriggerDefinition>
{
    public TrapRetriggerDatabase() : base()
    {
    }

    public const string ResourcesDataFile = "Data/TrapRetriggerDatabase";
}
