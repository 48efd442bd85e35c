/// <summary>
/// Is met when the ArtifactManager owns at least the given number of artifacts.
/// </summary>
public class RelicCountCondition : TutorialCondition
{
	private int m_count = -1;

	public RelicCountCondition(int count)
	{
        m_count = count;
	}

	public override bool IsConditionMet()
	{
		return ManagerCollection.Get<ArtifactManager>().OwnedArtifacts.Count >= m_count;
	}
}
