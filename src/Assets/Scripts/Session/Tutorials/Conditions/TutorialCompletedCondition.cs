/// <summary>
/// Is met when the TutorialManager reports the named tutorial finished, which includes the
/// finished-for-now state.
/// </summary>
public class TutorialCompletedCondition : TutorialCondition
{
    private string m_tutorialId;

    public TutorialCompletedCondition(string tutorialId)
    {
        m_tutorialId = tutorialId;
    }

    public override bool IsConditionMet()
    {
        return ManagerCollection.Get<TutorialManager>().IsTutorialFinished(m_tutorialId);
    }
}
