/// <summary>
/// The defense setups the DefenseSetupManager holds: the player's dungeon against audits, the player's
/// PvP defense, and the opponent's dungeon during a PvP raid.
/// </summary>
public enum DefenseSetupType
{
    OwnAuditDefense = 0,
    OwnPvPDefense = 1,
    OpponentPvPDefense = 2
}
