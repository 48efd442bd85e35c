/*
 * Fills the subscription card from a catalogue product: a title from the product's key property, a
 * fixed height, policy links and a bonus label. It then shows either a subscribed banner with a
 * greeting or a price and subscribe button, depending on whether SubscriptionManager reports the
 * product as active. Purchase buys the product cached by Populate, so Populate has to run first.
 * SetSubtitleText is static and needs no instance.
 */
using MelriLor.Core;
using MelriLor.Core.Social;
using MelriLor.Core.Storage;
using MelriLor.Core.Storage.GameData.Cloud;
using MelriLor.Core.Storage.ClientEventEmitter;
using MelriLor.Localisation;
using MelriLor.PCubed.Services;
using UnityEngine;
using UnityEngine.UI;

public class SubscriptionPopulator : MonoBehaviour {
    [SerializeField]
    private LocaliseText m_titleText = null;

    [SerializeField]
    private LocaliseText m_disclaimerText = null;

    [SerializeField]
    private Text m_subtitleText = null;

    [SerializeField]
    private DKCButton m_subscribeButton = null;

    [SerializeField]
    private Text m_pricing = null;

    [SerializeField]
    private Text m_multiplierBonus = null;

    [SerializeField]
    private GameObject m_subscribedBanner = null;

    [SerializeField]
    private GameObject m_loadingSpinner = null;

    [SerializeField]
    private GameObject m_privacyLink = null;

    [SerializeField]
    private GameObject m_termsLink = null;

    private MelriLor.Store.StoreProduct m_product = null;
    public void Populate(StorePopup store, MelriLor.Store.StoreProduct product, CTAAnalyticGenerator.CTACategory carrotedCategory) {
        // Cache a reference to the product.
        m_product = product;
        // A product without a "key" property falls back to a fixed key, so the title is still set.
        string translationKey;
        if (!product.Properties.TryGetValue("key", out translationKey)) {
            translationKey = "NOT AVAILABLE";
        }

        m_titleText.SetKey(translationKey);
        m_disclaimerText.SetKey("SUBSCRIPTION_DISCLAIMER_ANDROID");

        RectTransform rt = this.gameObject.GetComponent<RectTransform>();
        // The card is resized to 705 units tall on every fill, whatever its authored size.
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 705f);

        m_privacyLink.Show();
        m_termsLink.Show();
        m_multiplierBonus.SetText("×2");

        var subscriptionManager = ManagerCollection.Get<SubscriptionManager>();
        bool hasSub = subscriptionManager.IsActive(product.Identifier);
            
        // An active subscription gets the personal greeting and no price; otherwise the card gets
        // the generic subtitle and live pricing.
        if (hasSub) {
            SetSubtitleText(m_subtitleText);
        }
        else {
            m_subtitleText.text = Localisation.Instance.Translate("SUBSCRIPTION_SUBTITLE");
            PopulatePricing();
        }

        // The button and price show only when not subscribed, and the banner only when subscribed.
        m_subscribeButton.gameObject.SetActive(!hasSub);
        m_pricing.gameObject.SetActive(!hasSub);
        m_subscribedBanner.SetActive(hasSub);
    }

    /// <summary>
    /// The alias is used only when the user service has a current user with an alias and a
    /// non-empty value is stored under the pvp name key. The greeting shows the account alias, not
    /// the stored value. If any piece is missing, the no-name text is used.
    /// </summary>
    public static void SetSubtitleText(Text subtitleText) {
        string userName = null;

        // Load the user details and decide which subtitle text to show in the UI.
        var user = ManagerCollection.Get<OnlineServiceManager>().GetPCubedService<UserService>();
        if (user != null && user.CurrentUser != null && user.CurrentUser.Alias != null) {
            // Check for PvP username. If non-existent, the subtitle uses the unnamed account text.
            string personaAlias = (string)KeyValueStorage.GetValue(
                    "dkc.pvp.name",
                    string.Empty
                );

            bool pvpNameExists = !string.IsNullOrEmpty(personaAlias);
            if (pvpNameExists) {
                userName = user.CurrentUser.Alias;
            }
        }

        if (userName != null) {
            subtitleText.text = Localisation.Instance.TranslateWithParameter("SUBSCRIPTION_SUBTITLE_SUBSCRIBED", userName);
        } else {
            subtitleText.text = Localisation.Instance.Translate("SUBSCRIPTION_SUBTITLE_SUBSCRIBED_NONAME");
        }
    }

    /// <summary>
    /// Returns early only when both the button and the price label are absent. With IAP enabled,
    /// the spinner shows until both pricing data and the service connection are present; then the
    /// button becomes a call to action and the localised price is shown. If any condition fails,
    /// the button is disabled and the price is blanked; for example, IAP on but not yet connected
    /// leaves the spinner on and the button disabled.
    /// </summary>
    private void PopulatePricing() 
    {
        if (m_subscribeButton == null && m_pricing == null) {
            return;
        }

        bool hasPricing = m_product.DefaultPurchaseInformation != null && m_product.DefaultPurchaseInformation.Pricing != null;
        bool storeInitialised = ManagerCollection.Get<OnlineServiceManager>().IsPCubedConnected();
        bool iapEnabled = ManagerCollection.Get<RestrictionsManager>().Restrictions.EnableIAP;

        if (m_loadingSpinner != null) {
            m_loadingSpinner.SetActive(iapEnabled && (!hasPricing || !storeInitialised));
        }

        if (iapEnabled && hasPricing && storeInitialised) {
            m_subscribeButton.SetState(DKCButton.ButtonStates.CTA);
            if (m_pricing != null) {
                string price = m_product.DefaultPurchaseInformation.Pricing.GetLocalisedPrice();
                m_pricing.text = Localisation.Instance.TranslateWithParameter("SUBSCRIPTION_PRICE", price);
            }
        }
        else {
            if (m_subscribeButton != null) {
                m_subscribeButton.SetState(DKCButton.ButtonStates.Disabled);
            }

            if (m_pricing != null) {
                m_pricing.SetText(string.Empty);
            }
        }
    }

    /// <summary>
    /// Uses the product cached by the last Populate call, with empty analytics data.
    /// </summary>
    public void Purchase() {
        var purchaseManager = ManagerCollection.Get<PurchaseManager>();

        purchaseManager.PurchaseProduct(m_product, default(PurchaseManager.PurchaseAnalyticsData), false);

        // track button event
        MelriLor.Core.Singleton<Tracking>.Instance.SendButtonActionEvent(FunnelData.FunnelType.Monetization, Tracking.Button.PressesButton);
    }

    public void PrivacyPolicyOnClick() {
        Application.OpenURL("http://studio.example/privacy-policy/");
    }

    public void TermsOfUseOnClick() {
        Application.OpenURL("http://studio.example/terms-of-use/");
    }
}
