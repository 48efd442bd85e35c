/*
 * Tracks the monthly card and two saved upsell flags that decide when a days-left or an expiry
 * upsell may appear. Card change events set or clear the cached card and arm the flags, and the
 * CanShow methods combine a flag with the card's remaining daily rewards. LoadProfile restores the
 * flags, and PostLoadProfile then fetches the card.
 */
using UnityEngine;
using Clicker.Core;

public class MonthlyInvestmentManager : MonoBehaviour, IInitialised, IProfileDelegate
{
    public const string MonthlyCardID = "MonthlyInvestmentPlan";    // Monthly Card ID

    private bool m_daysLeftUpsellReady;
    /// <summary>
    /// The public setter lets callers disarm the flag; its value is saved with the profile.
    /// </summary>
    public bool DaysLeftUpsellReady
    {
        get { return m_daysLeftUpsellReady; }
        set { m_daysLeftUpsellReady = value; }
    }

    private bool m_expireUpsellReady;
    public bool ExpireUpsellReady
    { 
        get { return m_expireUpsellReady; } 
        set { m_expireUpsellReady = value; }
    }

    private MonthlyCard m_card;

    /// <summary>
    /// Reads 0 when no card is cached, which CanShowExpireUpsell treats the same as a used-up card.
    /// </summary>
    public int DailyRewardsRemaining
    {
        get
        {
            if (m_card != null)
            {
                return m_card.DailyRewardsRemaining;
            }

            return 0;
        }
    }

    public void Initialise()
    {

        ManagerCollection.Get<MonthlyCardManager>().CardChanged += HandleCardChanged;

    }

    public void Shutdown()
    {
        ManagerCollection.Get<MonthlyCardManager>().CardChanged -= HandleCardChanged;
    }

    public void HandleCardChanged(string ID, bool active)
    {
        if (ID == MonthlyCardID)
        {
            m_card = active ? ManagerCollection.Get<MonthlyCardManager>().GetMonthlyCard(MonthlyCardID) : null;

            // Activation arms both upsells, but deactivation clears only the days-left one. The
            // expiry upsell stays armed, and with the card now null, CanShowExpireUpsell returns
            // true.
            if (active)
            {
                m_daysLeftUpsellReady = true;
                m_expireUpsellReady = true;
            }
            else
            {
                m_daysLeftUpsellReady = false;
            }
        }
    }

    public bool CanShowExpireUpsell()
    {
        return m_expireUpsellReady && DailyRewardsRemaining == 0;
    }

    public bool CanShowDaysLeftUpsell()
    {
        // Open only with 1 to 6 daily rewards left: 3 remaining passes, while 0 or 7 does not.
        return m_daysLeftUpsellReady && 0 < DailyRewardsRemaining && DailyRewardsRemaining < 7;
    }

    #region IProfileDelegate
    public string Id { get { return this.GetType().Name; } }

    public void SaveProfile()
    {
        MelriLor.Core.Storage.KeyValueStorage.SetValue("MonthlyInvestmentManager.DaysLeftUpsellIsReady", m_daysLeftUpsellReady);
        MelriLor.Core.Storage.KeyValueStorage.SetValue("MonthlyInvestmentManager.ExpireUpsellIsReady", m_expireUpsellReady);
    }

    public void LoadProfile()
    {
        m_daysLeftUpsellReady = MelriLor.Core.Storage.KeyValueStorage.GetValue("MonthlyInvestmentManager.DaysLeftUpsellIsReady", false);
        m_expireUpsellReady = MelriLor.Core.Storage.KeyValueStorage.GetValue("MonthlyInvestmentManager.ExpireUpsellIsReady", false);
    }

    public void PostLoadProfile()
    {
        // The card is fetched whether or not it is active, unlike in HandleCardChanged.
        m_card = ManagerCollection.Get<MonthlyCardManager>().GetMonthlyCard(MonthlyCardID);
    }
#endregion
}
