using Clicker.Core;

public class CanAffordLocationCondition : TutorialCondition
{
    private int m_locationIndex = -1;

    public CanAffordLocationCondition(int locationIndex)
    {
        m_locationIndex = locationIndex;
    }

    public override bool IsConditionMet()
    {
        CurrencyGeneratorGroup location = ManagerCollection.Get<CurrencyGeneratorManager>().GetCurrencyGeneratorGroup(m_locationIndex);
        return location != null && location.CanAfford();
    }
}
