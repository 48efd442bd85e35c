/*
 * Follows the single card whose product ID is "MonthlyCard" and decides when its upsell popups may
 * show. It listens to MonthlyCardManager.CardChanged, which keeps its card reference current and
 * arms or disarms the upsell flags. Of the three flags, only the two ready flags are saved.
 * PostLoadProfile picks up the card again from MonthlyCardManager.
 */
using MelriLor.Core.Storage;
using Clicker.Core;
using UnityEngine;
using MelriLor.Store;

public class MonthlyGemCardManager : MonoBehaviour, IInitialised, IProfileDelegate {
    /// <summary>
    /// The same constant is matched as a product ID in HandleCardChanged and as a store category in
    /// PricingAvailable.
    /// </summary>
    public const string MonthlyCardID = "MonthlyCard";

    private bool m_daysLeftUpsellReady = false;
    public bool DaysLeftUpsellReady { get { return m_daysLeftUpsellReady; } set { m_daysLeftUpsellReady = value; } }

    private bool m_expireUpsellReady = false;
    public bool ExpireUpsellReady { get { return m_expireUpsellReady; } set { m_expireUpsellReady = value; } }

    private bool m_daysHaveBeenCollected = false;
    public bool DaysHaveBeenCollected { get { return m_daysHaveBeenCollected; } set { m_daysHaveBeenCollected = value; } }

    MonthlyCard m_card;

    public int DailyRewardsRemaining {
        get {
            if (m_card != null) {
                return m_card.DailyRewardsRemaining;
            }
            else {
                return 0;
            }
        }
    }

    public void Initialise() {
        ManagerCollection.Get<MonthlyCardManager>().CardChanged += HandleCardChanged;
    }

    public void Shutdown() {
        ManagerCollection.Get<MonthlyCardManager>().CardChanged -= HandleCardChanged;
    }

    /// <summary>
    /// A purchase arms both upsells. Expiry clears the card and disarms the days-left upsell but
    /// leaves the expire upsell armed, and DailyRewardsRemaining then reads 0, so
    /// CanShowExpireUpsell can become true.
    /// </summary>
    public void HandleCardChanged(string ID, bool active) {
        if (ID == MonthlyCardID) {
            m_card = (active) ? ManagerCollection.Get<MonthlyCardManager>().GetMonthlyCard(MonthlyCardID) : null;
          
            if(active) {
                m_daysLeftUpsellReady = true;
                m_daysHaveBeenCollected = false;
                m_expireUpsellReady = true;

            }
            else {
                m_daysLeftUpsellReady = false;
                m_daysHaveBeenCollected = false;
            }

            Tracking.TrackUserGroupAnalytics();
        }

    }

    /// <summary>
    /// Intended to be called when the hud loads or when the player looks at the inbox
    /// </summary>
    public void ShowDaysLeftUpsell() {

        // The popup shows at most once per arming, only after days have been collected and only
        // with 1 to UPSELL_DAYS rewards left.
        if(m_daysLeftUpsellReady && m_daysHaveBeenCollected && 0 < DailyRewardsRemaining && DailyRewardsRemaining <= MonthlyCardManager.UPSELL_DAYS) {
            m_daysLeftUpsellReady = false;
            StartCoroutine(MonthlyCardUpsellPopup.ShowCoroutine(this, m_card.DailyRewardsRemaining));
        }

        // The collected flag is cleared on every call, so the next call needs a fresh collection
        // before it can show the popup.
        m_daysHaveBeenCollected = false;
    }

    public static bool PricingAvailable() {
        var manager = ManagerCollection.Get<PurchaseManager>();

        string monthlyCardID = MonthlyGemCardManager.MonthlyCardID;
        for (int i = 0; i < manager.Catalogue.Products.Count; i++)
        {
            StoreProduct prod = manager.Catalogue.Products[i];
            if(prod.Category == monthlyCardID
                && prod.PurchaseInformation != null
                && prod.PurchaseInformation.Pricing != null)
            {
                return true;
            }
        }
        return false;
    }

    public bool CanShowExpireUpsell() {
        return m_expireUpsellReady && DailyRewardsRemaining == 0;
    }

    public bool CanShowDaysLeftUpsell() {
        // This uses a strict comparison, so it is true for 1 to UPSELL_DAYS minus 1 rewards left.
        return m_daysLeftUpsellReady && 0 < DailyRewardsRemaining && DailyRewardsRemaining < MonthlyCardManager.UPSELL_DAYS;
    }

    #region Save/Load

    public string Id {
        get {
            return this.GetType().Name;
        }
    }

    public void SaveProfile() {
        KeyValueStorage.SetValue("MonthlyGemCardManager.DaysLeftUpsellIsReady", m_daysLeftUpsellReady);
        KeyValueStorage.SetValue("MonthlyGemCardManager.ExpireUpsellIsReady", m_expireUpsellReady);
    }

    public void LoadProfile() {
        m_daysLeftUpsellReady = (bool)KeyValueStorage.GetValue("MonthlyGemCardManager.DaysLeftUpsellIsReady", false);
        m_expireUpsellReady = (bool)KeyValueStorage.GetValue("MonthlyGemCardManager.ExpireUpsellIsReady", false);
    }

    public void PostLoadProfile() {
        // This is null if MonthlyCardManager has no card with this ID when the call runs.
        m_card = ManagerCollection.Get<MonthlyCardManager>().GetMonthlyCard(MonthlyCardID);
    }
    #endregion
}
