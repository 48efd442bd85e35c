public class AssignedDefendersOfRarityCount : TutorialCondition
{
    private int m_requiredCount = -1;
    private Rarity m_rarity = Rarity.Common;

    public AssignedDefendersOfRarityCount(Rarity rarity, int requiredCount)
    {
        m_requiredCount = requiredCount;
        m_rarity = rarity;
    }

    public override bool IsConditionMet()
    {
        int result = 0;

        var ownedDefenders = ManagerCollection.Get<CharacterManager>().GetOwnedDefenders();
        for (int i = 0; i < ownedDefenders.Count; i++)
        {
            if (ownedDefenders[i].Definition.Rarity == m_rarity && ownedDefenders[i].IsAssigned())
            {
                result++;
            }
        }

        return result >= m_requiredCount;
    }
}
