/// <summary>
/// Checks the state of the open prestige popup. Without orFurther it needs an exact match; with it,
/// any state whose enum value is at or past the desired one passes. With no such popup it is never
/// met.
/// </summary>
public class PrestigeStateCondition : TutorialCondition
{
	private PrestigeMenuScreen.State m_desiredState;
	private bool m_orFurther;

	public PrestigeStateCondition(PrestigeMenuScreen.State desiredState, bool orFurther)
	{
		m_desiredState = desiredState;
		m_orFurther = orFurther;
	}

	public override bool IsConditionMet()
	{
		var prestigeMenu = ManagerCollection.Get<SceneTransitionManager>().GetCurrentPopup<PrestigeMenuScreen>();
		if (prestigeMenu != null)
		{
			if (m_orFurther)
			{
				return prestigeMenu.CurrentState >= m_desiredState;
			}
			else
			{
			    return prestigeMenu.CurrentState == m_desiredState;
			}
		}
		return false;
	}
}
