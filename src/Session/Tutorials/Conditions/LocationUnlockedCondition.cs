/*
 * Is met when the count of unlocked generator groups reaches the given number; a count of zero or
 * less is met at once.
 */
using Clicker.Core;

public class LocationUnlockedCondition : TutorialCondition
{
    private int m_locationCount = -1;

    public LocationUnlockedCondition(int locationCount)
    {
        m_locationCount = locationCount;
    }

    public override bool IsConditionMet()
    {
        int locationsUnlocked = ManagerCollection.Get<CurrencyGeneratorManager>().GeneratorGroupsUnlocked;
        return locationsUnlocked >= m_locationCount;
    }
}
