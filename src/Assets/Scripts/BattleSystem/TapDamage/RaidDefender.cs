using UnityEngine;

/// <summary>
/// The on-screen side of a defender in a room during a raid: its visual under the room's defender locator,
/// the damage numbers it takes and its sounds (poked by taps in the player's own dungeon).
/// </summary>
public sealed class RaidDefender : RaidCharacter
{
    public void Initialise(Defender defender)
    {
        ClearCallbacks();

        m_character = defender;

        InitialiseVisualsFromDefinition(defender.Definition.ID, SpawnFacingDirection.Right, CharacterType.Character);
        InitialiseCallbacks();
    }

    private void OnDestroy()
    {
        ClearCallbacks();
    }

    protected override void OnHurt(DamageInfo damageInfo)
    {
        base.OnHurt(damageInfo);
        if (ShouldShow(EnvironmentManager.CurrentEnvironmentIndex))
        {
            DisplayDamageNumbers(damageInfo);
        }
    }
}
