/// <summary>
/// Is met when lifetime PvP raids won, read from LifetimeStats on each check, reaches the given
/// count.
/// </summary>
public class PVPRaidsWonCondition : TutorialCondition
{
    private int m_raidCount = -1;

    public PVPRaidsWonCondition(int raidCount)
    {
        m_raidCount = raidCount;
    }

    public override bool IsConditionMet()
    {
        return ManagerCollection.Get<LifetimeStats>().TotalPVPRaidsWon >= m_raidCount;
    }
}
