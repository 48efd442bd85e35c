/// <summary>
/// The kind of a leaderboard entry's player: None for a real player, else a bot's difficulty (ordered).
/// The app server sends it by name ("None", "Easy", "Medium", "Hard").
/// </summary>
public enum BotType
{
    None = 0,
    Easy = 1,
    Medium = 2,
    Hard = 3
}
