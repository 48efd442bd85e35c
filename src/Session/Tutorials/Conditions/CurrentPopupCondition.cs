public class CurrentPopupCondition : TutorialCondition
{
    private PopupType m_popupType = PopupType.None;

    public CurrentPopupCondition(PopupType popupType)
    {
        m_popupType = popupType;
    }

    public override bool IsConditionMet()
    {
        return ManagerCollection.Get<SceneTransitionManager>().CurrentPopupOrSectionType == m_popupType;
    }
}
