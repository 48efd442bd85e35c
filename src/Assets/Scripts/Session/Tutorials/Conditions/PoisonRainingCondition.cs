/// <summary>
/// Is met when the AutoTapManager's active state equals the wanted value, so false waits for it to
/// be inactive.
/// </summary>
public class PoisonRaining : TutorialCondition
{
    private bool m_wantRaining = false;

    public PoisonRaining(bool wantRaining)
    {
        m_wantRaining = wantRaining;
    }

    public override bool IsConditionMet()
    {
        var autoTapManager = ManagerCollection.Get<AutoTapManager>();
        return m_wantRaining == autoTapManager.IsActive;
    }
}
