using UnityEngine;

/// <summary>
/// The bar of buttons at the bottom of the game screen: store, PvP hub and prestige.
/// </summary>
public class BottomBar : MonoBehaviour
{
    [SerializeField]
    private GameObject m_content = null;

    [SerializeField]
    private GameObject m_storeButton = null;

    [SerializeField]
    private GameObject m_pvpHubButton = null;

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

    //Called By Button
    public void OnPrestigeClicked()
    {
        ManagerCollection.Get<SceneTransitionManager>().ShowOrHidePopup(PopupType.Prestige);
    }
}
