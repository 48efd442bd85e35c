using UnityEngine;

/// <summary>
/// A floor of the dungeon that raiders, projectiles and spell visuals are placed on (a room, or the top of the environment).
/// </summary>
public interface IFloor
{
    RaidLocators RaidLocators { get; }

    Transform RoomUIContainer { get; }
}
