public class AssignedDefendersCount : TutorialCondition
{
    private int m_requiredCount = -1;

    public AssignedDefendersCount(int requiredCount)
    {
        m_requiredCount = requiredCount;
    }

    public override bool IsConditionMet()
    {
        int result = 0;

        var ownedDefenders = ManagerCollection.Get<CharacterManager>().GetOwnedDefenders();
        for (int i = 0; i < ownedDefenders.Count; i++)
        {
            if (ownedDefenders[i].IsAssigned())
            {
                result++;
            }
        }

        return result >= m_requiredCount;
    }
}
