using UnityEngine;
using AppServer;
using Clicker.Core;

/// <summary>
/// Raid parameters, passed to the dungeon through IRaidEnvironment.
/// </summary>
public sealed class PvPRaidSetup : IRaidEnvironment
{
    // index of the environment that we are
    // raiding
    public int EnvironmentIndex;

    // Amount of rooms {0, 1, 2, 3} that we unlocked
    public int NumberOfUnlockedRooms;

    // attacker
    public int AttackerLevel;
    public int AttackerPowerLevel;
    
    // defender
    public string OpponentName;
    public int OpponentLevel;
    public int OpponentPowerLevel;

    // time limit
    public float TimeLimit;

    public int Index { get { return EnvironmentIndex; } }

    /// <summary> Gets the amount of rooms that have been unlocked (up to 4) </summary>
    public int RoomsUnlockedCount() { return NumberOfUnlockedRooms; }

    /// <summary> Gets whether a room is unlocked or not. Index 0 signifies the first room. </summary>
    public bool FloorIsUnlocked(int roomIndex) { return roomIndex < NumberOfUnlockedRooms; }
}
