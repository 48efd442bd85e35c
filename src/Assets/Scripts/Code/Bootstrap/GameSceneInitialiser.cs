/// <summary>
/// Sets up the Game scene's own objects once the App's managers exist (App calls Initialise when the scene is ready),
/// and shuts them down with the scene.
/// </summary>
public class GameSceneInitialiser : SingletonInstance<GameSceneInitialiser>
{
    private UserInterfaceManager m_userInterfaceManager = null;

    public void Initialise()
    {
        if (m_userInterfaceManager != null)
        {
            return;
        }

        m_userInterfaceManager = SingletonInstance<UserInterfaceManager>.Instance;
        if (m_userInterfaceManager == null)
        {
            DKCLog.Error("GameSceneInitialiser: the Game scene has no UserInterfaceManager");
            return;
        }

        m_userInterfaceManager.Initialise();
    }

    protected override void OnDestroy()
    {
        if (m_userInterfaceManager != null)
        {
            m_userInterfaceManager.Shutdown();
            m_userInterfaceManager = null;
        }

        base.OnDestroy();
    }
}
