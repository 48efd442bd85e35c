/*
 * Is met when the number of unlocked generators reaches the required count; zero or less is met at
 * once.
 */
using Clicker.Core;

public class RoomsOwnedCountCondition : TutorialCondition
{
    private int m_requiredCount = -1;

    public RoomsOwnedCountCondition(int requiredCount)
    {
        m_requiredCount = requiredCount;
    }

    public override bool IsConditionMet()
    {
        return ManagerCollection.Get<CurrencyGeneratorManager>().GeneratorsUnlocked >= m_requiredCount;
    }
}
