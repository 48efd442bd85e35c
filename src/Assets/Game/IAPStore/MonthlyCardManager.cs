/*
 * Keeps the player's active monthly cards, grants their daily rewards and keeps their spells
 * running or stopped. Store purchases in the "MonthlyCard" category either extend a held card or
 * create a new one, and listeners are told through CardChanged. Nothing is processed until both
 * the profile and the subscription database have loaded. A countdown in UpdateTime decides when
 * AddTime next checks for due rewards and expired cards. The card list is saved as a list of IDs
 * plus one dictionary per card, and LoadProfile rebuilds it from those same keys.
 */
using System;
using System.Collections.Generic;
using Clicker.Core;
using MelriLor.Core;
using MelriLor.Core.Storage;
using MelriLor.PCubed;
using UnityEngine;

/// <summary>
/// Monthly Card Manager, manages what Monthly Cards are active and casting. Manager Unity Wiring
/// Generic code at MonthlyCard
/// </summary>
public class MonthlyCardManager : MonoBehaviour, IUpdatable, IProfileDelegate, IDataLoadable, IInitialised {
    /// <summary>
    /// The number of daily rewards one purchase gives. A new card starts with this many, and each
    /// repeat purchase adds this many more.
    /// </summary>
    public static readonly int DAYS_IN_MONTH = 30;
    public static readonly int UPSELL_DAYS = 7;

    /// <summary>
    /// Raised with the product ID and true when a card is added or extended, and with false when an
    /// expired card is removed.
    /// </summary>
    public Action<string, bool> CardChanged;

    private bool m_profileLoaded;
    private bool m_dataLoaded;
    private SubscriptionDatabase m_subDatabase;
    private NonCharacterCaster m_caster;

    /// <summary>
    /// Seconds until AddTime next runs from UpdateTime. It is reset to 600 on each run and can be
    /// shortened by UpdateCheckDelay.
    /// </summary>
    private double m_checkDelayRemaining;

    List<MonthlyCard> m_monthlyCards = new List<MonthlyCard>();

    #region Initialization
    public void Initialise() {
        PurchaseManager.PurchaseSucceeded += AcquireMonthlyCard;
    }

    public void Shutdown() {
        PurchaseManager.PurchaseSucceeded -= AcquireMonthlyCard;
    }

    public MonthlyCard GetMonthlyCard(string ID) {

        for(int i = 0; i < m_monthlyCards.Count; ++i) {
            if(m_monthlyCards[i].ProductID == ID) {
                return (m_monthlyCards[i]);
            }
        }

        return null;
    }

    public MonthlyCard GetOrLoadMonthlyCard(string ID) {
        MonthlyCard card = GetMonthlyCard(ID);

        if (card == null) {
            DKCLog.Debug("MonthlyCardManager: Monthly Card data added via profile" + ID);
            card = MonthlyCard.ConstructFromProfile(ID);
            m_monthlyCards.Add(card);
        }

        return card;
    }

    /// <summary>
    /// Only PostLoadProfile and AddMonthly call this. If LoadData has not succeeded by then, no
    /// spells start until the next purchase. One caster is made lazily and shared by all cards.
    /// Cards with rewards left are recast and the others are stopped.
    /// </summary>
    public void RefreshActiveCardSpells() {
        if (m_profileLoaded && m_dataLoaded) {
            if (m_caster == null) {
                m_caster = new NonCharacterCaster();
            }

            for (int i = 0; i < m_monthlyCards.Count; ++i) {
                MonthlyCard currentCard = m_monthlyCards[i];

                if (currentCard.DailyRewardsRemaining > 0) {
                    DKCLog.Debug($"MonthlyCardManager: {currentCard.ProductID} is active");
                    currentCard.Cast(m_subDatabase, m_caster);
                }
                else {
                    DKCLog.Debug($"MonthlyCardManager: {currentCard.ProductID} is inactive");
                    currentCard.Stop();
                }
            }
        }
    }


    #endregion

    #region Updating
    /// <summary>
    /// Manager + Spellcaster interface. This is for update and spellcaster related actions (for SC) - i.e. triggering buffs over time!
    /// </summary>
    public void UpdateTime(double deltaTime) {
        if (m_profileLoaded && m_dataLoaded) {
            m_checkDelayRemaining -= deltaTime;
            if (m_checkDelayRemaining <= 0) {
                // Because of this reset, UpdateCheckDelay inside AddTime compares each card
                // against a fresh 600 seconds. That lets a card whose reward is nearer pull the
                // next check forward.
                m_checkDelayRemaining = 600;
                AddTime(deltaTime);
            }
        }
    }

