using System;
using System.Collections.Generic;
using MelriLor.Core.Storage;

/// <summary>
/// Which defender and which trap are assigned to each room of each location, for one dungeon: the player's
/// own (against audits or in PvP) or an opponent's loaded from the server. Assignments are kept by the
/// definition ID of the character or trap; the collections give the objects for those IDs.
/// </summary>
public class DefenseSetup
{
    protected class Assignment
    {
        public string ID = string.Empty;
    }

    public Action<Defender, int, int> DefenderAssigned;
    public Action<Trap, int, int> TrapAssigned;

    protected readonly CharacterCollection m_characters;
    protected readonly TrapCollection m_traps;
    protected readonly int m_locationCount;
    protected readonly int m_roomCount;

    protected List<List<Assignment>> m_characterAssignmentsByLocation;
    protected List<List<Assignment>> m_trapAssignmentsByLocation;

    private bool m_active = true;

    public DefenseSetup(CharacterCollection characterCollection, TrapCollection trapCollection, int locationCount, int roomCount)
    {
        m_characters = characterCollection;
        m_traps = trapCollection;
        m_locationCount = Math.Max(0, locationCount);
        m_roomCount = Math.Max(0, roomCount);
        m_characterAssignmentsByLocation = CreateAssignments();
        m_trapAssignmentsByLocation = CreateAssignments();
    }

    // An inactive setup stays loaded but takes no part in play: it offers no defenders or spell targets
    public bool Active
    {
        get { return m_active; }
        set { m_active = value; }
    }

    // The assigned defenders, in location and room order
    public List<Defender> Defenders
    {
        get
        {
            List<Defender> defenders = new List<Defender>();
            if (m_active)
            {
                for (int location = 0; location < m_locationCount; location++)
                {
                    for (int room = 0; room < m_roomCount; room++)
                    {
                        Defender defender = GetAssignedCharacter(location, room);
                        if (defender != null)
                        {
                            defenders.Add(defender);
                        }
                    }
                }
            }
            return defenders;
        }
    }

    #region Characters

    public virtual void AssignCharacter(Defender defender, int locationIndex, int roomIndex)
    {
        string id = defender != null ? defender.Definition.ID : string.Empty;

        // A defender stands in one room only
        int oldLocation;
        int oldRoom;
        if (defender != null && FindAssignment(id, m_characterAssignmentsByLocation, out oldLocation, out oldRoom)
            && (oldLocation != locationIndex || oldRoom != roomIndex))
        {
            SetAssignedID(m_characterAssignmentsByLocation, oldLocation, oldRoom, string.Empty);
            NotifyDefenderAssigned(null, oldLocation, oldRoom);
        }

        SetAssignedID(m_characterAssignmentsByLocation, locationIndex, roomIndex, id);
        NotifyDefenderAssigned(defender, locationIndex, roomIndex);
    }

    public void UnassignCharacter(int locationIndex, int roomIndex)
    {
        SetAssignedID(m_characterAssignmentsByLocation, locationIndex, roomIndex, string.Empty);
        NotifyDefenderAssigned(null, locationIndex, roomIndex);
    }

    public Defender GetAssignedCharacter(int locationIndex, int roomIndex)
    {
        string id = GetAssignedID(m_characterAssignmentsByLocation, locationIndex, roomIndex);
        return string.IsNullOrEmpty(id) ? null : m_characters.GetDefender(id);
    }

    public int CharactersCount()
    {
        int count = 0;
        for (int location = 0; location < m_locationCount; location++)
        {
            for (int room = 0; room < m_roomCount; room++)
            {
                if (!string.IsNullOrEmpty(GetAssignedID(m_characterAssignmentsByLocation, location, room)))
                {
                    count++;
                }
            }
        }
        return count;
    }

    public List<ISpellTarget> GetCharacterSpellTargets()
    {
        List<Defender> defenders = Defenders;
        List<ISpellTarget> targets = new List<ISpellTarget>(defenders.Count);
        for (int i = 0; i < defenders.Count; i++)
        {
            targets.Add(defenders[i]);
        }
        return targets;
    }

    #endregion

    #region Traps

    public virtual void AssignTrap(Trap trap, int locationIndex, int roomIndex)
    {
        string id = trap != null ? trap.Definition.ID : string.Empty;

        int oldLocation;
        int oldRoom;
        if (trap != null && FindAssignment(id, m_trapAssignmentsByLocation, out oldLocation, out oldRoom)
            && (oldLocation != locationIndex || oldRoom != roomIndex))
        {
            SetAssignedID(m_trapAssignmentsByLocation, oldLocation, oldRoom, string.Empty);
            NotifyTrapAssigned(null, oldLocation, oldRoom);
        }

        SetAssignedID(m_trapAssignmentsByLocation, locationIndex, roomIndex, id);
        NotifyTrapAssigned(trap, locationIndex, roomIndex);
    }

