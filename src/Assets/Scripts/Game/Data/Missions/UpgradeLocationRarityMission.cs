using Clicker.Core;

/// <summary>
/// This will always see the lowest (index) generator. 
/// This lets us check if there are any standard generators or just the premiums in quick succession
/// </summary>
public sealed class UpgradeLocationRarityMission : Mission
{
    int m_locationIndex;

    public UpgradeLocationRarityMission(MissionDefinition definition) : base(definition)
    {
        // The mission parameter must be an integer location index; int.Parse throws otherwise.
        m_locationIndex = int.Parse(definition.MissionTypeParameter);
        ManagerCollection.Get<CurrencyGeneratorManager>().OnGeneratorPurchased += OnGeneratorPurchased;
    }

    void OnGeneratorPurchased(CurrencyGenerator generator, int count)
    {
        if (IsCompleted)
        {
            // Unsubscribes on the first purchase event after the mission completes.
            ManagerCollection.Get<CurrencyGeneratorManager>().OnGeneratorPurchased -= OnGeneratorPurchased;
            return;
        }

        if (generator.List.Index == m_locationIndex)
        {
            CurrencyGeneratorRarity lowestOwned = generator.List.LowestGeneratorRarity();

            int upgradeToComplete = (int)Definition.Values[CurrentStageIndex];

            // Progress moves only once the lowest owned rarity reaches the current stage's target,
            // and it is set to that rarity.
            if ((int)lowestOwned >= upgradeToComplete)
            {
                UpgradeTo((int)lowestOwned);
            }
        }
    }
}
