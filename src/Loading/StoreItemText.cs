/*
 * Shows a real money product's localised price on a purchase button and on cost texts, along with
 * its sale and loading state. PopulateText works out whether the product's pricing is loaded,
 * whether IAP is enabled and online, and whether a sale price differs from the default price. It
 * then toggles the old price, spinner and badge, and either shows prices with an enabled button or
 * disables the button and clears the text.
 */
using MelriLor.Localisation;
using MelriLor.Store;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Representation of the text of a real money item, i.e. localised price and whether it is discounted
/// </summary>
[Serializable]
public class StoreItemText
{
    [SerializeField]
    private Text m_oldCostText;

    [SerializeField]
    private Text[] m_costText;

    [SerializeField]
    private DKCButton m_purchaseButton;

	[SerializeField]
    private GameObject m_loadingSpinner;

    [SerializeField]
    private GameObject m_nowBadge;

    /// <summary>
    /// Passes the same product as the sale product, so the sale price comes from a named purchasing
    /// inside that product.
    /// </summary>
    public void PopulateText(StoreProduct product, string bundleName)
    {
        PopulateText(product, product, bundleName);
    }

    /// <summary>
    /// With no sale product, purchasing stays null, so no sale is shown and only the default price
    /// is used.
    /// </summary>
    public void PopulateText(StoreProduct product, StoreProduct saleProduct = null, string salePurchasingName = null)
    {
        // Nothing is done when neither the button nor the cost texts are assigned.
        if (m_purchaseButton == null && m_costText == null)
        {
            return;
        }

        // Loaded means the product's default purchase information and its pricing both exist.
        bool productLoaded = (product.DefaultPurchaseInformation != null && product.DefaultPurchaseInformation.Pricing != null);

        Purchasing purchasing = null;
		if (saleProduct != null)
        {
            if (salePurchasingName != null)
            {
                purchasing = saleProduct.GetPurchasingByName(salePurchasingName);
            }
            else
            {
                purchasing = saleProduct.PurchaseInformation;
            }
            // With a sale product, the sale purchasing and its pricing must also exist before the
            // product counts as loaded.
            productLoaded &= (purchasing != null && purchasing.Pricing != null);
        }

        bool isPCubedConnected = ManagerCollection.Get<OnlineServiceManager>().IsPCubedConnected();
        
        RestrictionsManager restrictionsManager = ManagerCollection.Get<RestrictionsManager>();

        bool enableIAP = restrictionsManager.Restrictions.EnableIAP;

        // Buying needs both the IAP restriction enabled and an online connection; the loaded state
        // is checked separately.
        bool canPurchase = enableIAP && isPCubedConnected;

        bool purchasable = canPurchase && productLoaded;

        // A sale exists only when the sale price differs from the default price. For example, 2.99
        // against a default of 4.99 is a sale, while an equal price is not.
        bool hasSale = purchasing != null && purchasing.Pricing != null && purchasing.Pricing.GetPrice() != product.DefaultPurchaseInformation.Pricing.GetPrice();

        if (m_oldCostText != null)
        {
            m_oldCostText.gameObject.SetActive(purchasable && saleProduct != null && hasSale);
        }

		if (m_loadingSpinner != null)
		{
			// The spinner appears only while IAP is enabled and either the pricing or the
			// connection is missing.
			m_loadingSpinner.SetActive(enableIAP && (!productLoaded || !isPCubedConnected));
		}

         if (m_nowBadge != null)
        {
            // Unlike the old price, this badge does not require the pricing to be loaded, only
            // that a differing sale price was found.
            m_nowBadge.SetActive(canPurchase && purchasing != null && hasSale);
        }

        if (purchasable)
        {
            if (!hasSale)
            {
                // no sale
                if (m_purchaseButton != null)
                {
                    //Set button state to normal
                    m_purchaseButton.SetState(DKCButton.ButtonStates.Normal);
                    //Set button text
                    m_purchaseButton.SetText(product.DefaultPurchaseInformation.Pricing.GetLocalisedPrice());
                }
                if (m_costText != null)
                    m_costText.SetText(product.DefaultPurchaseInformation.Pricing.GetLocalisedPrice());
            }
            else
            {
                // on sale
                if (m_oldCostText != null)
                {
                    // On sale, the old cost shows the default price and the button and cost texts
                    // show the sale price.
                    m_oldCostText.SetLocalisedTextParams(product.DefaultPurchaseInformation.Pricing.GetLocalisedPrice());
                }

                if (m_purchaseButton != null)
                {
                    m_purchaseButton.SetText(purchasing.Pricing.GetLocalisedPrice());
                }
                if (m_costText != null)
                    m_costText.SetText(purchasing.Pricing.GetLocalisedPrice());
            }
        }
        else
        {
            // Not purchasable disables the button and blanks the cost texts; the button's existing
            // text is left unchanged.
            if (m_purchaseButton != null)
            {
                m_purchaseButton.SetState(DKCButton.ButtonStates.Disabled);
		    }

            m_costText?.SetText("");
        }
    }
}
