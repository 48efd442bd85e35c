/// <summary>
/// The dungeon environments (locations) by index, as the AudioManager's environment sounds name them.
/// </summary>
public enum EnvironmentIndex
{
    Dungeon = 0,
    Caverns = 1
}
