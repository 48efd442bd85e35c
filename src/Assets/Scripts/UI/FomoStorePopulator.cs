using UnityEngine;

/// <summary>
/// The PvP hub's limited offers (FOMO store) section: badged while it holds offers the player hasn't seen.
/// </summary>
public class FomoStorePopulator : MonoBehaviour
{
    [SerializeField]
    private GameObject m_newOffersBadge = null;

    private FomoStoreManager m_manager = null;

    private void OnEnable()
    {
        m_manager = ManagerCollection.Get<FomoStoreManager>();
        if (m_manager != null)
        {
            m_manager.NewBadgeCleared += Refresh;
        }
        Refresh();
    }

    private void OnDisable()
    {
        if (m_manager != null)
        {
            m_manager.NewBadgeCleared -= Refresh;
        }
    }

    public void Refresh()
    {
        FomoStoreManager manager = m_manager != null ? m_manager : ManagerCollection.Get<FomoStoreManager>();
        if (m_newOffersBadge != null)
        {
            m_newOffersBadge.SetActive(manager != null && !manager.HasSeenNewOffers);
        }
    }
}
