/// <summary>
/// Is met only while the PvP hub popup is open with a current page of the given type; a missing
/// popup or page gives false.
/// </summary>
public class WaitForPVPHubPageCondition : TutorialCondition
{
    private PVPHubPopupNew.PageType m_page;

    public WaitForPVPHubPageCondition(PVPHubPopupNew.PageType page)
    {
        m_page = page;
    }

    public override bool IsConditionMet()
    {
        var pvpHub = ManagerCollection.Get<SceneTransitionManager>().GetCurrentPopup<PVPHubPopupNew>();
        return pvpHub != null && pvpHub.CurrentPage != null && pvpHub.CurrentPage.Type == m_page;
    }
}
