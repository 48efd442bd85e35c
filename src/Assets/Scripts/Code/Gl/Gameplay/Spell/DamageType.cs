/// <summary>
/// Where a DamageInfo's damage (or healing) comes from.
/// </summary>
public enum DamageType
{
    None = 0,
    Tap = 1,
    TapBuffed = 2,
    Raider = 3,
    Spell = 4,
    Heal = 5
}
