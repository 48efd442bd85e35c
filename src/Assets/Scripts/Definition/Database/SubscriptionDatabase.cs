using UnityEngine;
/// <summary>
/// defines the subscriptions available.
/// </summary>
[CreateAssetMenu(fileName = "SubscriptionDatabase", menuName = "DKC/Database/SubscriptionDatabase")]
public class SubscriptionDatabase : SerializableDatabase<SubscriptionDefinition>
{
    /// <summary>
    /// Resources.Load path of the serialied data file
    /// </summary>
    public const string ResourcesDataFile = "Data/SubscriptionDatabase";

    /// <summary>
    /// initialize a new empty database.
    /// </summary>
    public SubscriptionDatabase() : base() { }
}
