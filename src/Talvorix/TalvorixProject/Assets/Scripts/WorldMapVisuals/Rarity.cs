/// <summary>
/// Rarity of a collectable (monster, trap, spell card); None for a reward that names its collectable.
/// </summary>
public enum Rarity
{
    None = 0,
    Common = 1,
    Rare = 2,
    Epic = 3
}
