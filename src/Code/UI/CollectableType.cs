/// <summary>
/// What a reward mostly holds, for picking the icon shown for it.
/// </summary>
public enum CollectableType
{
    Unknown = 0,
    Monster = 1,
    Trap = 2,
    SpellCard = 3,
    PremiumCurrency = 4,
    RaidKeyCurrency = 5,
    CashCurrency = 6,
    MonsterMetal = 7
}