    /// <summary>
    /// Only for spellcaster interface. This is for when a new cast is made from a bulk call like offline progress
    /// </summary>
    public void AddTime(double deltaTime) {
        if (m_profileLoaded && m_dataLoaded) {
            // The loop runs backwards because CheckExpiry can remove the current card, and
            // removing it must not skip the cards still to visit.
            for (int i = m_monthlyCards.Count - 1; i >= 0; --i ) {
                MonthlyCard currentCard = m_monthlyCards[i];

                // The processed time is stamped before rewarding, so the due-reward count is
                // measured against the current server time. The deltaTime argument is not used.
                m_monthlyCards[i].ProcessedTime = DKCTime.GetCurrentServerTime();

                currentCard.RewardAllDailyChestsDue(m_subDatabase);

                // This runs after rewarding so it sees the NextRewardTime that was just committed.
                UpdateCheckDelay(currentCard);

                CheckExpiry(currentCard);
            }
        }
    }

    private void UpdateCheckDelay(MonthlyCard card)
    {
        // For example, a next reward due 120 seconds after the processed time gives 120, and the
        // countdown becomes 120.1. The extra 0.1 puts the check just past the reward time, because
        // a reward only counts as due once its time is not after ProcessedTime.
        double nextRewardTime = (card.NextRewardTime - card.ProcessedTime).TotalSeconds;

        if(nextRewardTime < m_checkDelayRemaining)
        {
            m_checkDelayRemaining = nextRewardTime + 0.1;
        }
    }

    public void CheckExpiry(MonthlyCard card) {
        if (card == null) {
            return;
        }

        // Expiry is only acted on while server time is trusted. Otherwise an empty card stays in
        // the list until a later check.
        if (!DKCTime.ShouldTrustServerTime()) {
            return;
        }

        if (card.DailyRewardsRemaining <= 0) {
            DKCLog.Debug("MonthlyCardManager: {0} expired, removing!", card.ProductID);
            card.Stop();
            MonthlyCard.ClearProfile(card.ProductID);
            m_monthlyCards.Remove(card);

            if(CardChanged != null) { CardChanged(card.ProductID, false); }
        }
    }

    #endregion

    private void AcquireMonthlyCard(MelriLor.Store.StoreProduct product, Chest chest, RewardDefinition reward)
    {
        if(product.Category == "MonthlyCard")
        {
            AddMonthly(product.Identifier);
        }
    }

    /// <summary>
    /// An existing card only gains a month of rewards. Its next reward time stays the same. A new
    /// card gets its first reward one day from now. In both cases every card's spells are refreshed
    /// and the check countdown may be shortened.
    /// </summary>
    public void AddMonthly(string productID) {
        MonthlyCard card = GetMonthlyCard(productID);

        if (card != null) {
            card.ExtendByMonth();
            DKCLog.Debug("MonthlyCardManager: Extended {0}, next reward at {1}. {2} days remaining", card.ProductID, card.NextRewardTime, card.DailyRewardsRemaining);
        }
        else {
            card = MonthlyCard.ConstructFromID(productID);
            m_monthlyCards.Add(card);
            DKCLog.Debug("MonthlyCardManager: Added {0}, next reward at {1}. {2} days remaining. Current time is {3}", card.ProductID, card.NextRewardTime, card.DailyRewardsRemaining, card.ProcessedTime);
        }

        RefreshActiveCardSpells();
        UpdateCheckDelay(card);

        if(CardChanged != null) { CardChanged(productID, true); }

    }

    #region Saving


    /// <summary>
    /// The runtime type name serves as this profile delegate's ID.
    /// </summary>
    public string Id {
        get {
            return this.GetType().Name;
        }
    }

    public void SaveProfile()
    {
        // Simple integration here - as we need 2 layers of data we can't use the standard save from the saver manager AFAICT
        // In order to avoid writing extra (which might be deleted)
        // Write the list of IDs
        ListValue cardIDs = KeyValueStorage.GrabList("monthlyCards:ids");

        // Clearing before re-adding means cards that have expired since the last save drop out of
        // the ID list.
        cardIDs.BulkClear();

        for (int i = 0; i < m_monthlyCards.Count; ++i) {
            cardIDs.Add(m_monthlyCards[i].ProductID);
        }

        cardIDs.FinishBulk();

        // Write the individual monthly cards
        for (int i = 0; i < m_monthlyCards.Count; ++i) {
            m_monthlyCards[i].SaveProfile();
        }
    }

    public void LoadProfile()
    { 

        // Reconstruct monthly cards from profile
        if(KeyValueStorage.TryGetKeyValue("monthlyCards:ids", out ListValue cardIDs)) {
            for(int i = 0; i < cardIDs.Count; ++i) {
                GetOrLoadMonthlyCard((string)cardIDs[i]);
            }
        }
    }

    public void PostLoadProfile() {
        m_profileLoaded = true;
        RefreshActiveCardSpells();
    }
    #endregion


    public void LoadData(IDataLoader loader)
    {
        loader.Load("Data/SubscriptionDatabase", ref m_subDatabase);
        // The data flag is only set when the database actually loaded, so a failed load keeps
        // UpdateTime, AddTime and spell refreshes inactive.
        if (m_subDatabase != null) { m_dataLoaded = true; }
    }
    


}
