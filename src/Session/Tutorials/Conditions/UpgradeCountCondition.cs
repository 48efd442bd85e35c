/*
 * Is met when the generator manager's total upgrade count reaches the given number.
 */
using Clicker.Core;

public class UpgradeCountCondition : TutorialCondition
{
    private int m_upgradecount = -1;

    public UpgradeCountCondition(int upgradecount)
    {
        m_upgradecount = upgradecount;
    }

    public override bool IsConditionMet()
    {
        return ManagerCollection.Get<CurrencyGeneratorManager>().TotalUpgrades >= m_upgradecount;
    }
}
