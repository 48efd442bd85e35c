/// <summary>
/// Adapts a serialized TutorialData record to the Tutorial base class. The ID and auto-save flag
/// are read straight from the record. Each skip condition, start condition and action entry is
/// turned into a live object through the condition and action factories, in list order.
/// </summary>
public class DataTutorial : Tutorial
{
	private TutorialData m_data;

	public DataTutorial(TutorialData data)
	{
		m_data = data;
	}

    public override string TutorialId
    {
        get { return m_data.TutorialID; }
    }

    public override bool AutoSave
    {
        get { return m_data.SaveWhenCompleted; }
    }

    protected override void AddSkipConditions()
    {
        for (int i = 0; i < m_data.SkipConditions.Count; ++i)
        {
            // A type the condition factory does not map yields null, and that null is passed on as
            // is.
            AddSkipCondition(TutorialConditionFactory.CreateCondition(m_data.SkipConditions[i]));
        }
    }

    protected override void AddConditions()
    {
        for (int i = 0; i < m_data.Conditions.Count; ++i)
        {
            AddCondition(TutorialConditionFactory.CreateCondition(m_data.Conditions[i]));
        }
    }

    protected override void AddActions()
    {
        for (int i = 0; i < m_data.Actions.Count; ++i)
        {
            AddAction(TutorialActionFactory.CreateAction(m_data.Actions[i]));
        }
    }
}
