using MelriLor.Core;
using MelriLor.PCubed;
using MelriLor.PCubed.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fabric.Crashlytics;


/// Class that periodically check networking status and will attempt to connect to various services
public class OnlineServiceRefresher : MonoBehaviour
{
    #region Types
    /// <summary>
    /// Steps run in the order Time, Inbox, Events, EventRewards, Leaderboard, DefenseResults, which
    /// is not the enum order. None is reported last, on full success only.
    /// </summary>
    public enum RefreshStep
    {
        None,
        Time,
        Inbox,
        Events,
        Leaderboard,
        EventRewards,
        DefenseResults,

        MAX
    }
    #endregion

    #region Public Members
    public Action RefreshComplete;
    public Action<RefreshStep> RefreshStepCompleted;
    #endregion

    #region Private Members
    private bool m_isRefreshing;
    private DateTime m_lastRefreshTime;
    private TimeSpan m_refreshDelay;
    private RefreshStep m_step;
    private bool m_waitingToSubmit;
    /// <summary>
    /// Submit requests arriving within this window are merged into a single submit.
    /// </summary>
    private const float SUBMIT_DELAY_SECONDS = 5.0f;
    #endregion

    [SerializeField]
    public int m_secsBetweenServicesRefresh = 300;
    [SerializeField]
    public int m_secsFastRefresh = 30;
    private bool m_lteRefreshSuccess;

    #region Public properties
    public bool IsRefreshing
    {
        get
        {
            return m_isRefreshing;
        }
    }
    public DateTime LastRefreshTime
    {
        get
        {
            return m_lastRefreshTime;
        }
    }

    public TimeSpan RefreshDelay
    {
        get
        {
            return m_refreshDelay;
        }
    }

    public RefreshStep Step
    {
        get
        {
            return m_step;
        }
    }
    #endregion



    #region Unity API
    private void Update()
    {
        // This runs every frame, but RefreshServices only acts once the delay has passed.
        ConsiderRefreshingServices();
    }

    #endregion


    #region Public API
    // Starts the service refreshing process, based off the timer on this object
    public void InitialiseServiceRefreshing()
    {
        SetRefreshDelay(m_secsBetweenServicesRefresh);
        // Setting this now means the first timed refresh waits a full delay instead of firing at
        // once.
        m_lastRefreshTime = DateTime.UtcNow;
    }

    public void SetRefreshDelay(int seconds)
    {
        m_refreshDelay = TimeSpan.FromSeconds(seconds);
    }

    public void QueueSubmitDungeon()
    {
        if (!m_waitingToSubmit)
        {
            StartCoroutine(QueueSubmitDungeonCoroutine());
        }
    }

    private IEnumerator QueueSubmitDungeonCoroutine()
    {
        DKCLog.Debug("Waiting before submitting dungeon state...");
        m_waitingToSubmit = true;
        yield return new WaitForSeconds(SUBMIT_DELAY_SECONDS);
        m_waitingToSubmit = false;
        DKCLog.Debug("Submitting dungeon state");
        ManagerCollection.Get<OnlineServiceManager>().SubmitDungeonState();
    }

    public void ConsiderRefreshingServices()
    {
        RefreshServices(true);
    }

    public void RefreshServicesImmediately()
    {
        RefreshServices(false);
    }
    #endregion


    #region Private Methods
    public void RefreshServices(bool waitForDelay)
    {
        // Check how long it has been since the last refresh
        TimeSpan timeSinceLastRefresh = DateTime.UtcNow - m_lastRefreshTime;
        // Uptime is logged whenever the delay has passed, even if a refresh is already running.
        if (timeSinceLastRefresh > m_refreshDelay)
        {
            // Log the app uptime to crashlytics
            string description = string.Format("Uptime: {0}", TimeFormatter.TimeToString(Time.realtimeSinceStartup, 0));
            Crashlytics.Log(description);
        }

        //update
        if (!waitForDelay || timeSinceLastRefresh > m_refreshDelay)
        {
            //let's tick off the current state
            if (!m_isRefreshing)
            {
                // The time is stamped at the start, so the delay is counted from when a refresh
                // begins, not from when it ends.
                m_lastRefreshTime = DateTime.UtcNow;
                DKCLog.Debug("Refreshing Services");
                StartCoroutine(RefreshServicesCoroutine());
            }
        }
    }
    #endregion


