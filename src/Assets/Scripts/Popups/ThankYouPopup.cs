/*
 * Shows a confirmation after a purchase, using one of three displays chosen by the product: the
 * loyalty pack item, a gem pack item with its sale product, or a generic first-time offer panel.
 * All three are hidden in Awake, so only the chosen one becomes visible. Initialise changes
 * nothing when it gets a null product.
 */
using MelriLor.Core;
using MelriLor.Core.Storage.ClientEventEmitter;
using MelriLor.Localisation;
using UnityEngine;

public class ThankYouPopup : Popup
{
    [SerializeField]
    IAPGemStoreItemPopulator m_gemPackPopulator = null;

    [SerializeField]
    IAPChestStoreItemPopulator m_loyaltyPackPopulator = null;

    [SerializeField]
    GameObject m_firstTimeOfferObject;

    [SerializeField]
    LocaliseText m_firstTimeOfferText;

    [SerializeField]
    private string m_continueStringKey;

    [SerializeField]
    private string m_collectStringKey;

    [SerializeField]
    private DKCButton m_continueButton;

    MelriLor.Store.StoreProduct m_product = null;

    protected override void Awake()
    {
        base.Awake();

        m_gemPackPopulator.Hide();
        m_loyaltyPackPopulator.Hide();
        m_firstTimeOfferObject.Hide();
    }

    public void Initialise(MelriLor.Store.StoreProduct product, MelriLor.Store.StoreProduct saleProduct, LimitedTimeOffer offer, bool hasReward = false)
    {
        if (product == null)
        {
            return;
        }

        // Cache a reference to the product.
        m_product = product;
        // The loyalty pack is matched by identifier and gem packs by category; each item is shown
        // only if its Populate call reports success.
        if (product.Identifier == "LoyaltyPack")
        {
            if (m_loyaltyPackPopulator.Populate(product, null, offer))
            {
                m_loyaltyPackPopulator.Show();
            }
        }
        else if (product.Category == "GemPack")
        {
            if (m_gemPackPopulator.Populate(null, m_product, saleProduct))
            {
                m_gemPackPopulator.Show();
            }
        }
        else
        {
            if (m_firstTimeOfferObject != null)
            {
                m_firstTimeOfferObject.Show();
                bool hasKey = product.Properties.ContainsKey("key");
                if (hasKey)
                {
                    m_firstTimeOfferText.SetKey(product.Properties["key"]);
                }
                m_firstTimeOfferText.SetVisible(m_firstTimeOfferText);
            }
            // Only this third branch sets the continue button label: the collect key when
            // hasReward is true, the continue key otherwise.
            m_continueButton.SetLocalisedText(hasReward ? m_collectStringKey: m_continueStringKey);
        }
    }
}
