/*
 * Keeps the player's subscriptions, one per product ID, and turns their state into running spells
 * and change events. Spells are cast only after both the profile (LoadProfile then
 * PostLoadProfile) and the SubscriptionDatabase (LoadData) are loaded; whichever finishes last
 * triggers RefreshActiveSubs. New purchase data enters through AddSubscription, which replaces any
 * entry with the same ID and recasts. Expired subscriptions with a receipt are reverified in a
 * coroutine. Depending on the outcome, the subscription is kept, kept for the session, or removed
 * from memory and storage with SubscriptionChanged raised as false. UpdateTime and AddTime tick
 * the active subscriptions and run these expiry checks on the rest.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using MelriLor.Core.Storage;
using Clicker.Core;
using MelriLor.Store;
using MelriLor.PCubed;
using MelriLor.Core;
using MelriLor.MasterCustomer;

public class SubscriptionManager : MonoBehaviour, IUpdatable, IProfileDelegate, IDataLoadable, IInitialised
{
    public Action<string, bool> SubscriptionChanged;  // whether active or not, pass in as string non null for ID to check changes.
    /// <summary>
    /// ContinueExistingSub means the held entry had the same start time. RenewExistingSub means an
    /// entry existed with a different start time. NewSub means no entry was held for the ID.
    /// </summary>
    public enum AddSubscriptionResult
    {
        ContinueExistingSub,
        RenewExistingSub,
        NewSub
    };

    private NonCharacterCaster m_caster;
    private SubscriptionDatabase m_database;
    public bool AnyAreActive { get { return m_anyActive; } }
    public SubscriptionDatabase Database { get { return m_database; } }

    /// <summary>
    /// Holds at most one entry per ProductID, because AddSubscription and GetOrLoadSubscription
    /// both look up the ID first.
    /// </summary>
    List<Subscription> m_subscriptions = new List<Subscription>();

    private bool m_profileLoaded;
    private bool m_dataLoaded;

    /// <summary>
    /// Recomputed by each RefreshActiveSubs. While it is false, UpdateTime and AddTime do nothing
    /// at all, including expiry checks.
    /// </summary>
    private bool m_anyActive;

    private PurchaseManager m_purchaseManager;

    public void Initialise()
    {
        FunnelData.FunnelType funnelType = FunnelData.FunnelType.Subscription;
        Singleton<Tracking>.Instance.SendFunnelEvent(funnelType, 0, 0, string.Empty, -1);
    }

    public void Shutdown()
    {
    }


    // ------------------------------------------------------------------------- Public


    public Subscription GetSubscription(string ID)
    {
        // A linear search by ProductID that returns null when the ID isn't held in memory.
        for (int i = 0; i < m_subscriptions.Count; ++i)
        {
            if (m_subscriptions[i].ProductID == ID)
            {
                return m_subscriptions[i];
            }
        }

        return null;
    }

    public bool IsActive(string ID)
    {
        var subscription = GetSubscription(ID);
        return (subscription != null && subscription.IsActive());
    }

    public void RefreshActiveSubs()
    {
        // Cleared first, so it stays false until both the profile and the data are loaded.
        m_anyActive = false;
        if (m_profileLoaded && m_dataLoaded)
        {
            if (m_caster == null)
            {
                m_caster = new NonCharacterCaster();
            }

            for (int i = 0; i < m_subscriptions.Count; ++i)
            {
                var sub = m_subscriptions[i];
                if (sub.IsActive())
                {
                    DKCLog.Debug(string.Format("SubscriptionManager: Subscription {0} is active", sub.ProductID));
                    // Cast stops the subscription's previous spells before building new ones, so
                    // each refresh replaces them.
                    sub.Cast(m_database, m_caster);
                    m_anyActive = true;
                }
                else
                {
                    DKCLog.Debug(string.Format("SubscriptionManager: Subscription {0} is inactive", sub.ProductID));
                    sub.Stop();
                }
            }
            DEBUG_AddTestSub();
        }
    }

    private void DEBUG_AddTestSub()
    {
    }

    public AddSubscriptionResult AddSubscription(Subscription newSub)
    {
        AddSubscriptionResult result = AddSubscriptionResult.ContinueExistingSub;

        DKCLog.Debug(string.Format("SubscriptionManager: Subscription Data Received {0} - start date {1}, end date {2}", newSub.ProductID, newSub.StartTime.ToString(), newSub.ExpiryTime.ToString()));

        // The loop below finds the same entry again, this time also removing it from the list so
        // that newSub takes its place.
        Subscription existing = GetSubscription(newSub.ProductID);
        for (int i = 0; i < m_subscriptions.Count; ++i)
        {
            if (m_subscriptions[i].ProductID == newSub.ProductID)
            {
                existing = m_subscriptions[i];
                m_subscriptions.RemoveAt(i);
                break;
            }
        }

        if (existing != null)
        {
            // A matching start time keeps the old processed timestamp instead of the new object's,
            // which equals its start time.
            if (Mathf.Approximately(newSub.StartTimeStamp, existing.StartTimeStamp))
            {
                newSub.ProcessedTimeStamp = existing.ProcessedTimeStamp;
                DKCLog.Debug(string.Format("SubscriptionManager: Existing sub updated {0}", newSub.ProductID));
                result = AddSubscriptionResult.ContinueExistingSub;
            }
            else
            {
                DKCLog.Debug(string.Format("SubscriptionManager: Sub renewed {0}", newSub.ProductID));
                  result = AddSubscriptionResult.RenewExistingSub;
            }
            // The old object's spells stop here, and RefreshActiveSubs below casts the new one if
            // it is active.
            existing.Stop();
        }
        else
        {
            DKCLog.Debug(string.Format("SubscriptionManager: New or re-activated {0}", newSub.ProductID));
            result = AddSubscriptionResult.NewSub;
        }

        // The funnel event is sent only for a new ID or a changed start time, not for a plain
        // update of the same subscription.
        if (existing == null || newSub.StartTime != existing.StartTime)
        {
            FunnelData.FunnelType funnelType = FunnelData.FunnelType.Subscription;
            Singleton<Tracking>.Instance.SendFunnelEvent(funnelType, -1, 0, string.Empty, -1);
        }

        m_subscriptions.Add(newSub);
        SingletonInstance<Profile>.Instance.QueueSave(this);
        // The list change is queued for saving and the spells are recast before listeners are
        // told. The event always reports true, even if the new data is already expired.
        RefreshActiveSubs();

        if (SubscriptionChanged != null)
        {
            SubscriptionChanged(newSub.ProductID, true);
        }

        return result;
    }

    public void RefreshSubscriptionData(string subscriptionID)
    {
        DKCLog.Debug("SubscriptionManager: RefreshSubscriptionData");

        // Loads the subscription from storage when it isn't in memory; with no stored entry
        // nothing happens.
        Subscription subscription = GetOrLoadSubscription(subscriptionID);
        if (subscription == null)
        {
            return;
        }

        CheckExpiryDate(subscription);
    }

    /// <summary>
    /// Holds the IDs whose reverification coroutine is still running, which keeps CheckExpiryDate
    /// from starting a second one for the same ID.
    /// </summary>
    HashSet<string> m_reverifyingID = new HashSet<string>();

    private Subscription GetOrLoadSubscription(string subscriptionID)
    {
        var subscription = GetSubscription(subscriptionID);
        if (subscription == null)
        {
            DKCLog.Debug("SubscriptionManager: Subscription Data Added via profile" + subscriptionID);
            subscription = Subscription.ConstructFromProfile(subscriptionID);
            if (subscription != null)
            {
                m_subscriptions.Add(subscription);
            }
        }

        return subscription;
    }

    public void CheckExpiryDate(string subscriptionID)
    {
        var subscription = GetSubscription(subscriptionID);
        CheckExpiryDate(subscription);
    }

    public void CheckExpiryDate(Subscription subscription, bool renewOnly = false)
    {
        if (subscription == null)
        {
            return;
        }

        // Subscriptions with an empty receipt, such as test data, are never reverified.
        if (subscription.Receipt == string.Empty)
        {
            return;
        }

        var now = DKCTime.GetCurrentServerTime();
        // Without a trusted server time, no expiry decision is made.
        if (!DKCTime.ShouldTrustServerTime())
        {
            return;
        }

        // Only an expiry already in the past starts reverification. Unlike Subscription.IsActive,
        // this comparison adds no minute of grace.
        if (subscription.ExpiryTime < now)
        {
            if (!m_reverifyingID.Contains(subscription.ProductID))
            {
                DKCLog.Debug("SubscriptionManager: Subscription has expired " + subscription.ProductID);
                StartCoroutine(ReVerifyReceipt(subscription, renewOnly));
            }
        }
    }

    IEnumerator ReVerifyReceipt(Subscription oldSub, bool renewOnly = false)
    {
        string oldReceipt = oldSub.Receipt;
        string subscriptionID = oldSub.ProductID;
        m_reverifyingID.Add(subscriptionID);
        IEnumerator action = oldSub.AttemptToReverify();
        if (action == null)
            yield break;

        // Steps the purchase manager's enumerator by hand and yields each value it produces, so
        // this coroutine waits wherever that one waits.
        while (action.MoveNext())
            yield return action.Current;

        m_reverifyingID.Remove(subscriptionID);
        // Reads whatever entry the list now holds for the ID, which may be a replacement added
        // while reverification ran.
        var newSub = GetSubscription(subscriptionID);

        if (newSub != null)
        {
            // A different receipt or expiry means fresh purchase data arrived. Only the old object
            // is stopped and the spells recast; nothing is removed.
            if (!newSub.Receipt.Equals(oldReceipt) ||
                !newSub.ExpiryTime.Equals(oldSub.ExpiryTime))
            {
                DKCLog.Debug("SubscriptionManager: ReVerifyReceipt receipts dont match. Player has re-subbed.");
                oldSub.Stop();
                RefreshActiveSubs();
                yield break;
            }
        }

        // Renew-only checks, which come from UpdateTime, don't end the subscription:
        // LastForSession keeps IsActive() true until AddTime clears it.
        if (renewOnly)
        {
            oldSub.LastForSession = true;
            yield break;          
        }

        oldSub.Stop();
        RefreshActiveSubs();
        DKCLog.Debug("SubscriptionManager: ReVerifyReceipt failed");
        // On failure the storage entry is cleared and the in-memory entry removed, so the next
        // SaveProfile also drops the ID from the stored list.
        Subscription.ClearProfile(subscriptionID);
        m_subscriptions.Remove(oldSub);
        Tracking.TrackSubscriptionCancellationpAnalytics();

        if (SubscriptionChanged != null)
        {
            SubscriptionChanged(subscriptionID, false);
        }
    }

    // Add from update and don't tick
    public void UpdateTime(double deltaTime)
    {
        // Active subscriptions tick; the others get a renew-only expiry check.
        if (m_anyActive)
        {
            for (int i = 0; i < m_subscriptions.Count; ++i)
            {
                var subscription = m_subscriptions[i];
                if (subscription.IsActive())
                {
                    subscription.UpdateTime(deltaTime);
                }
                else
                {
                    CheckExpiryDate(subscription, true);
                }
            }
        }
    }

    // Add from internet (all new stuff)
    public void AddTime(double deltaTime)
    {
        if (m_anyActive)
        {
            for (int i = 0; i < m_subscriptions.Count; ++i)
            {
                var subscription = m_subscriptions[i];
                // Cleared for every subscription before the activity test, so one kept alive by a
                // renew-only reverify is judged by its dates again. If it has expired, it gets a
                // full check that can remove it.
                subscription.LastForSession = false;
                if (subscription.IsActive())
                {
                    subscription.AddTime(deltaTime);
                }
                else
                {
                    CheckExpiryDate(subscription);
                }
            }
        }
    }

    // ------------------------------------------------------------------------- IProfileDelegate


    public string Id { get { return this.GetType().Name; } }

    public void SaveProfile()
    {
        // The ID list is written first, and LoadProfile reads it back to know which
        // per-subscription keys to load.
        var array = KeyValueStorage.GrabList("subs:ids");
        array.BulkClear();

        for (int i = 0; i < m_subscriptions.Count; ++i)
        {
            array.Add(m_subscriptions[i].ProductID);
        }

        array.FinishBulk();

        for (int i = 0; i < m_subscriptions.Count; ++i)
        {
            m_subscriptions[i].SaveProfile();
        }
    }

    public void LoadProfile()
    {
        ListValue array;
        if (KeyValueStorage.TryGetKeyValue("subs:ids", out array))
        {
            for (int i = 0; i < array.Count; ++i)
            {
                // IDs already in memory are not loaded again, and IDs whose own stored entry is
                // missing are left out.
                GetOrLoadSubscription((string)array[i]);
            }
        }
    }

    public void PostLoadProfile()
    {
        m_profileLoaded = true;
        // Runs after LoadProfile has filled the list; spells are cast here only if LoadData has
        // already run.
        RefreshActiveSubs();

        for (int i = 0; i < m_subscriptions.Count; ++i)
        {
            var sub = m_subscriptions[i];

            // Update panel if needed
            SubscriptionChanged(sub.ProductID, sub.IsActive());


            // check re-verify if so-needed
            CheckExpiryDate(sub);
        }
    }

    // ------------------------------------------------------------------------- IDataLoadable

    public void LoadData(IDataLoader loader)
    {
        // Only a non-null database marks the data as loaded. Refreshing here covers the case where
        // the profile loaded first.
        loader.Load("Data/SubscriptionDatabase", ref m_database);
        if (m_database != null)
        {
            m_dataLoaded = true;
            RefreshActiveSubs();
        }
    }
}