    #region Coroutines
    /// <summary>
    /// Every early exit clears m_isRefreshing and switches to the fast delay. Only a full pass
    /// restores the normal delay and raises RefreshComplete.
    /// </summary>
    private IEnumerator RefreshServicesCoroutine()
    {
        m_isRefreshing = true;
        m_step = RefreshStep.Time;

        //check server time is reliable
        TimeService time = ManagerCollection.Get<OnlineServiceManager>().GetPCubedService<TimeService>();
        if (time.ServerTimeReliability != TimeService.Reliability.TimeReliable)
        {
            // This polls every frame. Only a disconnected state aborts, so any other unreliable
            // state keeps waiting.
            time.Synchronise(true);

            while (time.ServerTimeReliability != TimeService.Reliability.TimeReliable)
            {
                if (time.ServerTimeReliability == TimeService.Reliability.TimeUnreliableDisconnected)
                {
                    m_isRefreshing = false;
                    SetRefreshDelay(m_secsFastRefresh);
                    yield break;
                }
                yield return null;
            }
        }
        InvokeRefreshStepCompleted();

        //player messages
        m_step = RefreshStep.Inbox;
        InboxManager inboxManager = ManagerCollection.Get<InboxManager>();
        yield return StartCoroutine(inboxManager.RefreshMessages());
        InvokeRefreshStepCompleted();

        //all limited time events - lots of bits rely on this and we should be connected to PCubed
        m_lteRefreshSuccess = false;
        m_step = RefreshStep.Events;
        yield return StartCoroutine(RefreshLimitedTimeEvents());
        if (!m_lteRefreshSuccess)
        {
            m_isRefreshing = false;
            SetRefreshDelay(m_secsFastRefresh);
            yield break;
        }
        InvokeRefreshStepCompleted();

        //leaderboard
        LeaderboardEventManager leaderboard = ManagerCollection.Get<LeaderboardEventManager>();
        if (!leaderboard.HasPCubedEventsToProcess)
        {
            m_isRefreshing = false;
            SetRefreshDelay(m_secsFastRefresh);
            yield break;
        }

        //but we should be loggged into the app server
        if (!ManagerCollection.Get<OnlineServiceManager>().IsDedicatedServerConnected())
        {
            m_isRefreshing = false;
            SetRefreshDelay(m_secsFastRefresh);
            yield break;
        }

        //distribute event rewards if there are any pending tier events
        m_step = RefreshStep.EventRewards;
        yield return StartCoroutine(leaderboard.RetrieveEventResultsCoroutine());
        InvokeRefreshStepCompleted();  

        m_step = RefreshStep.Leaderboard;
        // There is no timeout here, so m_isRefreshing stays true until the app server reports
        // logged in.
        yield return new WaitUntil(ManagerCollection.Get<OnlineServiceManager>().IsDedicatedServerConnected);
        leaderboard.SelectCurrentEvent();
        InvokeRefreshStepCompleted();

        //get all the tiers and defend results for raids player has participated in
        m_step = RefreshStep.DefenseResults;
        yield return StartCoroutine(leaderboard.RetrieveDefenseResultsCoroutine());
        InvokeRefreshStepCompleted();

        //refresh again soon if there are no leaderboards or no undisplayed event results yet
        if (!leaderboard.HasLeaderboards || (leaderboard.HasEventResult && !leaderboard.HasUndisplayedEventResults()))
        {
            m_isRefreshing = false;
            SetRefreshDelay(m_secsFastRefresh);
            yield break;
        }

        m_step = RefreshStep.None;
        m_isRefreshing = false;
        SetRefreshDelay(m_secsBetweenServicesRefresh);
        InvokeRefreshStepCompleted();
        //complete
        if (RefreshComplete != null)
        {
            RefreshComplete();
        }
    }

    private void InvokeRefreshStepCompleted()
    {
        if (RefreshStepCompleted != null)
        {
            RefreshStepCompleted(m_step);
        }
    }

    //Limited Time Events
    IEnumerator RefreshLimitedTimeEvents()
    {
        OnlineServiceManager onlineService = ManagerCollection.Get<OnlineServiceManager>();
        LimitedTimeEventService eventService = onlineService.GetPCubedService<LimitedTimeEventService>();

        //refresh events
        int daysGrace = 0; //0 days grace though means all events we get to the point of marking as expired will be removed
        // A grace of zero removes every expired event. False means reliable time was not available
        // and nothing was purged.
        bool eventsExpired = eventService.PurgeAllExpiredEvents(daysGrace);
        if (!eventsExpired)
        {
            //unable to connect to reliable time service, so not deleting local expired events
            Log.Warning("Reliable time was not available so LTEs could not be purged. This client is potentially " +
                        "running with out of date LTE data.");
        }

        var requestOperation = eventService.RefreshInboxEvents();
        yield return requestOperation.Wait();

        if (requestOperation.IsSuccessful)
        {
            // Success needs at least one current event. An empty list leaves the flag false, so
            // the refresh stops and retries on the fast delay.
            if (eventService.CurrentEvents != null && eventService.CurrentEvents.Count > 0)
            {
                // We can't trust what the server gives us, so we check server responses
                var events = new List<LimitedTimeEvent>(eventService.CurrentEvents.Values);
                for (int i = 0; i < events.Count; ++i)
                {
                    // Unsupported types are only logged and still count toward success.
                    if (events[i].Type != LimitedTimeEvent.LTEType.UserEvent)
                    {
                        Log.Error("LTE is of type: {0}. Only UserEvent is supported. Check the event type in the generator/generated message.",
                                   events[i].Type.ToString());
                    }
                }

                m_lteRefreshSuccess = true;
            }
        }
    }
    #endregion
}
