/// <summary>
/// Opens a game area to the player (TutorialManager opens it again at start for tutorials already completed).
/// </summary>
public class UnlockGameAreaAction : InstantTutorialAction
{
    private GameAreas m_area;

    public UnlockGameAreaAction(GameAreas area)
    {
        m_area = area;
    }

    protected override void PerformInstant()
    {
        ManagerCollection.Get<GameAreaManager>().UnlockArea(m_area);
    }
}
