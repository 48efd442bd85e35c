/// <summary>
/// Which of the gathered targets a spell effect hits. Stored by number in the spell data.
/// </summary>
public enum SpellTargeting
{
    // The target that triggered the spell (the attacker, the attacked or the trap victim)
    Trigger = 0,
    // The caster itself
    Self = 1,
    // The traps in the target location
    Trap = 2,
    // The nearest target in front of the cast position
    Closest = 3,
    // One random target
    Random = 4,
    // Every target in the target location
    All = 5,
    AllExceptTrigger = 6,
    AllExceptSelf = 7,
}
