/// <summary>
/// Parts of the game that unlock as the player progresses (GameAreaManager); tutorial data unlocks them by value.
/// </summary>
public enum GameAreas : short
{
    IAPStore = 0,
    Inbox = 1,
    DailyLogin = 2,
    MonsterCollection = 3,
    PvERaids = 4,
    PvPRaids = 5,
    RaidedMessages = 6,
    BasicPresents = 7,
    IVIPresents = 8,
    IVIWheel = 9,
    Multibuy = 10,
    MusicOnBoot = 11
}
