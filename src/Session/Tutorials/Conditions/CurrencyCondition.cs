public class CurrencyCondition : TutorialCondition
{
    private double m_amount = -1.0;
    private Currency m_currency = Currency.SoftCurrency;

    public CurrencyCondition(double amount, Currency currency)
    {
        m_amount = amount;
        m_currency = currency;
    }

    public override bool IsConditionMet()
    {
        return SingletonInstance<Profile>.Instance.GetWallet(m_currency).Value >= m_amount;
    }
}
