public class CanAffordChestCondition : TutorialCondition
{
    private string m_chestId;

    public CanAffordChestCondition(string chestId)
    {
        m_chestId = chestId;
    }

    public override bool IsConditionMet()
    {
        ChestDefinition definition = ManagerCollection.Get<ChestManager>().GetChestDefinition(m_chestId);
        if (definition == null)
        {
            return false;
        }

        return SingletonInstance<Profile>.Instance.GetWallet(definition.PurchaseCurrency).CanAfford(definition.PurchaseCost);
    }
}
