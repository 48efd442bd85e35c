using System;

/// <summary>
/// A place a spell can be cast from, aimed at or shown at: a position within a room of an environment.
/// </summary>
public interface ISpellLocation
{
    // 0 = start of the room, 1 = end of the room
    float RoomPosition { get; }

    int RoomIndex { get; }

    int EnvironmentIndex { get; }

    event Action<DamageInfo> Hurt;

    bool IsAlive();
}
