/*
 * Fills one line item of the gem store from a product and an optional sale product, and sends
 * button presses to the owning StorePopup. Populate loads the reward, resets the view to the
 * normal offer state and writes the name, icon and premium currency. When a sale product is given,
 * the Product, Reward and name key come from the sale product. The icon always comes from the base
 * product.
 */
using MelriLor.Core;
using MelriLor.PCubed.Services;
using MelriLor.Store;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This is a populator script that is attached to the base line-item of the gems store.
/// Not used for limited time offers
/// </summary>
public class IAPGemStoreItemPopulator : MonoBehaviour
{
    [Serializable]
    public struct State
    {
        public GameObject m_container;
        public Text m_nameText;
        public Text m_currenyEarnedText;
        public Image m_image;
        public Text m_bonusCurrencyEarnedText;
        public Text m_bonusExpiryTimeText;
    }

    [SerializeField] private State m_normalOffer;
    [SerializeField] private State m_limitedTimeBonusOffer;
    [SerializeField] private Text m_nameText;
    [SerializeField] private StoreItemText m_costText;
    [SerializeField] private Text m_currenyEarnedText;
    [SerializeField] private Image m_image;
    [SerializeField] private GemIconData m_iconData;

    private StoreProduct m_product;
    private StoreProduct m_saleProduct;
    private StorePopup m_storeScreen;
    private RewardDefinition m_reward;

    private DateTime m_bonusExpiryTime;
    private State m_activeState;

    /// <summary>
    /// The sale product, when there is one, is what the store screen sees and buys.
    /// </summary>
    public StoreProduct Product => m_saleProduct == null ? m_product : m_saleProduct;
    public RewardDefinition Reward => m_reward;
    /// <summary>
    /// Gives "default" only for sale items. This matches the "default" passed to the cost text in
    /// Populate.
    /// </summary>
    public string PurchasingName => m_saleProduct == null ? null : "default";

    public bool Populate(StorePopup storeScreen, StoreProduct product, StoreProduct saleProduct = null)
    {
        m_storeScreen = storeScreen;
        m_product = product;
        m_saleProduct = saleProduct;
        // When a sale product exists, the second load overwrites both m_reward and success, so
        // only the sale product's result decides the outcome.
        bool success = PurchaseManager.LoadRewardFromProduct(m_product, out m_reward);
        if (m_saleProduct != null)
        {
            success = PurchaseManager.LoadRewardFromProduct(m_saleProduct, out m_reward);
        }

        if (!success)
        {
            gameObject.SetActive(false);
            return false;
        }

        m_costText.PopulateText(product, saleProduct, "default");

        int premiumCurrency = m_reward.PremiumCurrencyMin;
        int bonusPremiumCurrency = 0;

        m_activeState = m_normalOffer;
        // Resets the bonus state on every Populate. The expiry is set to now, and any pending
        // invoke of RefreshExpiryTime is cancelled so it can't update a reused line item.
        m_bonusExpiryTime = DKCTime.UtcNow;
        CancelInvoke("RefreshExpiryTime");

        m_limitedTimeBonusOffer.m_container.Hide();
        m_normalOffer.m_container.Show();

        if (m_saleProduct == null)
        {
            m_activeState.m_nameText.SetLocalisedText(m_product.Properties["key"]);
        }
        else
        {
            m_activeState.m_nameText.SetLocalisedText(m_saleProduct.Properties["key"]);
        }

        if (m_activeState.m_image != null && m_iconData != null)
        {
            m_activeState.m_image.SetImage(m_iconData.GetGemIcon(m_product.Identifier));
        }

        m_activeState.m_currenyEarnedText.SetText(premiumCurrency.CurrencyToString());

        if (m_activeState.m_bonusCurrencyEarnedText != null)
        {
            // bonusPremiumCurrency is zero on this path, so the bonus text object is deactivated.
            m_activeState.m_bonusCurrencyEarnedText.gameObject.SetActive(bonusPremiumCurrency > 0);
            m_activeState.m_bonusCurrencyEarnedText.SetText(bonusPremiumCurrency.CurrencyToString());
        }

        return true;
    }

    private void RefreshExpiryTime()
    {
        // The countdown is only shown when the server time is reliable. The remaining time is the
        // stored expiry minus the computed server time.
        TimeService timeService = MelriLor.PCubed.CoreObjectManager.ServiceManager.GetService<TimeService>();
        if (timeService.ServerTimeReliability == TimeService.Reliability.TimeReliable)
        {
            m_activeState.m_bonusCurrencyEarnedText.Show();
            m_activeState.m_bonusExpiryTimeText.Show();

            if (m_activeState.m_bonusExpiryTimeText != null)
            {
                TimeSpan timeRemaining = m_bonusExpiryTime - timeService.ComputedCurrentServerTime;
                m_activeState.m_bonusExpiryTimeText.text = TimeFormatter.TimeToString(timeRemaining);
            }
        }
        else
        {
            m_activeState.m_bonusCurrencyEarnedText.Hide();
            m_activeState.m_bonusExpiryTimeText.Hide();
        }
    }

    public void _Purchase()
    {
        if (m_storeScreen == null || m_product == null)
        {
            return;
        }

        // Passes this populator to the store screen. The guard stops presses that come before
        // Populate has set the screen and product.
        m_storeScreen.PurchaseItem(this);
    }
}
