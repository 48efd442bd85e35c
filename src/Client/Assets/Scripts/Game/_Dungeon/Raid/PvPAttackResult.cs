using Clicker.Core;
using UnityEngine;

/// <summary>
/// Outcome of a raid the local player launched, converted into the two rows of the summary screen.
/// </summary>
public sealed class PvPAttackResult
{
    // defender
    public string DefenderPlayerName;
    public string DefenderMonsterID;
    public int DefenderPowerLevel;
    public bool DefenderSubscribed;

    // attacker
    public string AttackerMonsterID;
    public int AttackerPowerLevel;

    // data that is the same
    public int Location;
    public int AttackScore;

    // data
    public int AttackerCasualties;
    public int DefenderCasualties;
    public int TotalAttackers;
    public int TotalDefenders;

    /// <summary> Used to assign values directly off the back of the server request </summary>
    /// <param name="defender"> Defender data </param>
    public void SetValuesFromDefender(LeaderboardEntry defender)
    {
        DefenderPlayerName = defender.@alias != null ? defender.@alias : string.Empty;

        // monster team of the player that defended
        DefenderMonsterID = string.Empty;
        // Only the first monster of the defender's team is used. Any missing link leaves the ID
        // empty, and GetPlayerResults then uses the local monster instead.
        if (defender.u != null && defender.u.mon != null && defender.u.mon.Count > 0 && defender.u.mon[0] != null)
            DefenderMonsterID = defender.u.mon[0].id;

        DefenderSubscribed = defender.IsSubscriber;
    }

    /// <summary> Populates and properly assigns everything that we would need for a raid summary screen </summary>
    /// <param name="local"> The local player (attacker) </param>
    /// <param name="remote"> The remote player (defender) </param>
    public void GetPlayerResults(out PVPResultPlayerPopulator.Result local, out PVPResultPlayerPopulator.Result remote)
    {
        local = new PVPResultPlayerPopulator.Result();
        remote = new PVPResultPlayerPopulator.Result();

        local.IsLocal = true;
        remote.IsLocal = false;

        local.IsAttacker = true;
        remote.IsAttacker = false;

        local.Name = string.Empty;
        remote.Name = DefenderPlayerName;

        // The attacker is shown with the avatar of the raided location.
        local.MonsterID = ManagerCollection.Get<CharacterManager>().GetAvatarMonsterID(Location);
        remote.MonsterID = DefenderMonsterID;

        local.Location = Location;
        remote.Location = Location;

        // fall back to the local monster if the defender has none
        if (string.IsNullOrEmpty(remote.MonsterID))
            remote.MonsterID = local.MonsterID;

        local.PowerLevel = AttackerPowerLevel;
        remote.PowerLevel = DefenderPowerLevel;

        local.Score = AttackScore;
        remote.IsSubscribed = DefenderSubscribed;
        
        CurrencyGeneratorManager generatorManager = ManagerCollection.Get<CurrencyGeneratorManager>();
        int maxValue = generatorManager.MaxGeneratorsPerGroup;
        // Both scores add up to MaxGeneratorsPerGroup. For example, a max of 10 and an attack
        // score of 7 give the defender 3.
        remote.Score = maxValue - local.Score;

        local.Casualties = AttackerCasualties;
        remote.Casualties = DefenderCasualties;

        local.TotalSent = TotalAttackers;
        remote.TotalSent = TotalDefenders;
    }
}
