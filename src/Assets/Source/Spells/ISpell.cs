using MelriLor.Core.Storage;

/// <summary>
/// A spell owned by a caster: cast by its trigger, keeping its cooldown and ongoing effects.
/// </summary>
public interface ISpell
{
    SpellDefinition Definition { get; }

    // Triggers
    void WhenDamageReceived();
    void WhenDied();
    void WhenHealed();
    void OnAttack(ISpellTarget target);
    void WhenAttacked(ISpellTarget byTarget);
    void OnKilledEnemy();
    void OnTapDamage();
    void OnTrap(ISpellTarget target);
    void OnTap();
    void OnTimer();
    void PlayerCast();
    void Recast();

    bool HasOngoingEffects();
    double EffectsTimeRemaining();
    void EnterCooldown();
    void AddTime(double deltaTime);
    void UpdateTime(double deltaTime);
    void StopAllEffects();
    void RecalculateLevelMultipliers();

    bool CanSaveProfile();
    void SaveProfile(DictionaryValue profileData);
    void LoadProfile(DictionaryValue profileData);
}
