/// <summary>
/// Is met when the number of owned defenders is at least the required count; zero or less is met
/// immediately.
/// </summary>
public class OwnedDefendersCountCondition : TutorialCondition
{
    private int m_requiredCount = -1;

    public OwnedDefendersCountCondition(int requiredCount)
    {
        m_requiredCount = requiredCount;
    }

    public override bool IsConditionMet()
    {
        return ManagerCollection.Get<CharacterManager>().GetOwnedDefenders().Count >= m_requiredCount;
    }
}
