/*
 * Tracks the player's progress through an ordered list of PvP key chests for the current
 * leaderboard event: which chest is next, when the cooldown after the last opening ends, and which
 * event that progress belongs to. LoadData fills the chest list, and LoadProfile restores the
 * index, event id and timestamp. Initialise hooks the event manager so that a change of event
 * resets progress. PurchaseChestRoutine asks the server to open a chest, then grants and pays for
 * it locally and stores the server's unlock time, which Update watches to raise
 * RaidChestTimerExpired.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AppServer;
using MelriLor.Core;
using MelriLor.Core.Storage;

public class RaidChestManager : MonoBehaviour, IInitialised, IProfileDelegate, IDataLoadable
{
    /// <summary>
    /// Raised from Update on every frame while a positive reset timestamp is at or before server
    /// time, so subscribers see it repeatedly until the timestamp changes.
    /// </summary>
    public System.Action RaidChestTimerExpired;

    ChestManager m_chestManager;
    LeaderboardEventManager m_eventManager;
    MelriLor.PCubed.Services.TimeService m_timeService;

    /// <summary>
    /// Filled in database order by LoadData; m_chestIndex points into it and may equal or pass its
    /// count once every chest is bought.
    /// </summary>
    List<PVPKeyChestDefinition> m_chests;
    int m_chestIndex;

    int m_eventId = -1;
    /// <summary>
    /// Server time, in the units of ComputedCurrentServerTimeRaw, at which the next chest unlocks;
    /// 0 after a reset means no cooldown is pending.
    /// </summary>
    double m_resetTimestamp;

    const double NO_TIMER = -1;

    public Chest CurrentChest
    {
        get
        {
            // Builds a fresh Chest from the current definition's id on each read, so after the
            // last purchase it keeps returning the final chest.
            return m_chestManager.MakeChest(GetCurrentChestDefinition().KeyChestId);
        }
    }

    public bool ChestAvailable { get { return m_resetTimestamp >= 0; } }
    public int EventID { get { return m_eventId; } }

    public bool IsTimerActive { get { return TimeRemaining > 0; } }
    public bool HasPurchasedAllChests { get { return m_chestIndex >= m_chests.Count; } }

    public double TimeRemaining
    {
        get
        {
            long serverTime = m_timeService.ComputedCurrentServerTimeRaw;

            // Example: reset 1000 and server time 940 give 60; server time 1100 gives -100,
            // clamped to 0.
            double timeLeft = m_resetTimestamp - serverTime;
            return MathsUtils.Clamp(timeLeft, 0, double.MaxValue);
        }
    }

    public void Initialise()
    {
        m_chestManager = ManagerCollection.Get<ChestManager>();

        m_eventManager = ManagerCollection.Get<LeaderboardEventManager>();
        // Keeps progress tied to the active event; Shutdown removes this handler.
        m_eventManager.CurrentEventChanged += CheckForEventChange;

        m_timeService = ManagerCollection.Get<OnlineServiceManager>().GetPCubedService<MelriLor.PCubed.Services.TimeService>();
    }

    public void Shutdown()
    {
        m_eventManager.CurrentEventChanged -= CheckForEventChange;
    }

    #region-- Profile --
    public string Id { get { return this.GetType().Name; } }

    public void SaveProfile()
    {
        // Clears and rewrites the whole entry so no stale keys survive; the key names must match
        // those read in LoadProfile.
        DictionaryValue profData = KeyValueStorage.GrabDictionary("RaidChestManager");
        profData.BulkClear();

        profData.BulkSet("ChestIndex", m_chestIndex);
        profData.BulkSet("EventId", m_eventId);
        profData.BulkSet("Timestamp", m_resetTimestamp);

        profData.FinishBulk();
    }

    public void LoadProfile()
    {
        DictionaryValue profData;
        // With no saved entry, or a missing key, the field keeps its current value, such as -1 for
        // the event id.
        if (KeyValueStorage.TryGetKeyValue("RaidChestManager", out profData))
        {
            int chestIndex = 0;
            if (profData.TryGetValue("ChestIndex", out chestIndex))
            {
                m_chestIndex = chestIndex;
            }

            int eventId = 0;
            if (profData.TryGetValue("EventId", out eventId))
            {
                m_eventId = eventId;
            }

            double timeStamp = 0;
            if (profData.TryGetValue("Timestamp", out timeStamp))
            {
                m_resetTimestamp = timeStamp;
            }
        }
    }

    public void PostLoadProfile()
    {
        // not needed
    }
    #endregion

    public void LoadData(IDataLoader loader)
    {
        PVPKeyChestDatabase pvpKeyChest = loader.Load<PVPKeyChestDatabase>("Data/PVPKeyChestDatabase");
        // Position in this list is the chest index saved in the profile, so the database order
        // must stay stable between saves.
        m_chests = new List<PVPKeyChestDefinition>(pvpKeyChest.Count);

        for(int i =0; i < pvpKeyChest.Count; ++i)
        {
            m_chests.Add(pvpKeyChest[i]);
        }
    }

    void Update()
    {
        // Zero or negative timestamps mean no cooldown is pending, and the server time is not
        // read.
        if (m_resetTimestamp > 0)
        {
            long currentTimestamp = m_timeService.ComputedCurrentServerTimeRaw;
            // Example: reset 500 and server time 500 give 0, which already counts as complete.
            bool timerComplete = (currentTimestamp - (long)m_resetTimestamp) >= 0;

            if (timerComplete)
            {
                if (RaidChestTimerExpired != null)
                {
                    RaidChestTimerExpired();
                }
            }
        }
    }

    public PVPKeyChestDefinition GetCurrentChestDefinition()
    {
        // Past the end, the last definition is returned; an empty list makes the else branch index
        // -1 and throw.
        if(m_chestIndex < m_chests.Count)
        {
            return m_chests[m_chestIndex];
        }
        else
        {
            return m_chests[m_chests.Count - 1];
        }
    }

    public PVPKeyChestDefinition GetNextChestDefinition()
    {
        // Example with three chests: index 0 gives chest 1, and index 2 or more gives chest 2, the
        // last one.
        int nextIdx = m_chestIndex + 1;
        if (nextIdx < m_chests.Count)
        {
            return m_chests[nextIdx];
        }
        else
        {
            return m_chests[m_chests.Count - 1];
        }
    }

    public bool CanAffordPurchase()
    {
        Chest chest = CurrentChest;
        double value = chest.Definition.PurchaseCost;
        Wallet wallet = Profile.Instance.GetWallet(chest.Definition.PurchaseCurrency);

        return wallet.CanAfford(value);
    }

    public IEnumerator PurchaseChestRoutine(Chest chest)
    {
        var events = ManagerCollection.Get<OnlineServiceManager>().GetService<EventService >();
        // The cooldown sent is taken from the chest after the current one, not from the chest
        // being opened.
        AsyncOperation<EventService.OpenChestResult> asyncOp = events.OpenChest(EventID, GetNextChestDefinition().KeyChestCooldownSeconds);

        yield return StartCoroutine(asyncOp.RetryableWait(true));

        // A failed request changes nothing; the index and timestamp stay as they were.
        if (asyncOp.IsSuccessful)
        {
            if (asyncOp.Data.AllowedToOpen)
            {
                _PurchaseChest(chest);
                m_resetTimestamp = asyncOp.Data.UnlockTimestamp;
            }
            else
            {
                // Even when refused, the server's unlock time is adopted so the local timer
                // matches the server.
                m_resetTimestamp = asyncOp.Data.UnlockTimestamp;
                DKCLog.Error("RaidChestManager::PurchaseChestRoutine | Tried to open chest but server said it was still on cooldown");
                Fabric.Crashlytics.Crashlytics.RecordCustomException("ChestOnCooldownException", "Tried to open chest but server said it was still on cooldown", new System.Diagnostics.StackTrace());
            }
        }
    }

    void _PurchaseChest(Chest chest)
    {
        double value = chest.Definition.PurchaseCost;
        Wallet wallet = Profile.Instance.GetWallet(chest.Definition.PurchaseCurrency);

        // The wallet is checked again after the server round trip; if it can no longer pay, no
        // chest is granted and the index stays put.
        if (wallet.CanAfford(value))
        {
            ChestRewardManager chestManager = ManagerCollection.Get<ChestRewardManager>();
            // Grants the chest before spending, then advances the index, which queues a save.
            chestManager.ObtainChest(chest, EconomyTracking.Context.PvP_Key_Chest, null);

            wallet.Spend(value, EconomyTracking.Context.PvP_Key_Chest, m_eventId.ToString());

            IncrementChest();
        }
    }

    public void CheckForEventChange()
    {
        // m_eventId starts at -1, so the first event seen without a loaded profile resets
        // progress; a loaded id equal to the current one keeps it.
        if(m_eventId != m_eventManager.CurrentEventID)
        {
            ResetAll();
            m_eventId = m_eventManager.CurrentEventID;
            Profile.Instance.QueueSave(this);
        }
    }

    void ResetAll()
    {
        m_chestIndex = 0;
        // Zero rather than -1 keeps ChestAvailable true and leaves Update idle.
        m_resetTimestamp = 0;
    }

    void IncrementChest()
    {
        m_chestIndex++;
        Profile.Instance.QueueSave(this);
    }

    /// <summary>
    /// Override for the timestamp for debugging
    /// </summary>
    public void SetTimestamp(double timestamp)
    {
        m_resetTimestamp = timestamp;
    }

    /// <summary>
    /// Override of the chest number for debugging
    /// </summary>
    public void SetChestIndex(int index)
    {
        m_chestIndex = index;
    }
}
