/// <summary>
/// The rarity tier of a location (LocationRarityDefinition); the data's multiplier doubles at each tier.
/// </summary>
public enum MineType
{
    Bronze = 0,
    Silver = 1,
    Gold = 2,
    Platinum = 3
}
