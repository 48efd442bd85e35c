/// <summary>
/// Is met when lifetime PvE raids completed reaches the count, compared as unsigned 64-bit values.
/// </summary>
public class RaidsCompletedCondition : TutorialCondition
{
	private int m_raidCount = -1;

	public RaidsCompletedCondition(int raidCount)
	{
		m_raidCount = raidCount;
	}

	public override bool IsConditionMet()
	{
		return ManagerCollection.Get<LifetimeStats>().LifetimePVERaidsCompleted >= (ulong)m_raidCount;
	}
}
