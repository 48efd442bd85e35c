/// <summary>
/// An environment (dungeon location) that raiders walk through: a location of the player's dungeon or an opponent's.
/// </summary>
public interface IRaidEnvironment
{
    int Index { get; }

    // Index 0 is the first room
    bool FloorIsUnlocked(int roomIndex);
}
