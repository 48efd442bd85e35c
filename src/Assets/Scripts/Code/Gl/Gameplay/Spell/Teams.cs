/// <summary>
/// The side a spell caster is on. Ally and Nemesis (artifacts) are the player's and the enemy's side.
/// </summary>
public enum Teams
{
    Player = 0,
    Enemy = 1,
    Ally = Player,
    Nemesis = Enemy
}
