/*
 * Turns game events into progress on the player's missions. Each handler picks a mission type flag
 * and passes an amount, and sometimes a parameter string, to two helpers. The helpers fetch the
 * matching missions from the MissionManager given in Initialise and upgrade them. Initialise and
 * Shutdown must be called as a pair, because they subscribe to and unsubscribe from the generator
 * manager events and the raid key wallet. Raid kill handlers filter by PvP state and monster type.
 * The rarity handler counts only the gain over the best count recorded so far.
 */
using System;
using Clicker.Core;
using UnityEngine;

public class MissionTracker : MonoBehaviour
{
    MissionManager m_manager;

    #region Initialisation

    public void Initialise(MissionManager manager)
    {
        m_manager = manager;

        ManagerCollection.Get<CurrencyGeneratorManager>().OnGeneratorGroupPurchased += OnLocationUnlocked;
        ManagerCollection.Get<CurrencyGeneratorManager>().OnRoomRarityChanged += OnRoomRarityChanged;

        SingletonInstance<Profile>.Instance.GetWallet(Currency.RaidKeyCurrency).OnCurrencyAdded += RaidKeyCurrencyChanged;
    }

    public void Shutdown()
    {
        ManagerCollection.Get<CurrencyGeneratorManager>().OnGeneratorGroupPurchased -= OnLocationUnlocked;
        ManagerCollection.Get<CurrencyGeneratorManager>().OnRoomRarityChanged -= OnRoomRarityChanged;

        SingletonInstance<Profile>.Instance.GetWallet(Currency.RaidKeyCurrency).OnCurrencyAdded -= RaidKeyCurrencyChanged;
    }
    #endregion

    #region Tracking Callbacks

    void RaidKeyCurrencyChanged(double amount)
    {
        // Every amount added to the raid key wallet counts toward SpendRaidKeys missions, with the
        // added amount as the progress.
        UpgradeMissionsOfType(amount, (uint)MissionDefinition.Type.SpendRaidKeys);
    }

    public void CompetedInLeaderBoard()
    {
        UpgradeMissionsOfType(1, (uint)MissionDefinition.Type.CompeteInLeaderboard);
    }

    void OnLocationUnlocked(int locationUnlocked)
    {
        // The unlocked location index becomes the parameter string, so a mission whose parameter
        // is "3" only advances when location 3 is bought.
        UpgradeMissionsOfTypeWithParameter(locationUnlocked.ToString(), 1, (uint)MissionDefinition.Type.UnlockLocation);
    }

    public void OnTapRaider()
    {
        // raiders killed, pvalater killed
        UpgradeMissionsOfType(1, (uint)MissionDefinition.Type.DestroyRaiders | (uint)MissionDefinition.Type.DestroyPvalaters);
    }

    public void OnICollectableLevelUp(ICollectable collectable, int upgradeAmount)
    {
        if (collectable is SpellCard)
        {
            // The collectable's current level is the parameter, so a mission only advances when
            // the item reaches exactly the level its parameter names.
            UpgradeMissionsOfTypeWithParameter(collectable.Level.ToString(), upgradeAmount, (uint)MissionDefinition.Type.UpgradeSpell);
        }
        else if (collectable is Trap)
        {
            UpgradeMissionsOfTypeWithParameter(collectable.Level.ToString(), upgradeAmount, (uint)MissionDefinition.Type.UpgradeTrap);
        }
        else if (collectable is Defender)
        {
            UpgradeMissionsOfTypeWithParameter(collectable.Level.ToString(), upgradeAmount, (uint)MissionDefinition.Type.UpgradeDefender);
        }
        else
        {
            DKCLog.Error("Unknown ICollectable Type {0}", collectable.GetType());
        }
    }
    public void OnOwnNewICollectable(ICollectable collectable)
    {
        if (collectable is SpellCard)
        {
            UpgradeMissionsOfType(1, (uint)MissionDefinition.Type.UnlockSpell);
        }
        else if (collectable is Trap)
        {
            UpgradeMissionsOfType(1, (uint)MissionDefinition.Type.UnlockTrap);
        }
        else if (collectable is Defender)
        {
            UpgradeMissionsOfType(1, (uint)MissionDefinition.Type.UnlockDefender);
        }
        else
        {
            DKCLog.Error("Unknown ICollectable Type {0}", collectable.GetType());
        }
    }
    public void OnArtifactUpgraded()
    {
        UpgradeMissionsOfType(1, (uint)MissionDefinition.Type.UpgradeArtifact);
    }

    public void OnArtifactPurchased()
    {
        UpgradeMissionsOfType(1, (uint)MissionDefinition.Type.UnlockArtifact);
    }

    public void OnRoomCountChanged(CurrencyGenerator generator, double count)
    {
        UpgradeMissionsOfType(1, (uint)MissionDefinition.Type.UnlockRoom);
    }

    public void OnPrestiged()
    {
        UpgradeMissionsOfType(1, (uint)MissionDefinition.Type.Prestige);
    }

    public void OnChestOpened()
    {
        UpgradeMissionsOfType(1, (uint)MissionDefinition.Type.OpenChest);
    }