    public void AssignTrap(string trapId, int locationIndex, int roomIndex)
    {
        Trap trap = string.IsNullOrEmpty(trapId) ? null : m_traps.GetTrap(trapId);
        if (trap == null)
        {
            DKCLog.Warning("DefenseSetup: no trap with ID {0} to assign", trapId);
            return;
        }
        AssignTrap(trap, locationIndex, roomIndex);
    }

    public void UnassignTrap(string trapId)
    {
        int location;
        int room;
        if (FindAssignment(trapId, m_trapAssignmentsByLocation, out location, out room))
        {
            SetAssignedID(m_trapAssignmentsByLocation, location, room, string.Empty);
            NotifyTrapAssigned(null, location, room);
        }
    }

    public Trap GetAssignedTrap(int locationIndex, int roomIndex)
    {
        string id = GetAssignedID(m_trapAssignmentsByLocation, locationIndex, roomIndex);
        return string.IsNullOrEmpty(id) ? null : m_traps.GetTrap(id);
    }

    public List<ISpellTarget> GetTrapSpellTargets()
    {
        List<ISpellTarget> targets = new List<ISpellTarget>();
        if (m_active)
        {
            for (int location = 0; location < m_locationCount; location++)
            {
                for (int room = 0; room < m_roomCount; room++)
                {
                    Trap trap = GetAssignedTrap(location, room);
                    if (trap != null)
                    {
                        targets.Add(trap);
                    }
                }
            }
        }
        return targets;
    }

    #endregion

    #region Power level

    public float CalculatePowerLevel(Character.Side side)
    {
        float powerLevel = 0.0f;
        for (int location = 0; location < m_locationCount; location++)
        {
            powerLevel += CalculatePowerLevelForLocation(location, side);
        }
        return powerLevel;
    }

    public float CalculatePowerLevelForLocation(int locationIndex, Character.Side side)
    {
        float powerLevel = 0.0f;
        for (int room = 0; room < m_roomCount; room++)
        {
            Defender defender = GetAssignedCharacter(locationIndex, room);
            if (defender != null)
            {
                powerLevel += defender.DeterminePowerLevel(side);
            }

            Trap trap = GetAssignedTrap(locationIndex, room);
            if (trap != null)
            {
                powerLevel += trap.DeterminePowerLevel(side);
            }
        }
        return powerLevel;
    }

    #endregion

    #region Remote dungeons and the server's user state

    // Takes the assignments (and the levels) of another player's dungeon
    public virtual bool LoadRemoteDungeon(AppServer.UserState userState)
    {
        ClearAssignments();
        if (userState == null)
        {
            return false;
        }

        for (int i = 0; i < userState.mon.Count; i++)
        {
            AppServer.Monster monster = userState.mon[i];
            Defender defender = string.IsNullOrEmpty(monster.id) ? null : m_characters.GetDefender(monster.id);
            if (defender == null)
            {
                DKCLog.Warning("DefenseSetup: unknown monster {0} in remote dungeon", monster.id);
                continue;
            }
            defender.SetLevel(Math.Max(1, monster.lvl));
            AssignCharacter(defender, monster.loc, monster.rm);
        }

        for (int i = 0; i < userState.tra.Count; i++)
        {
            AppServer.Trap trapState = userState.tra[i];
            Trap trap = string.IsNullOrEmpty(trapState.id) ? null : m_traps.GetTrap(trapState.id);
            if (trap == null)
            {
                DKCLog.Warning("DefenseSetup: unknown trap {0} in remote dungeon", trapState.id);
                continue;
            }
            trap.SetLevel(Math.Max(1, trapState.lvl));
            AssignTrap(trap, trapState.loc, trapState.rm);
        }

        return true;
    }

    public void UnloadRemoteDungeon()
    {
        ClearAssignments();
    }

    public void SaveCharactersForUserState(out List<AppServer.Monster> assignedDefenders)
    {
        assignedDefenders = new List<AppServer.Monster>();
        for (int location = 0; location < m_locationCount; location++)
        {
            for (int room = 0; room < m_roomCount; room++)
            {
                Defender defender = GetAssignedCharacter(location, room);
                if (defender != null)
                {
                    AppServer.Monster monster = new AppServer.Monster();
                    monster.id = defender.Definition.ID;
                    monster.lvl = defender.Level;
                    monster.loc = location;
                    monster.rm = room;
                    assignedDefenders.Add(monster);
                }
            }
        }
    }

