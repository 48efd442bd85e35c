/// <summary>
/// Is met when the connection check matches the wanted status, so false waits for the device to be
/// offline.
/// </summary>
public class OnlineStatusCondition : TutorialCondition
{
    private bool m_matchesStatus = true;

    public OnlineStatusCondition(bool status)
    {
        m_matchesStatus = status;
    }

    public override bool IsConditionMet()
    {
        bool isOnline = ManagerCollection.Get<OnlineServiceManager>().IsInternetConnected(true);
        return isOnline == m_matchesStatus;
    }
}
