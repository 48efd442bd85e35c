/// <summary>
/// The moments of a spell's life that spawn its visuals (SpellVisualsManager.SpawnSpellVisuals).
/// </summary>
public enum SpellVisualTriggers
{
    Invalid = -1,
    BeginEffect_Caster = 0,
    BeginEffect_Target = 1,
    ApplyEffect = 2,
    Nuke = 3,
    Heal = 4,
    Knockback = 5,
    GoldGain = 6,
    GoldProductionBoost = 7,
    GoldSpeedBoost = 8
}
