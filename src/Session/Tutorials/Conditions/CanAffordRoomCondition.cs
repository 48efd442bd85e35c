using Clicker.Core;

public class CanAffordRoomCondition : TutorialCondition
{
    private int m_environmentIndex = -1;
    private int m_roomIndex = -1;

    public CanAffordRoomCondition(int environmentIndex, int roomIndex)
    {
        m_environmentIndex = environmentIndex;
        m_roomIndex = roomIndex;
    }

    public override bool IsConditionMet()
    {
        CurrencyGenerator room = ManagerCollection.Get<CurrencyGeneratorManager>().GetGenerator(m_environmentIndex, m_roomIndex);
        return room != null && room.CanPurchase(1);
    }
}
