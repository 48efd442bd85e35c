/// <summary>
/// Where a spell visual is placed: on the caster, on each target, in a room or in every room.
/// </summary>
public enum SpellVisualTargets
{
    Caster = 0,
    Targets = 1,
    Room = 2,
    CurrentRoom = 3,
    AllRooms = 4
}
