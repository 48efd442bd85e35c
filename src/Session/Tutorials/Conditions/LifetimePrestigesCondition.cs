public class LifetimePrestigesCondition : TutorialCondition
{
    private int m_count = -1;
    private bool m_orMore;

    public LifetimePrestigesCondition(int count, bool orMore)
    {
        m_count = count;
        m_orMore = orMore;
    }

    public override bool IsConditionMet()
    {
        int prestiges = ManagerCollection.Get<LifetimeStats>().LifetimePrestiges;
        return m_orMore ? prestiges >= m_count : prestiges == m_count;
    }
}
