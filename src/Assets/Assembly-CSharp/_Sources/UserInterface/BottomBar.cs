using UnityEngine;

/// <summary>
/// The bar of buttons at the bottom of the game screen: store, PvP hub, prestige and the daily login calendar (shown
/// once its game area is open).
/// </summary>
public class BottomBar : MonoBehaviour
{
    [SerializeField]
    private GameObject m_content = null;

    [SerializeField]
    private GameObject m_storeButton = null;

    [SerializeField]
    private GameObject m_pvpHubButton = null;

    [SerializeField]
    private GameObject m_dailyLoginButton = null;

    private void OnEnable()
    {
        GameAreaManager gameAreaManager = ManagerCollection.Get<GameAreaManager>();
        gameAreaManager.OnGameAreaUpdated += OnGameAreaUpdated;
        OnGameAreaUpdated(gameAreaManager.GetArea(GameAreas.DailyLogin));
    }

    private void OnDisable()
    {
        GameAreaManager gameAreaManager = ManagerCollection.Get<GameAreaManager>();
        if (gameAreaManager != null)
        {
            gameAreaManager.OnGameAreaUpdated -= OnGameAreaUpdated;
        }
    }

    private void OnGameAreaUpdated(IGameAreaState state)
    {
        if (state.GameArea == GameAreas.DailyLogin)
        {
            m_dailyLoginButton.SetActive(state.IsAvailable);
        }
        // The store and PvP hub buttons show as their areas open
        RefreshButtons();
    }

    public void Show(bool visible)
    {
        GameObject content = m_content != null ? m_content : gameObject;
        content.SetActive(visible);

        if (visible)
        {
            RefreshButtons();
        }
    }

    private void RefreshButtons()
    {
        GameAreaManager gameAreaManager = ManagerCollection.Get<GameAreaManager>();
        if (gameAreaManager == null)
        {
            return;
        }

        if (m_storeButton != null)
        {
            m_storeButton.SetActive(gameAreaManager.GetArea(GameAreas.IAPStore).IsAvailable);
        }
        if (m_pvpHubButton != null)
        {
            m_pvpHubButton.SetActive(gameAreaManager.GetArea(GameAreas.PvPRaids).IsAvailable);
        }
    }

    //Called By Button
    public void OnStoreClicked()
    {
        ManagerCollection.Get<SceneTransitionManager>().ShowOrHidePopup(PopupType.Store);
    }

    //Called By Button
    public void OnPvPHubClicked()
    {
        ManagerCollection.Get<SceneTransitionManager>().ShowOrHidePopup(PopupType.PvPHub);
    }

    //Called By Button: the daily login calendar
    public void OnDailyLoginClicked()
    {
        ManagerCollection.Get<SceneTransitionManager>().ShowOrHidePopup(PopupType.Mission);
    }

    //Called By Button
    public void OnPrestigeClicked()
    {
        ManagerCollection.Get<SceneTransitionManager>().ShowOrHidePopup(PopupType.Prestige);
    }
}
