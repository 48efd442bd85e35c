using Clicker.Core;
using MelriLor.Core;
using System;
using UnityEngine;

/// <summary>
/// Result of a raid on the local player, built from an inbox message and the attacker's leaderboard
/// entry.
/// </summary>
public sealed class PvPDefenseResult
{
    // message containing data 
    public IInboxMessage Message;

    // we need to populate these ourselves
    public string AttackerAlias;
    public string AttackerMonsterId;
    public bool AttackerSubscribed;

    public PvPDefenseResult(IInboxMessage message, LeaderboardEntry opponentLB)
    {
        Message = message;
        // A null entry leaves the attacker fields null or false. The message data fills some of
        // these gaps later.
        if (opponentLB != null)
        {
            AttackerAlias = opponentLB.@alias;
            AttackerMonsterId = opponentLB.monster_id;
            AttackerSubscribed = opponentLB.IsSubscriber;
        }
    }

    /// <summary> Gets the defender's defense score in regard to modifying the leaderboard </summary>
    public int GetScore()
    {
        // Returns 0 when the message has no score.
        return Message.Get(InboxManager.Fields.RaidedScore, 0);
    }

    /// <summary> Populates and properly assigns everything that we would need for a raid summary screen </summary>
    /// <param name="local"> The local player (defender) </param>
    /// <param name="remote"> The remote player (attacker) </param>
    public void GetPlayerResults(out PVPResultPlayerPopulator.Result local, out PVPResultPlayerPopulator.Result remote)
    {
        local = new PVPResultPlayerPopulator.Result();
        remote = new PVPResultPlayerPopulator.Result();

        local.IsLocal = true;
        remote.IsLocal = false;

        local.IsAttacker = false;
        remote.IsAttacker = true;

        // we do not add our own name for ties
        local.Name = string.Empty;
        remote.Name = AttackerAlias != null ? AttackerAlias : string.Empty;

        local.IsSubscribed = ManagerCollection.Get<InvestorManager>().IsInvestor;
        remote.IsSubscribed = AttackerSubscribed;

        object data;

        // SET THE REMOTE USERS NAME
        if (string.IsNullOrEmpty(remote.Name) && Message.Data.TryGetValue("alias", out data))
            remote.Name = System.Convert.ToString(data);

        // SET THE REMOTE USERS PLAYER LEVEL
        if (Message.Data.TryGetValue("attacker_level", out data))
            remote.PlayerLevel = System.Convert.ToInt32(data);

        // SET LOCAL PLAYER LEVEL
        local.PlayerLevel = ManagerCollection.Get<PlayerLevel>().DetermineLevel();

        // SET THE REMOTE POWERLEVEL
        if (Message.Data.TryGetValue("attacker_power", out data))
            remote.PowerLevel = Convert.ToInt32(data);

        // SET THE LOCAL POWERLEVEL
        if (Message.Data.TryGetValue("defender_power", out data))
            local.PowerLevel = Convert.ToInt32(data);

        // SET THE LOCAL ATTACKED SCORE
        if (Message.Data.TryGetValue("score", out data))
            local.Score = Convert.ToInt32(data);

        CurrencyGeneratorManager generatorManager = ManagerCollection.Get<CurrencyGeneratorManager>();
        int maxValue = generatorManager.MaxGeneratorsPerGroup;
        // Same split as in an attack: both scores add up to MaxGeneratorsPerGroup.
        remote.Score = maxValue - local.Score;

        // ATTACKER CASUALTIES
        if (Message.Data.TryGetValue("attackers_killed", out data))
            remote.Casualties = Convert.ToInt32(data);

        // DEFENDER CASUALTIES
        if (Message.Data.TryGetValue("defenders_killed", out data))
            local.Casualties = Convert.ToInt32(data);

        // TOTAL ATTACKERS
        if (Message.Data.TryGetValue("attackers_total", out data))
            remote.TotalSent = Convert.ToInt32(data);

        // TOTAL DEFENDERS
        if (Message.Data.TryGetValue("defenders_total", out data))
            local.TotalSent = Convert.ToInt32(data);

        // GET THE LOCATION INDEX THIS WAS ON
        int locationIdx = 0;
        // A missing location falls back to index 0.
        if (Message.Data.TryGetValue("raid_location", out data))
            locationIdx = Convert.ToInt32(data);

        // The local row shows the raided location's name in place of a player name.
        local.Name = LocalisationStrings.GetLocationName(locationIdx);
        local.MonsterID = ManagerCollection.Get<CharacterManager>().GetAvatarMonsterID(locationIdx);

        // GET MONSTER
        remote.MonsterID = AttackerMonsterId;
        // The message's monster ID overrides the one from the leaderboard.
        if (Message.Data.TryGetValue("monster_id", out data))
            remote.MonsterID = System.Convert.ToString(data);

        // Falls back to the local avatar, so the remote row always has a monster.
        if (string.IsNullOrEmpty(remote.MonsterID))
            remote.MonsterID = local.MonsterID;
    }
}
