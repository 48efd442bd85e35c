/// <summary>
/// Whether an area of the game (store, PvP, wheel...) has been opened to the player yet, and the badge its button shows.
/// </summary>
public interface IGameAreaState
{
    GameAreas GameArea { get; }

    bool IsAvailable { get; }

    BadgeTypes Badge { get; }

    int BadgeCount { get; }
}
