public class CanAffordRelicCondition : TutorialCondition
{
    private bool m_wantAffordable = true;

    public CanAffordRelicCondition(bool canAfford)
    {
        m_wantAffordable = canAfford;
    }

    public override bool IsConditionMet()
    {
        ArtifactManager artifacts = ManagerCollection.Get<ArtifactManager>();
        bool canAfford = artifacts.NotOwnedArtifacts.Count > 0
            && SingletonInstance<Profile>.Instance.GetWallet(Currency.PrestigeCurrency).CanAfford(artifacts.NextArtifactCost);
        return canAfford == m_wantAffordable;
    }
}
