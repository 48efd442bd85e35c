/// <summary>
/// Is met when LifetimeStats, read as a singleton instance, records at least the required number of
/// purchases.
/// </summary>
public class PurchasesMadeCondition : TutorialCondition
{
    private int m_requiredCount = -1;

    public PurchasesMadeCondition(int requiredCount)
    {
        m_requiredCount = requiredCount;
    }

    public override bool IsConditionMet()
    {
        return SingletonInstance<LifetimeStats>.Instance.LifetimePurchases >= m_requiredCount;
    }
}
