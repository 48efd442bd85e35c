/*
 * Combines two purchase sources, the subscription and the monthly card, into one investor status.
 * Initialise subscribes to both managers' change events, and Shutdown removes the same handlers.
 * Each handler stores its own flag and raises StatusChanged with the combined value, while
 * PostLoadProfile seeds the card flag from the stored card.
 */
using System;
using System.Linq;
using UnityEngine;
using Clicker.Core;

public class InvestorManager : MonoBehaviour, IInitialised, IProfileDelegate
{
	public const string SubscriptionID = "InvestmentScheme";	// Subscription ID
	public const string MonthlyCardID = "MonthlyInvestmentPlan";	// Monthly Card ID
	private bool m_active;
    private bool m_cardActive;
    /// <summary>
    /// True while either source is active.
    /// </summary>
    public bool IsInvestor { get { return (m_active || m_cardActive); } }

	/// <summary>
	/// Starts as an empty delegate, so it can be invoked without a null check. It is raised on
	/// every matching change, even when the combined value stays the same.
	/// </summary>
	public Action<bool> StatusChanged = (a) => { }; //<-- when the.... invest status changes! from true to false or vice versa

    public void Initialise()
    {
        ManagerCollection.Get<SubscriptionManager>().SubscriptionChanged += HandleSubscriptionChanged;

        ManagerCollection.Get<MonthlyCardManager>().CardChanged += HandleMonthlyCardChanged;
    }

    public void Shutdown()
    {
        ManagerCollection.Get<SubscriptionManager>().SubscriptionChanged -= HandleSubscriptionChanged;
        ManagerCollection.Get<MonthlyCardManager>().CardChanged -= HandleMonthlyCardChanged;
    }

    private void HandleSubscriptionChanged(string ID, bool subscribed)
    {
        if (ID == SubscriptionID)
        {
            m_active = subscribed;
            DKCLog.Debug(string.Format("InvestorManager: {0} active = {1}", SubscriptionID, subscribed));

			StatusChanged(IsInvestor);

        }
    }

    private void HandleMonthlyCardChanged(string ID, bool active)
    {
        if (ID == MonthlyCardID)
        {
            m_cardActive = active;
            DKCLog.Debug(string.Format("InvestorManager: {0} active = {1}", MonthlyCardID, active));

			StatusChanged(IsInvestor);

        }
    }

    #region IProfileDelegate
    public string Id { get { return this.GetType().Name; } }

    /// <summary>
    /// Nothing is saved here; both flags are rebuilt from the events and from PostLoadProfile.
    /// </summary>
    public void SaveProfile()
    {

    }

    public void LoadProfile()
    {

    }

    public void PostLoadProfile()
    {
        var monthlyCardManager = ManagerCollection.Get<MonthlyCardManager>();
        var card = monthlyCardManager.GetMonthlyCard(MonthlyCardID);

        if (card != null)
        {
            // The card counts as active only while it has daily rewards left; with no stored card
            // the flag keeps its default of false.
            HandleMonthlyCardChanged(
                MonthlyCardID,
                card.DailyRewardsRemaining > 0
            );
        }
	}
    #endregion
}
