/// <summary>
/// Is met when the upgrade counter kept in TutorialManager stats has reached the required number.
/// </summary>
public class UpgradesSinceLastStepCondition : TutorialCondition
{
    private int m_requiredCount = -1;

    public UpgradesSinceLastStepCondition(int requiredCount)
    {
        m_requiredCount = requiredCount;
    }

    public override bool IsConditionMet()
    {
        return ManagerCollection.Get<TutorialManager>().Stats.UpgradesSinceLastStep >= m_requiredCount;
    }
}
