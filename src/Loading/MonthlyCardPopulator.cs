/*
 * Fills the monthly card store panel from a store product and keeps its payout countdown running.
 * Populate reads the product's "key" and "sub_id" properties, looks up the subscription's daily
 * chest and the product's own chest, and shows the instant and 30-day premium currency amounts. It
 * then chooses between the first-purchase layout and the extend layout. That choice depends on
 * whether the player already owns the card or has flagged monthly-card inbox messages. When a card
 * with a daily chest is owned, a repeating RefreshTime call counts down to the next payout and
 * calls Populate again once it reaches zero.
 */
using MelriLor.Core;
using MelriLor.Store;
using System;
using UnityEngine;
using MelriLor.PCubed;
using System.Collections.Generic;
using MelriLor.PCubed.Services;

/// <summary>
/// Script that populates the MonthlyCard Panel contents..
/// </summary>
public class MonthlyCardPopulator : MonoBehaviour
{
    /// <summary>
    /// Number of days the daily reward is multiplied by for the total shown. For example, a daily
    /// maximum of 100 premium currency displays as 3000.
    /// </summary>
    const int DAYS = 30;

    [SerializeField]
    private string m_expectedProductIdentifier;
    /// <summary>
    /// The product identifier ex Monthly1Card
    /// </summary>
    public string ExpectedProductIdentifier
    {
        get
        {
            return m_expectedProductIdentifier;
        }
    }

    [SerializeField]
    private MelriLor.Localisation.LocaliseText m_titleText;

    [SerializeField]
    private UnityEngine.UI.Text m_subtitleText;

    [Header("Left Area")]
    [SerializeField]
    private GameObject m_leftSide;

    [SerializeField]
    private UnityEngine.UI.Text m_nowText;
    [SerializeField]
    private UnityEngine.UI.Text m_totalText;

    [SerializeField]
    private StoreItemText m_costText;

    [SerializeField]
    private GameObject m_extendText;

    [SerializeField]
    private DKCButton m_buyButton;

    [SerializeField]
    private GameObject m_onlyBadge;


    [Header("Right Areas")]
    //Normal
    [SerializeField]
    private GameObject m_normalArea;

    //Remaining
    [SerializeField]
    private GameObject m_remainingArea;
    [SerializeField]
    private UnityEngine.UI.Text m_daysRemaining;
    [SerializeField]
    private GameObject m_nextPayoutString;
    [SerializeField]
    private UnityEngine.UI.Text m_nextPayoutTime;
    [SerializeField]
    private DKCButton m_collectButton;

    /// <summary>
    /// Set by Populate and read by RefreshTime, so the countdown only runs while an owned card was
    /// found on the last populate.
    /// </summary>
    private bool m_haveCard;
    private System.DateTime m_nextPayout;
    /// <summary>
    /// Last whole value written to the countdown text; Populate resets it to -1 so the first tick
    /// always writes.
    /// </summary>
    private double m_displayedSecondsRemaining;
    /// <summary>
    /// Kept so RefreshTime can call Populate again with the same product when the payout time
    /// passes.
    /// </summary>
    private StoreProduct m_product;
    private MonthlyCardManager m_manager;

