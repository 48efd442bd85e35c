/// <summary>
/// Where a spell's targets are looked for. Values are stored in the spell data.
/// </summary>
public enum SpellTargetLocation
{
    Global = 0,
    PlayersDungeon = 1,
    EnemyDungeon = 2,
    Location = 3,
    Room = 4,
    TrapZone = 5
}
