/// <summary>
/// The lines of the credits, in order.
/// </summary>
public class CreditsDatabase : SerializableDatabase<CreditsDefinition>
{
    public const string ResourcesDataFile = "Data/CreditsDatabase";
}
