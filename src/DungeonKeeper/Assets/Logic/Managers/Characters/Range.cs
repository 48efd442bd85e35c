/// <summary>
/// A character's attack range band; raiders stand in rows by band.
/// </summary>
public enum Range
{
    Melee = 0,
    Midrange = 1,
    Ranged = 2
}
