/// <summary>
/// Keys of the sound effects in the AudioDatabase. Values are stored in data and some are computed:
/// SceneList + room index is a room's ambient loop, 830 + CurrencyGeneratorRarity a trophy sound.
/// </summary>
public enum SFXAudioKey
{
    Invalid = -1,
    None = 0,

    // Interface
    UI_Button_Generic = 1,
    UI_Generic_PopupOpen = 2,
    UI_Button_BuyNewRoom = 3,
    UI_Button_RoomPurchase1X = 4,
    UI_Button_RoomPurchase10X = 5,
    UI_Button_RoomPurchase50X = 6,
    UI_Button_RoomPurchaseMAX = 7,
    UI_Button_Conjure = 8,
    UI_Button_ConjureConfirm = 9,
    TutorialPopup_Dismiss = 10,
    PSA_Announcement = 11,
    PSA_Chime = 12,

    // Monster selection
    MonsterSelectAssign = 100,
    MonsterSelectInfoPopup = 101,

    // Chests
    ChestFlow_SoftCurrency = 200,
    ChestFlow_PremiumCurrency = 201,
    ChestFlow_MonsterCard = 202,

    // Couriers
    Presents_Courier_Entrance = 300,
    Presents_Courier_IdleFlap = 301,
    Presents_Courier_ChestFall_Soft = 302,
    Presents_Courier_ChestFall_Premium = 303,
    Presents_Courier_ChestFall_IVI = 304,

    // Bonus wheel
    IVIWheel_SpinningWheelLoop = 400,
    IVIWheel_Times2 = 401,
    IVIWheel_Times3 = 402,
    IVIWheel_Times4 = 403,
    IVIWheel_Times6 = 404,
    IVIWheel_Times8 = 405,

    // Prestige
    Prestige_ScrollPopUp = 500,
    Prestige_CheckSlam = 501,
    Prestige_InsurancePayout = 502,

    // Raids
    Raid_Started = 600,
    RaidMatchUp = 601,
    RaidAIVictory = 602,
    RaidAIDefeat = 603,
    RaidCoinLoss = 604,
    RaidPVPKey = 605,
    RaidPVPPointNoKey = 606,
    RaidTournamentResults = 607,
    RaidPVPHub_LeftGoblin = 608,
    RaidPVPHub_RightGoblin = 609,
    RaidPVPHub_SwordAndPencilClash = 610,
    AttackHit_Tap = 611,

    // Spells
    Spell_PoisonRain = 700,

    // Room ambience: SceneList + room index (800..829)
    SceneList = 800
}
