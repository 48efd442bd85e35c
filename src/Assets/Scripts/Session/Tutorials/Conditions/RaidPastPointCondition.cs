/// <summary>
/// Is met while the raid in the given environment is in its Raiding state and has either reached a
/// later room than the target, or is in the target room with at least one living raider there at or
/// beyond the given position.
/// </summary>
public class RaidPastPointCondition : TutorialCondition
{
	private float m_roomLocation;
	private int m_environmentIndex = -1;
	private int m_roomIndex = -1;

	public RaidPastPointCondition(int environmentIndex, int roomIndex, float roomPosition)
	{
		m_environmentIndex = environmentIndex;
		m_roomIndex = roomIndex;
		m_roomLocation = roomPosition;
	}

	public override bool IsConditionMet()
	{
		Raid raid = ManagerCollection.Get<RaidManager>().GetRaidInEnvironment(m_environmentIndex);
		if (raid != null && raid.CurrentState == Raid.State.Raiding)
		{
			// Any room index past the target passes without looking at raider positions; for
			// target room 2, reaching room 3 is enough.
			if (raid.RoomIndexReached > m_roomIndex)
			{
				return true;
			}
			else if (raid.RoomIndexReached == m_roomIndex)
			{
                RaidingParty raiders = raid.RaidingParty;
                for (int i = 0; i < raiders.AliveRaiders.Count; ++i)
                {
                    Raider raider = raiders.AliveRaiders[i];
                    if (raider.RoomIndex == m_roomIndex && raider.RoomPosition >= m_roomLocation)
                    {
                        return true;
                    }
                }
            }
        }

		return false;
	}
}
