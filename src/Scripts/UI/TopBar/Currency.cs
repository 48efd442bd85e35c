/// <summary>
/// The player's currencies; the value indexes Profile's wallets and is stored in tutorial data.
/// </summary>
public enum Currency
{
    SoftCurrency = 0,
    PremiumCurrency = 1,
    PrestigeCurrency = 2,
    RaidKeyCurrency = 3,
    PoisonCurrency = 4
}