    public void OnRoomRarityChanged(CurrencyGenerator generator, CurrencyGeneratorRarity oldRarity, CurrencyGeneratorRarity newRarity)
    {       
        // Every rarity from the old one up to the new one, inclusive, is recounted, because one
        // upgrade can lift a room through several rarity tiers.
        for(var i = oldRarity; i <= newRarity; ++i)
        {
            var upgradeCountAtRarity = 0;

            var manager = SingletonInstance<CurrencyGeneratorManager>.Instance;
            for (int group = 0; group < manager.MaxGeneratorGroups; group++)
            {
                for (int gen = 0; gen < manager.MaxGeneratorsPerGroup; gen++)
                {
                    var g = manager.GetGenerator(group, gen);
                    // Within each group, counting stops at the first generator that is not
                    // purchased, so later slots in that group are never inspected.
                    if (!g.IsPurchased) { break; }
                    
                    if ((int)g.CurrentLevel.Rarity >= (int)i) { upgradeCountAtRarity += 1; }
                }
            }

            var lifetimeStats = SingletonInstance<LifetimeStats>.Instance;
            var dict = lifetimeStats.MaxRoomUpgrades;

            // MaxRoomUpgrades records the highest count ever credited per rarity. Only the gain
            // over it is credited, so a count that drops and rises again is not credited twice.
            // For example, a record of 2 and a count now of 5 advance missions by 3 and store 5.
            uint maxRecorded = dict[i];

            if(maxRecorded < upgradeCountAtRarity)
            {
                dict[i] = (uint)upgradeCountAtRarity;
                UpgradeMissionsOfTypeWithParameter(i.ToString(), upgradeCountAtRarity - maxRecorded, (uint)MissionDefinition.Type.UpgradeLocationRarity);
            }
        }        
    }

    public void SuperChargerMaxGained()
    {
        UpgradeMissionsOfType(1, (uint)MissionDefinition.Type.MaxSuperCharger);
    }
    

    public void OnRaidFinished(Raid raid)
    {
        // Raids that end in Conflict give no mission progress at all.
        if (raid.WinCondition == Raid.WinState.Conflict)
        {
            return;
        }

        bool isParticipation = false;

        if (raid.IsPvP())
        {

            UpgradeMissionsOfType(1, (uint)MissionDefinition.Type.AttackPlayer);

            if (raid.PlayerIsAttacker)
            {
                // The attacker's whole raider count is credited to StolenMedicine whether or not
                // the attack was won.
                UpgradeMissionsOfType(raid.RaidingParty.TotalRaiderCount, (uint)MissionDefinition.Type.StolenMedicine);
                if (raid.IsVictorious())
                {
                    UpgradeMissionsOfType(1, (uint)MissionDefinition.Type.AttackWon);
                    isParticipation = true;

                }
            }
        }
        else if (raid.IsDefeated()) // PVE
        {
            UpgradeMissionsOfType(1, (uint)MissionDefinition.Type.Defeated);
            isParticipation = true;
        }

        // A raid gives PlayftalosRaid progress unless it was a won PvP attack or a defeated PvE
        // raid.
        if (!isParticipation)
        {
            UpgradeMissionsOfType(1, (uint)MissionDefinition.Type.PlayftalosRaid);
        }

    }

    

    public void OnRaidDefenderKilled(Character character)
    {
        bool isPvP = ManagerCollection.Get<RaidManager>().IsPvP();
        if (!isPvP)
        {
            return;
        }
       
        // A trap kill in PvP advances KillUsingTrap missions only when the mission parameter
        // equals the killed character's monster type.
        var missions = m_manager.GetMissions((uint)MissionDefinition.Type.KillUsingTrap);

        for (int i = 0; i < missions.Count; i++)
        {
            Mission mission = missions[i];
            if (mission.Definition.MissionTypeParameter == character.Definition.MonsterType)
            {
                m_manager.UpgradeMission(missions[i], 1);
            }
        }
    }

    public void OnRaidAttackerKilled(Character monster)
    {
        bool isPvP = ManagerCollection.Get<RaidManager>().IsPvP();
        if(isPvP)
        {
            return;
        }

        // Both types are fetched at once. TotalAuditorRaidersDestroyed advances on every non-PvP
        // attacker kill, while DestroyRaiderType also needs the monster type to match.
        var missions = m_manager.GetMissions((uint)(MissionDefinition.Type.DestroyRaiderType | MissionDefinition.Type.TotalAuditorRaidersDestroyed));

        for (int i = 0; i < missions.Count; i++)
        {
            Mission mission = missions[i];
            if (mission.Definition.MissionType == MissionDefinition.Type.TotalAuditorRaidersDestroyed)
            {
                m_manager.UpgradeMission(missions[i], 1);
            }
            else if (mission.Definition.MissionType == MissionDefinition.Type.DestroyRaiderType && mission.Definition.MissionTypeParameter == monster.Definition.MonsterType)
            {
                m_manager.UpgradeMission(missions[i], 1);
            }
        }
    }

    #endregion


    /// <summary>
    /// Gives the same amount to every mission that GetMissions returns for the flags, with no
    /// parameter check.
    /// </summary>
    void UpgradeMissionsOfType(double upgradeAmount, uint typeFlags)
    {
        var missions = m_manager.GetMissions(typeFlags);

        for (int i = 0; i < missions.Count; i++) 
        {
            Mission mission = missions[i];
            m_manager.UpgradeMission(mission, upgradeAmount);
        }
    }

    void UpgradeMissionsOfTypeWithParameter(string parameter, double upgradeAmount, uint typeFlags)
    {
        var missions = m_manager.GetMissions(typeFlags);

        for (int i = 0; i < missions.Count; i++)
        {
            Mission mission = missions[i];
            string missionParameter = mission.Definition.MissionTypeParameter;
            // This is an ordinal string comparison, so parameters must match exactly, including
            // case and formatting.
            if (parameter == missionParameter)
            {
                m_manager.UpgradeMission(mission, upgradeAmount);
            }
        }
    }
}
