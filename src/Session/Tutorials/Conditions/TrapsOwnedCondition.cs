/// <summary>
/// Counts owned traps, stopping early once the required number is reached.
/// </summary>
public class TrapsOwnedCondition : TutorialCondition
{
    private int m_requiredCount = -1;

    public TrapsOwnedCondition(int requiredCount)
    {
        m_requiredCount = requiredCount;
    }

    public override bool IsConditionMet()
    {
        // With no owned traps the result is false even for a requirement of zero, since the check
        // runs only after a count.
        int ownedCount = 0;
        var traps = ManagerCollection.Get<TrapManager>().Traps;
        for (int i = 0; i < traps.Count; ++i)
        {
            if (!traps[i].IsOwned)
            {
                continue;
            }

            ownedCount++;
            if (ownedCount >= m_requiredCount)
            {
                return true;
            }
        }

        return false;
    }
}
