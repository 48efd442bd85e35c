/// <summary>
/// What makes a spell cast. Values are stored in the spell data (traps cast OnTrap, spell cards are
/// Castable, passive spells are Constant).
/// </summary>
public enum SpellCastTrigger
{
    WhenDamaged = 0,
    OnDeath = 1,
    WhenHealed = 2,
    OnAttack = 3,
    WhenAttacked = 4,
    OnKill = 5,
    OnTapDamage = 6,
    Castable = 7,
    OnTrap = 8,
    OnTap = 9,
    Constant = 10
}
