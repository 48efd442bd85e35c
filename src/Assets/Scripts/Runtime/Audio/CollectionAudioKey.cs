/// <summary>
/// The kinds of sound a collectable (monster, trap, spell card) has in the CollectionAudioDatabase.
/// </summary>
public enum CollectionAudioKey
{
    None = 0,
    Poke = 1,
    Attack = 2,
    SpecialAttack = 3,
    Hit = 4
}
