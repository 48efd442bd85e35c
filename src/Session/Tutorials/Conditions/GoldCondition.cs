public class GoldCondition : TutorialCondition
{
    private double m_amount = -1.0;

    public GoldCondition(double amount)
    {
        m_amount = amount;
    }

    public override bool IsConditionMet()
    {
        return SingletonInstance<Profile>.Instance.GetWallet(Currency.SoftCurrency).Value >= m_amount;
    }
}
