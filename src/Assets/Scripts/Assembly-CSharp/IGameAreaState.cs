/// <summary>
/// Whether an area of the game (store, PvP, wheel...) has been opened to the player yet.
/// </summary>
public interface IGameAreaState
{
    GameAreas GameArea { get; }

    bool IsAvailable { get; }
}
