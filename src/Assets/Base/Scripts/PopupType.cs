/// <summary>
/// Every popup and section that SceneTransitionManager can show; its popup list maps each one to a scene.
/// Values are stored in tutorial data (CurrentPopup condition), so keep them stable.
/// </summary>
public enum PopupType
{
    None = 0,

    // Sections
    Store = 1,
    PvPHub = 2,
    Prestige = 3,
    Settings = 4,
    Mission = 5,
    DailyRewards = 6,
    DefenderSelect = 7,

    // Popups
    ArtifactConjured = 20,
    ChestInfo = 21,
    ChestSummary = 22,
    CloudConflict = 23,
    CollectableInfo = 24,
    CourierIVI = 25,
    Credits = 26,
    Debug = 27,
    EnableNotifications = 28,
    EnergyBonus = 29,
    EnergyPurchase = 30,
    ErrorMessage = 31,
    ExitConfirmation = 32,
    GemsToGold = 33,
    LanguageSelection = 34,
    LimitedTimeEvent = 35,
    LimitedTimeOffer = 36,
    NotEnoughGems = 37,
    NotEnoughRaidKeys = 38,
    OfferwallLoadingPopup = 39,
    PlayServices = 40,
    PlayerLeveledUp = 41,
    PVPNameEntry = 42,
    PvPAttackResults = 43,
    PvPBattlePause = 44,
    PvPConflict = 45,
    PvPDefenseResults = 46,
    PvPMatchmaking = 47,
    PvPTournamentResults = 48,
    RaidSummary = 49,
    RateGame = 50,
    SocialShare = 51,
    SuperCharger = 52,
    ThankYou = 53,
    WelcomeBackMessage = 54,
    MonthlyCardUpsell = 55
}
