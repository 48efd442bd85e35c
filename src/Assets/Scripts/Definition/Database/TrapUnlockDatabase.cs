/// <summary>
/// defines where traps unlock and their weights.
/// </summary>
public class TrapUnlockDatabase : SerializableDatabase<TrapUnlockDefinition>
{
    /// <summary>
    /// initialize a new empty database.
    /// </summary>
    public TrapUnlockDatabase() : base() { }

    /// <summary>
    /// Resources.Load path of the serialied data file
    /// </summary>
    public const string ResourcesDataFile = "Data/TrapUnlockDatabase";
}
