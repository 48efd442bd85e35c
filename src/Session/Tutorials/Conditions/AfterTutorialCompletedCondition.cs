/// <summary>
/// Met once the given tutorial has been finished for at least the given number of seconds.
/// </summary>
public class AfterTutorialCompletedCondition : TutorialCondition
{
    private string m_tutorialId;
    private double m_delaySeconds;

    public AfterTutorialCompletedCondition(string tutorialId, double delaySeconds)
    {
        m_tutorialId = tutorialId;
        m_delaySeconds = delaySeconds;
    }

    public override bool IsConditionMet()
    {
        double finishedTimestamp;
        if (!ManagerCollection.Get<TutorialManager>().IsTutorialFinished(m_tutorialId, out finishedTimestamp))
        {
            return false;
        }

        return DKCTime.UtcNowTimestamp - finishedTimestamp >= m_delaySeconds;
    }
}
