namespace Clicker.Core
{
    /// <summary>
    /// The rarity a room reaches as its count rises; a location's trophy is the lowest rarity among its rooms.
    /// </summary>
    public enum CurrencyGeneratorRarity
    {
        Bronze,
        Silver,
        Gold,
        Platinum,

        Count
    }
}
