/// <summary>
/// Works out a single raid status from the RaidManager and is met when it equals the configured
/// one.
/// </summary>
public class RaidStatusCondition : TutorialCondition
{
	public enum RaidStatus
	{
		NoRaids,
		PvEAudit,
		PvPRaid,
	}

	private RaidStatus m_desiredState;

    public RaidStatusCondition(RaidStatus status)
    {
        m_desiredState = status;
    }

	public override bool IsConditionMet()
	{
		RaidStatus currentState = GetCurrentState();
		return currentState == m_desiredState;
	}

	private RaidStatus GetCurrentState()
	{
		Raid currentPVPRaid = ManagerCollection.Get<RaidManager>().GetCurrentPvPRaid();
		Raid currentAudit = ManagerCollection.Get<RaidManager>().GetCurrentAudit();

		// The order sets precedence: an active PvP raid wins over an active audit, and a running
		// reward sequence also counts as an audit.
		if (RaidManager.IsActive(currentPVPRaid))
			return RaidStatus.PvPRaid;
		else if (RaidManager.IsActive(currentAudit))
			return RaidStatus.PvEAudit;
        else if (ManagerCollection.Get<RaidManager>().InRewardSequence)
            return RaidStatus.PvEAudit;

        return RaidStatus.NoRaids;
	}
}
