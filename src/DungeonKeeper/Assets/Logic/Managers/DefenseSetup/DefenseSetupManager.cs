using System;
using Clicker.Core;
using UnityEngine;

/// <summary>
/// Holds the defense setups - the player's dungeon against audits, the player's PvP defense and the opponent's
/// dungeon during a PvP raid - and which of them is in play. Passes on every defender and trap assignment
/// made in them, and keeps the player's own setups in the profile.
/// </summary>
public class DefenseSetupManager : MonoBehaviour, IProfileDelegate
{
    private const string PROFILE_KEY = "DefenseSetup_";

    public Action<Defender, int, int> OnDefenderAssigned;
    public Action<Trap, int, int> OnTrapAssigned;

    private DefenseSetup[] m_setups = null;
    private int m_locationCount = 0;
    private int m_roomCount = 0;
    private DefenseSetupType m_setupType = DefenseSetupType.OwnAuditDefense;

    public DefenseSetupType SetupType
    {
        get { return m_setupType; }
    }

    public DefenseSetup GetDefenseSetup(DefenseSetupType type)
    {
        EnsureSetups();
        return m_setups[(int)type];
    }

    public DefenseSetup GetCurrentDefenseSetup()
    {
        return GetDefenseSetup(m_setupType);
    }

    public void ChangeActiveSetupType(DefenseSetupType type)
    {
        if (m_setupType != type)
        {
            DKCLog.Log("DefenseSetupManager: {0} -> {1}", m_setupType, type);
            m_setupType = type;
            RaiseAssignments();
        }
    }

    // The rooms show the setup now in play: each room's defender and trap in it (or none)
    private void RaiseAssignments()
    {
        DefenseSetup setup = GetCurrentDefenseSetup();
        for (int location = 0; location < m_locationCount; location++)
        {
            for (int room = 0; room < m_roomCount; room++)
            {
                HandleDefenderAssigned(setup.GetAssignedCharacter(location, room), location, room);
                HandleTrapAssigned(setup.GetAssignedTrap(location, room), location, room);
            }
        }
    }

    private void EnsureSetups()
    {
        CurrencyGeneratorManager generatorManager = ManagerCollection.Get<CurrencyGeneratorManager>();
        int locationCount = generatorManager.MaxGeneratorGroups;
        int roomCount = generatorManager.MaxGeneratorsPerGroup;

        // Made again if they were asked for before the game data (and so the locations) was loaded
        if (m_setups != null && ((m_locationCount == locationCount && m_roomCount == roomCount) || locationCount <= 0 || roomCount <= 0))
        {
            return;
        }
        m_locationCount = locationCount;
        m_roomCount = roomCount;

        CharacterManager characterManager = ManagerCollection.Get<CharacterManager>();
        TrapManager trapManager = ManagerCollection.Get<TrapManager>();

        CharacterCollection ownCharacters = new CharacterCollection(characterManager, true);
        TrapCollection ownTraps = new TrapCollection(trapManager, true);

        m_setups = new DefenseSetup[3];
        m_setups[(int)DefenseSetupType.OwnAuditDefense] = new DefenseSetup(ownCharacters, ownTraps, locationCount, roomCount);
        m_setups[(int)DefenseSetupType.OwnPvPDefense] = new LocalPvPDefenseSetup(ownCharacters, ownTraps, locationCount, roomCount);
        m_setups[(int)DefenseSetupType.OpponentPvPDefense] = new RemotePvPDefenseSetup(
            new CharacterCollection(characterManager, false), new TrapCollection(trapManager, false), locationCount, roomCount);

        for (int i = 0; i < m_setups.Length; i++)
        {
            m_setups[i].DefenderAssigned += HandleDefenderAssigned;
            m_setups[i].TrapAssigned += HandleTrapAssigned;
        }
    }

    private void HandleDefenderAssigned(Defender defender, int locationIndex, int roomIndex)
    {
        if (OnDefenderAssigned != null)
        {
            OnDefenderAssigned(defender, locationIndex, roomIndex);
        }
    }

    private void HandleTrapAssigned(Trap trap, int locationIndex, int roomIndex)
    {
        if (OnTrapAssigned != null)
        {
            OnTrapAssigned(trap, locationIndex, roomIndex);
        }
    }

    #region IProfileDelegate

    public string Id { get { return GetType().Name; } }

    public void SaveProfile()
    {
        if (m_setups == null)
        {
            return;
        }
        m_setups[(int)DefenseSetupType.OwnAuditDefense].SaveProfile(PROFILE_KEY + DefenseSetupType.OwnAuditDefense);
        m_setups[(int)DefenseSetupType.OwnPvPDefense].SaveProfile(PROFILE_KEY + DefenseSetupType.OwnPvPDefense);
    }

    public void LoadProfile()
    {
        EnsureSetups();
        m_setups[(int)DefenseSetupType.OwnAuditDefense].LoadProfile(PROFILE_KEY + DefenseSetupType.OwnAuditDefense);
        m_setups[(int)DefenseSetupType.OwnPvPDefense].LoadProfile(PROFILE_KEY + DefenseSetupType.OwnPvPDefense);
    }

    public void PostLoadProfile()
    {
        RaiseAssignments();
    }

    #endregion
}
