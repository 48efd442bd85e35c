/// <summary>
/// Which characters a spell can target, from the caster's side.
/// </summary>
public enum SpellTargetType
{
    Enemies = 0,
    Allies = 1,
    AllCharacters = 2
}
