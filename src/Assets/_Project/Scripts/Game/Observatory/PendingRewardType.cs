/// <summary>
/// What one PendingReward from a chest is, for the chest open summary.
/// </summary>
public enum PendingRewardType
{
    SoftCurrency = 0,
    PremiumCurrency = 1,
    PrestigeCurrency = 2,
    RaidKeyCurrency = 3,
    PoisonCurrency = 4,
    NewCharacter = 5,
    DuplicateCharacter = 6,
    NewTrap = 7,
    DuplicateTrap = 8,
    NewSpellCard = 9,
    DuplicateSpellCard = 10
}
