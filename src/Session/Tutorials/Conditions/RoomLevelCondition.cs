/*
 * Latches true once any purchase event reports a generator whose count reaches the required level,
 * and stays true after that.
 */
using Clicker.Core;

public class RoomLevelCondition : TutorialCondition
{
    private bool m_conditionMet = false;
    private int m_requiredLevel = -1;

    public RoomLevelCondition(int requiredLevel)
    {
        m_requiredLevel = requiredLevel;

        // Only purchases after construction are seen, so a generator already at the level does not
        // satisfy it until the event fires for it again.
        ManagerCollection.Get<CurrencyGeneratorManager>().OnGeneratorPurchased += GeneratorCountChanged;
    }

    private void GeneratorCountChanged(Clicker.Core.CurrencyGenerator modifiedGenerator, int increase)
    {
        if (modifiedGenerator.Count >= m_requiredLevel)
        {
            m_conditionMet = true;
        }
    }

    public override bool IsConditionMet()
    {
        return m_conditionMet;
    }
}
