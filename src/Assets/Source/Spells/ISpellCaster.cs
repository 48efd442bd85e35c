/// <summary>
/// Anything that owns and casts spells: characters, traps, relics and the other non character casters.
/// </summary>
public interface ISpellCaster : ISpellLocation
{
    Teams Team { get; }

    int Level { get; }

    int MaxHealth { get; }

    bool IsAllowedToCastSpells();

    bool ShouldAutoCastCastableSpells();

    void OnSpellCast(ISpell spell);

    void OnSpellEffectApplied(OngoingEffect effect, ISpellTarget target);

    int GenerateRandomUnmodifiedAttackDamage();

    float ModifyAttackDamage(float baseDamage);

    int DetermineMinDamage();
}
