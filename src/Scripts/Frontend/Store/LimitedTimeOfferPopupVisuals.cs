/*
 * Prefab-side relay for the limited time offer popup. SpawnVisuals sets Popup, and its button
 * handlers then forward to that popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class LimitedTimeOfferPopupVisuals : MonoBehaviour
{
    /// <summary>
    /// LimitedTimeOfferPopup reads this populator and uses it in place of its own.
    /// </summary>
    [SerializeField] private IAPChestStoreItemPopulator m_chestStoreItem;

    public IAPChestStoreItemPopulator ChestStoreItemPopulator
    {
        get { return m_chestStoreItem; }
    }

    private LimitedTimeOfferPopup m_popup;

    public LimitedTimeOfferPopup Popup
    {
        get { return m_popup; }
        set { m_popup = value; }
    }

    public void _Purchase()
    {
        m_popup._Purchase();
    }

    public void _Close()
    {
        m_popup._Close();
    }
}
