/// <summary>
/// A card of the player's collection (defender, trap, spell card): unlocked, owned, levelled up with duplicates,
/// and picked from chests by weight.
/// </summary>
public interface ICollectable : IDataBasedUnit
{
    Rarity Rarity { get; }

    // 0 while not owned
    int Level { get; }

    bool IsOwned { get; }

    // Not yet seen in the collection
    bool IsNew { get; }

    // Can be found in chests
    bool IsUnlocked { get; }

    bool IsLimitedEdition { get; }

    // Chance weight in chests once owned
    int Weight { get; }

    // Chance weight in chests while not owned
    int FirstTimeWeight { get; }

    int CalculateTotalDuplicatesAcquired();

    // Owned, below its top level, with the copies its next level needs
    bool IsReadyToLevel { get; }

    // Levels up once, spending the copies its next level needs
    bool LevelUp();
}
