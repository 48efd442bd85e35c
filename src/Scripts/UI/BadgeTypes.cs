/// <summary>
/// The badge a BadgeUI shows: none, "New!", "!", a number, or the special badge.
/// </summary>
public enum BadgeTypes
{
    None = 0,
    New = 1,
    Exclaimation = 2,
    Count = 3,
    Special = 4
}
