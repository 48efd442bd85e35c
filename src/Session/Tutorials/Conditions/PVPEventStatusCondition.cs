/// <summary>
/// Treats the event as active only when an event exists, the player is not banned and time remains,
/// then compares that to the wanted status.
/// </summary>
public class PVPEventStatusCondition : TutorialCondition
{
    private bool m_desireActiveEvent = true;

    public PVPEventStatusCondition(bool status)
    {
        m_desireActiveEvent = status;
    }

    public override bool IsConditionMet()
    {
        bool isActiveEvent = ManagerCollection.Get<LeaderboardEventManager>().HasEvent && !ManagerCollection.Get<OnlineServiceManager>().Banned && ManagerCollection.Get<LeaderboardEventManager>().RemainingSecondsInCurrentEvent > 0;
        return isActiveEvent == m_desireActiveEvent;
    }
}