    /// <summary>
    /// Can be called repeatedly, including from RefreshTime; each call re-reads the managers and
    /// rebuilds the whole panel state.
    /// </summary>
    public void Populate(MelriLor.Store.StoreProduct product)
    {
        m_manager = ManagerCollection.Get<MonthlyCardManager>();
        m_product = product;

        string loc;
        if (!product.Properties.TryGetValue("key", out loc))
        {
            // A missing "key" property still gives the title a key to look up, rather than leaving
            // the text from any earlier populate.
            loc = "NOT AVAILABLE";
        }
        m_titleText.SetKey(loc);


        string subscriptionIdStr;
        product.Properties.TryGetValue("sub_id", out subscriptionIdStr);
        // Without a subscription id no daily chest can be found, so the panel is hidden and
        // nothing else is set up.
        if (subscriptionIdStr == null)
        {
            DKCLog.Error("No sub_id defined for " + product.Identifier + "!");
            this.Hide();
            return;
        }

        ChestManager chests = ManagerCollection.Get<ChestManager>();
        RewardManager rewards = ManagerCollection.Get<RewardManager>();
        SubscriptionManager subscription = ManagerCollection.Get<SubscriptionManager>();

        SubscriptionDefinition subDef = subscription.Database.GetDefinitionByStringId(subscriptionIdStr, true);
        ChestDefinition dailyChestDef = chests.GetChestDefinition(subDef.DailyChestId);

        RewardDefinition dailyReward = null;
        // The daily reward stays null when the subscription has no daily chest; the total text and
        // the countdown are then skipped.
        if (dailyChestDef != null)
        {
            dailyReward = rewards.FindReward(dailyChestDef.RewardID);
        }

        Chest chest;
        RewardDefinition instantReward = null;
        // The instant reward comes from the chest attached to the product itself, not from the
        // subscription.
        if (PurchaseManager.LoadChestFromProduct(m_product, out chest))
        {
            instantReward = rewards.FindReward(chest.Definition.RewardID);
        }

        if (instantReward != null && m_nowText != null)
        {
            m_nowText.Show();
            m_nowText.text = instantReward.PremiumCurrencyMax.CurrencyToString();
        }

        if (dailyReward != null && m_totalText != null)
        {
            m_totalText.Show();
            // The total is the daily maximum times DAYS, so it assumes every daily payout reaches
            // the maximum.
            m_totalText.text = (dailyReward.PremiumCurrencyMax * DAYS).CurrencyToString();
        }

        m_costText.PopulateText(m_product);

        MonthlyCard monthlyCard = m_manager.GetMonthlyCard(product.Identifier);
        m_haveCard = (monthlyCard != null);

        // Stops any countdown from an earlier Populate, so that repeated calls do not stack
        // several RefreshTime repeats.
        CancelInvoke("RefreshTime");

        // Flagged inbox messages also switch to the extend layout, even when no card is currently
        // owned.
        if (m_haveCard || CardMessagesExist())
        {
            // display extend version
            if (m_subtitleText != null)
            {
                SubscriptionPopulator.SetSubtitleText(m_subtitleText);
            }

            m_normalArea.Hide();
            m_remainingArea.Show();
            m_extendText.Show();
            m_daysRemaining.Show();

            if (monthlyCard != null)
            {
                m_daysRemaining.SetText(monthlyCard.DailyRewardsRemaining.ToString());
            }
            else
            {
                // This branch is reached only through inbox messages, with no card owned, so zero
                // days are shown.
                m_daysRemaining.SetText("0");
            }

            if (dailyChestDef != null && monthlyCard != null)
            {
                m_nextPayoutString.Show();
                m_nextPayoutTime.Show();
                m_nextPayout = monthlyCard.NextRewardTime;
                // TotalSeconds is never negative after clamping, so -1 forces the first
                // RefreshTime to write the text.
                m_displayedSecondsRemaining = -1;
                // The first tick comes after 0.5 seconds, then it repeats every 0.1 seconds until
                // the next CancelInvoke.
                InvokeRepeating("RefreshTime", 0.5f, 0.1f);

            }
            else
            {
                m_nextPayoutString.Hide();
                m_nextPayoutTime.Hide();
            }
        }
        else
        {
            // not got card, display first time buy
            if (m_subtitleText != null)
            {
                m_subtitleText.text = Singleton<MelriLor.Localisation.Localisation>.Instance.Translate("SUBSCRIPTION_SUBTITLE");
            }

            m_normalArea.Show();
            m_remainingArea.Hide();
            m_extendText.Hide();
            m_daysRemaining.Hide();
            m_nextPayoutTime.Hide();
        }

        // Collect is only usable while a monthly-card inbox message exists, whichever layout is
        // shown.
        m_collectButton.SetState((CardMessagesExist()) ? DKCButton.ButtonStates.Normal : DKCButton.ButtonStates.Disabled);

        // Reads the buy button's current state rather than setting it, so the badge follows
        // whatever state the button already holds.
        m_onlyBadge.SetActive(m_buyButton.CurrentState == DKCButton.ButtonStates.Normal);
    }

    /// <summary>
    /// Called by InvokeRepeating by name, so renaming this method would silently stop the
    /// countdown.
    /// </summary>
    private void RefreshTime()
    {
        if (m_haveCard)
        {
            DateTime time = DKCTime.UtcNow;

            TimeService timeService = CoreObjectManager.ServiceManager.GetService<TimeService>();
            // Uses the computed server time only when the time service marks it as reliable, and
            // otherwise falls back to local UTC.
            if (timeService.ServerTimeReliability == TimeService.Reliability.TimeReliable)
            {
                time = timeService.ComputedCurrentServerTime;
            }

            TimeSpan timeRemaining = m_nextPayout - time;

            // A payout time already in the past gives a negative span, so it is clamped to zero
            // before display.
            if (m_nextPayout < time)
            {
                timeRemaining = TimeSpan.Zero;
            }

            // Rewrites the text only when the seconds value changes, which avoids formatting on
            // every 0.1-second tick.
            if (timeRemaining.TotalSeconds != m_displayedSecondsRemaining)
            {
                m_displayedSecondsRemaining = timeRemaining.TotalSeconds;
                m_nextPayoutTime.SetText(TimeFormatter.TimeToString(timeRemaining));
            }

            // Once zero is reached, Populate cancels this repeat and rebuilds the panel from the
            // manager's current card state.
            if (timeRemaining.TotalSeconds <= 0)
            {
                // time has expired on claiming the reward, need to refresh the state
                // we can either query the subscription manager for the monthly card again
                // or re-call populate, which will do the same thing and is simpler
                Populate(m_product);
            }
        }
    }

    /// <summary>
    /// Do we have any inbox message with monthly cards tagged as true.
    /// </summary>
    public static bool CardMessagesExist()
    {

        // Scans only customer support messages and returns on the first one with the monthly card
        // reward flag set.
        InboxManager inbox = ManagerCollection.Get<InboxManager>();
        List<IInboxMessage> messages = inbox.GetMessages(InboxMessageType.CustomerSupport);

        for (int i = 0; i < messages.Count; i++)
        {
            if (messages[i].IsBoolToggled(InboxManager.Fields.MonthlyCardReward))
            {
                return true;
            }
        }
        return false;
    }

    public void Purchase()
    {
        PurchaseManager purchaseManager = ManagerCollection.Get<PurchaseManager>();

        // The panel is not refreshed here; a new Populate call is needed to reflect a completed
        // purchase.
        purchaseManager.PurchaseProduct(m_product);

        Singleton<Tracking>.Instance.SendButtonActionEvent(FunnelData.FunnelType.Monetization, Tracking.Button.PressesButton);
    }

    public void Collect()
    {
        InboxManager inbox = ManagerCollection.Get<InboxManager>();
        // Claims through the inbox manager only; the collect button and layout keep their state
        // until Populate runs again.
        inbox.ClaimAllRewardMessages();
    }


}
