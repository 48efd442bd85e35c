/// <summary>
/// Anything a spell effect can be applied to and the player can tap: raiders, defenders, traps (and the
/// projectiles flying between them, which nothing can hit).
/// </summary>
public interface ISpellTarget : ISpellLocation
{
    // Returns true when the damage killed the target
    bool Damage(DamageInfo damageInfo);

    void Heal(DamageInfo healInfo);

    void Knockback(float pushInRoomUnits);

    // Returns true when the effect was newly applied to this target
    bool AddOngoingEffect(OngoingEffect effect);

    bool HasOngoingEffect(ulong effectId);

    void ClearOngoingEffect(ulong effectId);

    // Whether taps (and so tap damage) can reach it now
    bool IsTargetable();

    // Tapped by the player: casts its on-tap spells
    void OnTap();
}
