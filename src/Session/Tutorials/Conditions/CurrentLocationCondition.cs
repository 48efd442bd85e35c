public class CurrentLocationCondition : TutorialCondition
{
    private int m_locationIndex = -1;

    public CurrentLocationCondition(int locationIndex)
    {
        m_locationIndex = locationIndex;
    }

    public override bool IsConditionMet()
    {
        return EnvironmentManager.CurrentEnvironmentIndex == m_locationIndex;
    }
}
