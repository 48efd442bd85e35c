using UnityEngine;

/// <summary>
/// A class for communicating to the top bar shop toppers
/// </summary>
public class BasicTopBar : MonoBehaviour {
    /// <summary>
    /// The canvas the topbar is on
    /// </summary>
    [SerializeField]
    private Canvas m_canvas;
    /// <summary>
    /// The popup that the topbar is on
    /// </summary>
    private Popup m_popup;

    /// <summary>
	/// Initialize the top bar
	/// </summary>
    /// <param name="popup">Popup that the top bar is on</param>
	public void Initialize(Popup popup) {
        // One sorting order above the popup's canvas, so the top bar draws on top of it.
        m_canvas.sortingOrder = popup.PopupCanvas.sortingOrder + 1;
        m_popup = popup;
    }

    /// <summary>
    /// The gems button was pressed
    /// </summary>
    public void _OnHardCurrencyClicked() {
        GoToStore(PurchaseManager.StorePosition.Gems);
    }

    /// <summary>
    /// The gold button was pressed
    /// </summary>
    public void _OnSoftCurrencyClicked()
    {
        GoToStore(PurchaseManager.StorePosition.Gold);
    }
    
    /// <summary>
    /// Move to the store at a specific position. If the popup is already open, just snap instead (since closing it would make that quite to close)
    /// </summary>
    /// <param name="storePosition"></param>
    void GoToStore(PurchaseManager.StorePosition storePosition) {

        //For now have all of these close the popup. Might be jarring if it is opened already
        m_popup.Close();
        // The owning popup is closed on every click, before the store check.
        var sceneManager = ManagerCollection.Get<SceneTransitionManager>();
        // Outside the store, the position is queued and the store is opened. Inside it, the store
        // popup already open is snapped instead of reopened.
        if (sceneManager.CurrentSectionType != PopupType.Store)
        {
            // The position is queued before ShowOrHidePopup is called.
            ManagerCollection.Get<PurchaseManager>().SetQueueScoreState(storePosition);
            sceneManager.ShowOrHidePopup(PopupType.Store);
        }
        else
        {
            var popup = sceneManager.GetCurrentPopup<StorePopup>();
            // If the current popup is not a StorePopup, the click only closes m_popup.
            if (popup != null)
            {
                popup.SnapToPosition(storePosition);
            }
        }
    }
}
