/*
 * Drives one limited-time offer icon. Each frame it re-fetches the offer from the manager when it
 * is missing or expired, shows or hides the timer and button according to ShouldShow, and rewrites
 * the timer only when the whole number of seconds changes. The Visuals setter copies references
 * from a spawned visuals object and hooks up its click. Populate stores the offer and product ID
 * and runs Update immediately.
 */
using UnityEngine;
using UnityEngine.UI;

public class LimitedTimeOfferDisplay : MonoBehaviour
{
    [SerializeField]
    Text m_timerText;
    [SerializeField]
    GameObject m_timerParent;
    [SerializeField]
    GameObject m_buttonParent;

    LimitedTimeOfferManager m_offerManager;

    string m_productId;
    LimitedTimeOffer m_offer;

    LimitedTimeOfferDisplayVisuals m_visuals;

    /// <summary>
    /// -1 never matches a floored seconds value of 0 or more, so the first shown frame always
    /// writes the timer.
    /// </summary>
    int m_lastSeconds = -1;

    public LimitedTimeOfferDisplayVisuals Visuals
    {
        get
        {
            return m_visuals;
        }
        set
        {
            m_visuals = value;
            // These override any serialized references with the visuals object's own.
            m_timerText = m_visuals.m_timerText;
            m_timerParent = m_visuals.m_timerParent;
            m_buttonParent = m_visuals.gameObject;
            m_visuals.m_button.OnClick.AddListener(_Pressed);
        }
    }

    private void Start()
    {
        m_offerManager = ManagerCollection.Get<LimitedTimeOfferManager>();
    }

    public void Populate(LimitedTimeOffer offer)
    {
        m_offer = offer;
        m_productId = offer.ProductId;
        Update();
    }

    private void Update()
    {
        // If Populate runs before Start, this clears the offer; it is fetched again by product ID
        // once the manager is cached.
        if(m_offerManager == null || m_productId == null)
        {
            m_offer = null;
            return;
        }
        if(m_offer == null || m_offer.IsExpired)
        {
            m_offer = m_offerManager.GetOfferByProductID(m_productId);
        }

        if (ShouldShow())
        {
            m_timerParent.Show();
            m_buttonParent.Show();

            // Floors the remaining time, for example 59.8 becomes 59, so the text changes once per
            // second.
            int seconds = Mathf.FloorToInt((float)m_offer.SecondsRemaining);

            if (seconds != m_lastSeconds)
            {
                m_timerText.SetText(m_offer.SecondsRemaining.TimeToString());
                m_lastSeconds = seconds;
            }
        }
        else
        {
            m_timerParent.Hide();
            m_buttonParent.Hide();
        }
    }

    private bool ShouldShow()
    {
        // Purchased offers stay visible only if they are consumable.
        bool show = m_offer != null 
                    && m_offerManager.ShouldShowIcon(m_offer)
                    && ! m_offer.IsExpired
                    && ( ! m_offer.HasBeenPurchased || m_offer.Consumable );

        return show;
    }

    /// <summary>
    /// The click position is not used; the popup is looked up by the stored product ID.
    /// </summary>
    public void _Pressed(Vector3 unused)
    {
        m_offerManager.ShowOfferPopupForProductID(m_productId, LimitedTimeOfferPopup.Origin.icon);
    }
}