    public void SaveTrapsForUserState(out List<AppServer.Trap> assignedTraps)
    {
        assignedTraps = new List<AppServer.Trap>();
        for (int location = 0; location < m_locationCount; location++)
        {
            for (int room = 0; room < m_roomCount; room++)
            {
                Trap trap = GetAssignedTrap(location, room);
                if (trap != null)
                {
                    AppServer.Trap trapState = new AppServer.Trap();
                    trapState.id = trap.Definition.ID;
                    trapState.lvl = trap.Level;
                    trapState.loc = location;
                    trapState.rm = room;
                    assignedTraps.Add(trapState);
                }
            }
        }
    }

    #endregion

    #region Profile

    // The raw assignments, as they are stored
    public void SaveProfile(string key)
    {
        DictionaryValue data = KeyValueStorage.GrabDictionary(key);
        data.BulkClear();
        for (int location = 0; location < m_locationCount; location++)
        {
            for (int room = 0; room < m_roomCount; room++)
            {
                string characterId = m_characterAssignmentsByLocation[location][room].ID;
                if (!string.IsNullOrEmpty(characterId))
                {
                    data.BulkSet(ProfileKey("c", location, room), characterId);
                }

                string trapId = m_trapAssignmentsByLocation[location][room].ID;
                if (!string.IsNullOrEmpty(trapId))
                {
                    data.BulkSet(ProfileKey("t", location, room), trapId);
                }
            }
        }
        data.FinishBulk();
    }

    public void LoadProfile(string key)
    {
        ClearAssignments();

        DictionaryValue data;
        if (!KeyValueStorage.TryGetKeyValue<DictionaryValue>(key, out data))
        {
            return;
        }

        for (int location = 0; location < m_locationCount; location++)
        {
            for (int room = 0; room < m_roomCount; room++)
            {
                m_characterAssignmentsByLocation[location][room].ID = data.SafeGet(ProfileKey("c", location, room), string.Empty);
                m_trapAssignmentsByLocation[location][room].ID = data.SafeGet(ProfileKey("t", location, room), string.Empty);
            }
        }
    }

    #endregion

    #region Assignment lookups

    protected virtual bool FindAssignment(string id, List<List<Assignment>> assignments, out int location, out int room)
    {
        if (!string.IsNullOrEmpty(id))
        {
            for (int l = 0; l < assignments.Count; l++)
            {
                for (int r = 0; r < assignments[l].Count; r++)
                {
                    if (assignments[l][r].ID == id)
                    {
                        location = l;
                        room = r;
                        return true;
                    }
                }
            }
        }

        location = -1;
        room = -1;
        return false;
    }

    protected virtual string GetAssignedID(List<List<Assignment>> assignments, int location, int room)
    {
        if (!IsValidSlot(location, room))
        {
            return string.Empty;
        }
        return assignments[location][room].ID ?? string.Empty;
    }

    protected virtual void SetAssignedID(List<List<Assignment>> assignments, int location, int room, string value)
    {
        if (!IsValidSlot(location, room))
        {
            DKCLog.Warning("DefenseSetup: no room {1} in location {0}", location, room);
            return;
        }
        assignments[location][room].ID = value ?? string.Empty;
    }

    #endregion

    private bool IsValidSlot(int location, int room)
    {
        return location >= 0 && location < m_locationCount && room >= 0 && room < m_roomCount;
    }

    private List<List<Assignment>> CreateAssignments()
    {
        List<List<Assignment>> assignments = new List<List<Assignment>>(m_locationCount);
        for (int location = 0; location < m_locationCount; location++)
        {
            List<Assignment> rooms = new List<Assignment>(m_roomCount);
            for (int room = 0; room < m_roomCount; room++)
            {
                rooms.Add(new Assignment());
            }
            assignments.Add(rooms);
        }
        return assignments;
    }

    private void ClearAssignments()
    {
        for (int location = 0; location < m_locationCount; location++)
        {
            for (int room = 0; room < m_roomCount; room++)
            {
                m_characterAssignmentsByLocation[location][room].ID = string.Empty;
                m_trapAssignmentsByLocation[location][room].ID = string.Empty;
            }
        }
    }

    private void NotifyDefenderAssigned(Defender defender, int location, int room)
    {
        if (DefenderAssigned != null)
        {
            DefenderAssigned(defender, location, room);
        }
    }

    private void NotifyTrapAssigned(Trap trap, int location, int room)
    {
        if (TrapAssigned != null)
        {
            TrapAssigned(trap, location, room);
        }
    }

    private static string ProfileKey(string kind, int location, int room)
    {
        return kind + location + "_" + room;
    }
}
