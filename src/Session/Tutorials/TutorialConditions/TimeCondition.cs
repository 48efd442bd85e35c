/// <summary>
/// Is met when the session playtime accumulated by TutorialManager reaches the threshold in
/// seconds.
/// </summary>
public class TimeCondition : TutorialCondition
{
    private double m_threshold = -1.0;

    public TimeCondition(double amount)
    {
        m_threshold = amount;
    }

    public override bool IsConditionMet()
    {
        double currentTime = ManagerCollection.Get<TutorialManager>().SessionPlaytimeSeconds;
        return currentTime >= m_threshold;
    }
}
