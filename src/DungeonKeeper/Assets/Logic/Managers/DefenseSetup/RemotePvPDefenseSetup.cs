/// <summary>
/// Maps location indices onto the defense location stored from the loaded user state; -1 passes
/// through, and a stored -1 leaves every index unchanged.
/// </summary>
public class RemotePvPDefenseSetup : PvPDefenseSetup
{
	private int m_defenseLocationIndex;

	public RemotePvPDefenseSetup(CharacterCollection characterCollection, TrapCollection trapCollection, int locationCount, int roomCount)
		: base(characterCollection, trapCollection, locationCount, roomCount)
	{
	}

	protected override int ValidateLocationIndex(int locationIndex)
	{
		return (locationIndex != -1 && m_defenseLocationIndex != -1) ? m_defenseLocationIndex : locationIndex;
	}

	public override bool LoadRemoteDungeon(AppServer.UserState userState)
	{
		m_defenseLocationIndex = userState.dloc;
		return base.LoadRemoteDungeon(userState);
	}
}
