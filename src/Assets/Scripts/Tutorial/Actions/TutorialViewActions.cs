/// <summary>
/// Points the tutorial finger at a visual target (TutorialVisualTarget id) and darkens the screen around it.
/// </summary>
public class ShowFingerAction : InstantTutorialAction
{
    private FingerDirection m_direction;
    private string m_targetId;

    public ShowFingerAction(FingerDirection direction, string targetId)
    {
        m_direction = direction;
        m_targetId = targetId;
    }

    protected override void PerformInstant()
    {
        TutorialViewController view = ManagerCollection.Get<TutorialManager>().ViewController;
        view.Darkenate(m_targetId);
        view.Finger(m_direction, m_targetId);
    }
}

/// <summary>
/// Takes the tutorial finger and the darkening away.
/// </summary>
public class HideFingerAction : InstantTutorialAction
{
    protected override void PerformInstant()
    {
        TutorialViewController view = ManagerCollection.Get<TutorialManager>().ViewController;
        view.HideFinger();
        view.HideDarkenator();
    }
}
