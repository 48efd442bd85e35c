/*
 * Tracks the player's leaderboard events by merging PCubed's live event list with event data from
 * the dedicated app server, choosing the current event, keeping the local player's score entry,
 * and claiming final and daily rewards. Initialise must run before the other members, because it
 * creates the lists they use and registers the refresh-step and login handlers that drive updates.
 * Retrieval coroutines collect event IDs from inbox messages, fetch server event data, parse it
 * into server events and pending results, and then request ranked rewards from PCubed. Offers seen
 * during PvP matchups are cached per event and saved with the profile, so a later final reward can
 * include them. A per-frame check fires expiry once per event and schedules a refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using MelriLor.Core;
using MelriLor.Core.Storage;

using MelriLor.PCubed;
using MelriLor.PCubed.Services;
using MelriLor.PCubed.Configuration;

using UnityEngine;

using Fabric.Crashlytics;

public sealed class LeaderboardEventManager : MonoBehaviour, IInitialised, IProfileDelegate
{
    /// <summary>
    /// Invoked with (tier, rank) of the local entry whenever it is reloaded from event data or
    /// updated after an attack.
    /// </summary>
    public Action<int, int> OnUserScoreChanged;

    public Action CurrentEventChanged;

    /// <summary>
    /// Raised from ParseEventData when fresh server data arrives for the event that is already
    /// current and it has no pending result.
    /// </summary>
    public Action CurrentEventFullyLoaded;

    public Action CurrentEventExpired;

    public Action DefenseResultsCleared;

    public Action BadgesChanged;

    public Action DailyRewardsClaimed;

    /// <summary>
    /// Persistence key for the best (lowest) final rank the player has claimed a reward for.
    /// </summary>
    private static readonly string s_previousCareerBestKey = "dkc:prevBestRank";

    /// <summary>
    /// Persistence key of the dictionary that holds one JSON-serialised LeaderboardOfferEvent per
    /// leaderboard event ID.
    /// </summary>
    private static readonly string s_savedOfferKeys = "dkc:event:offer";

    /// <summary>
    /// Sentinel stored in m_currentEventID when no event is selected; HasEvent compares against it.
    /// </summary>
    private static readonly int s_invalidEvent = -1;

    private List<PvPDefenseResult> m_unreadDefenseResults = new List<PvPDefenseResult>();

    /// <summary>
    /// Rebuilt from scratch by PopulateWithEventsFromPCubed, holding the ID of every event PCubed
    /// currently reports.
    /// </summary>
    private List<long> m_pcubedEventRewards; // Known local derived from PCubedService (they get removed)

    /// <summary>
    /// Mirrors the EventIDs in m_pendingEventRewards; GatherDataRequests checks it to avoid
    /// creating a second result for the same event, and ClaimLeaderboardReward removes from both
    /// together.
    /// </summary>
    private List<long> m_pendingEventRewardIDs; // Store the ids persistently so we can re-request rewards

    private List<TopEmployeeResult> m_pendingEventRewards; // total pool of available event rewards

    /// <summary>
    /// Events parsed from server data, pruned whenever PCubed no longer reports their ID and when
    /// their final reward is claimed.
    /// </summary>
    private List<TopEmployeeEvent> m_serverEvents;

    private TopEmployeeEvent m_currentEvent;

    /// <summary>
    /// Created once in Initialise and updated in place, so the same object can also be stored
    /// inside the current event's leaderboard list.
    /// </summary>
    private LeaderboardEntry m_userScore;

    private OnlineServiceManager m_onlineServiceManager;

    private LimitedTimeOfferManager m_limitedTimeOfferManager;

    private EventService.OpenChestResult m_mostRecentOpenChestResult;

    private int m_currentEventID;

    private int m_previousCareerBestRank;

    /// <summary>
    /// Guard that serialises RetrieveEventResultsCoroutine; every exit path of that coroutine
    /// resets it.
    /// </summary>
    private bool m_isRetrievingResults;

    private bool m_isGettingDefenseResults;

    /// <summary>
    /// GUID of the last offer whose tournament prizes the player has seen; empty means none.
    /// </summary>
    private string m_lastSeenOffer = string.Empty;

    private bool m_hasLeaderboards;

    private bool m_hasPrizesBadge;

    /// <summary>
    /// Keyed by leaderboard event ID; filled by OnPVPMatchUp, pruned by
    /// PopulateWithEventsFromPCubed and ClaimLeaderboardReward, and saved and loaded as JSON.
    /// </summary>
    private Dictionary<long, LeaderboardOfferEvent> m_cachedOffers = new Dictionary<long, LeaderboardOfferEvent>();

    /// <summary>
    /// Offers bound to one leaderboard event at its latest matchup; serialised with JsonUtility, so
    /// only these public fields persist.
    /// </summary>
    [Serializable]
    public class LeaderboardOfferEvent
    {
        [SerializeField]
        public float LastMatchUpTimeStamp;

        /// <summary>
        /// Parallel to OfferLeaderboardIndexs: the entry at position i in each list describes the
        /// same offer, and ProcessLeaderboardReward reads them pairwise.
        /// </summary>
        public List<string> OfferEventIDs = new List<string>();

        public List<int> OfferLeaderboardIndexs = new List<int>();
    }

    public List<PvPDefenseResult> UnreadDefenseResults
    {
        get { return m_unreadDefenseResults; }
    }

    // Events on the PCubed leaderboards (for rewards)
    public List<long> PcubedEventIDs
    {
        get { return m_pcubedEventRewards; }
    }

    public List<TopEmployeeResult> PendingEventRewards
    {
        get { return m_pendingEventRewards; }
    }

    // Events that are a combination PCubed and dedicated server
    public List<TopEmployeeEvent> ServerEvents
    {
        get { return m_serverEvents; }
    }

    // The current player's score
    public LeaderboardEntry UserScore
    {
        get { return m_userScore; }
    }

    // The current event
    public TopEmployeeEvent CurrentEvent
    {
        get { return m_currentEvent; }
    }

    public int CurrentEventID
    {
        get { return m_currentEventID; }
    }

    public int PreviousCareerBestRank
    {
        get { return m_previousCareerBestRank; }
    }
    /// <summary>
    /// True while PCubed reports any event or any final result is still waiting to be claimed.
    /// </summary>
    public bool HasPCubedEventsToProcess
    {
        get {
            return (m_pcubedEventRewards != null && m_pcubedEventRewards.Count > 0)
                || (m_pendingEventRewardIDs != null && m_pendingEventRewardIDs.Count > 0);
        }
    }

    /// <summary>
    /// True only when a current event is selected and it carries at least one leaderboard entry.
    /// </summary>
    public bool HasLeaderboards
    {
        get { return m_currentEvent != null && m_currentEvent.LeaderboardEntries != null && m_currentEvent.LeaderboardEntries.Count > 0; }
    }

    public bool HasEvent
    {
        get { return m_currentEventID != s_invalidEvent; }
    }
    /// <summary>
    /// Reads m_pendingEventRewardIDs directly, so it requires Initialise to have run.
    /// </summary>
    public bool HasEventResult
    {
        get { return m_pendingEventRewardIDs.Count > 0; }
    }
    /// <summary>
    /// The event end timestamp minus the raw server time, truncated to int; for example an end of
    /// 1000 and a server time of 940 give 60. Past the end the value is negative, and it is 0 when
    /// there is no time service or no current event.
    /// </summary>
    public int RemainingSecondsInCurrentEvent
    {
        get
        {
            int remainingSecondsInCurrentEvent = 0;
            TimeService timeService = ManagerCollection.Get<OnlineServiceManager>().GetPCubedService<TimeService>();
            if (timeService != null && m_currentEvent != null)
                remainingSecondsInCurrentEvent = (int)((m_currentEvent.EventEndTimestamp) - timeService.ComputedCurrentServerTimeRaw);
            return remainingSecondsInCurrentEvent;
        }
    }
    /// <summary>
    /// Same subtraction as RemainingSecondsInCurrentEvent, taken against the next daily payout
    /// timestamp instead of the event end.
    /// </summary>
    public int SecondsUntilNextDailyRewardPayout
    {
        get
        {
            int secondsUntilPayout = 0;
            TimeService pCubedService = ManagerCollection.Get<OnlineServiceManager>().GetPCubedService<TimeService>();
            if (pCubedService != null && m_currentEvent != null)
                secondsUntilPayout = (int)((m_currentEvent.NextDailyRewardsTimestamp) - pCubedService.ComputedCurrentServerTimeRaw);
            return secondsUntilPayout;
        }
    }
    public int TotalUnclaimedDailyRewards()
    {
        if (m_currentEvent != null && m_currentEvent.UnclaimedDailyRewards != null)
            return m_currentEvent.UnclaimedDailyRewards.Count;
        return 0;
    }
    public bool HasUnclaimedDailyRewards()
    {
        return TotalUnclaimedDailyRewards() > 0;
    }

    /// <summary>
    /// True when at least one pending final result is both ready and not yet displayed; the
    /// HasEventResult check skips the scan when nothing is pending.
    /// </summary>
    public bool HasUndisplayedEventResults()
    {
        // Give some EntryPoint visuals when rewards pending
        if (HasEventResult)
        {
            for (int i = 0; i < m_pendingEventRewards.Count; i++)
            {
                if(m_pendingEventRewards[i].IsReady && !m_pendingEventRewards[i].Displayed)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// A defense result counts only when its score is above zero, so unread results that all scored
    /// 0 return false.
    /// </summary>
    public bool HasDefenseResultsWithKeys()
    {
        if (m_unreadDefenseResults == null || m_unreadDefenseResults.Count == 0)
            return false;

        for (int i = 0; i < m_unreadDefenseResults.Count; i++)
        {
            int score = m_unreadDefenseResults[i].GetScore();
            if (score > 0)
                return true;
        }
        return false;
    }

    /// <summary>
    /// -1 only when no local score entry exists, which is the state before Initialise.
    /// </summary>
    public int CurrentTier
    {
        get { return m_userScore != null ? m_userScore.Tier : -1; }
    }

    /// <summary>
    /// Must run before any other member: it creates every list, sets the invalid current-event
    /// sentinel, and subscribes to refresher steps, login changes and offer updates.
    /// </summary>
    public void Initialise()
    {
        m_pcubedEventRewards = new List<long>();
        m_serverEvents = new List<TopEmployeeEvent>();
        m_pendingEventRewards = new List<TopEmployeeResult>();
        m_pendingEventRewardIDs = new List<long>();
        // The local entry is flagged as local from the start so it can be told apart once it is
        // merged into leaderboard lists.
        m_userScore = new LeaderboardEntry();
        m_userScore.IsLocalScore = true;
        m_currentEventID = s_invalidEvent;

        m_onlineServiceManager = ManagerCollection.Get<OnlineServiceManager>();
        m_onlineServiceManager.Refresher.RefreshStepCompleted += RefreshStepCompleted;

        m_limitedTimeOfferManager = ManagerCollection.Get<LimitedTimeOfferManager>();

        // Login/out events
        UserService userService = m_onlineServiceManager.GetPCubedService<UserService>();
        userService.LoginChanged += HandleLoginChanged;

        // update the badge when the delayed LTO instances are loaded from the server
        m_limitedTimeOfferManager.OnOffersUpdated += UpdateBadge;
    }

    /// <summary>
    /// Detaches the refresher and login handlers that Initialise attached.
    /// </summary>
    public void Shutdown()
    {
        m_onlineServiceManager.Refresher.RefreshStepCompleted -= RefreshStepCompleted;
        UserService userService = m_onlineServiceManager.GetPCubedService<UserService>();
        userService.LoginChanged -= HandleLoginChanged;
    }

    public string Id
    {
        get { return GetType().Name; }
    }

    /// <summary>
    /// Writes the career-best rank, then rebuilds the stored offer dictionary from m_cachedOffers.
    /// Clearing before the bulk writes removes offers that are no longer cached, and each offer is
    /// stored as JSON under its event ID written as a decimal string.
    /// </summary>
    public void SaveProfile()
    {
        DKCLog.Log("Saving Leaderboard with {0} offers", m_cachedOffers.Count);
        KeyValueStorage.SetValue(s_previousCareerBestKey, m_previousCareerBestRank);
        var offersDic = KeyValueStorage.GrabDictionary(s_savedOfferKeys);
        offersDic.BulkClear();
        foreach (var item in m_cachedOffers)
        {
            if (item.Value.OfferEventIDs.Count == 0)
            {
                DKCLog.Log("Saving offer with 0 EventID's! Should this leaderboard give a reward from the offer?");
            }
            var jsonOffer = JsonUtility.ToJson(item.Value);
            offersDic.BulkSet(item.Key.ToString(), jsonOffer);
        }
        offersDic.FinishBulk();
        KeyValueStorage.SetValue("pvphub:pg:ls", m_lastSeenOffer);
        DKCLog.Log("Saving {0} offers", offersDic.Count);
    }


    /// <summary>
    /// Inverse of SaveProfile. The career best defaults to int.MaxValue, so the first claimed rank
    /// always counts as a new best, and each stored key is parsed back to the long event ID before
    /// the JSON is deserialised.
    /// </summary>
    public void LoadProfile()
    {
        DKCLog.Log("Loading Leaderboard");
        m_previousCareerBestRank = (int)KeyValueStorage.GetValue(s_previousCareerBestKey, int.MaxValue);
        // Cleared before the load, because Add would throw on an ID that is already present.
        m_cachedOffers.Clear();

        DictionaryValue offerValuesDic;
        if (KeyValueStorage.TryGetKeyValue<DictionaryValue>(s_savedOfferKeys, out offerValuesDic))
        {
            foreach (var offer in offerValuesDic)
            {
                long eventID = long.Parse(offer.Key);
                var loadedOffer = JsonUtility.FromJson<LeaderboardOfferEvent>((string)offer.Value);
                m_cachedOffers.Add(eventID, loadedOffer);
            }
        }
        m_lastSeenOffer = (string)KeyValueStorage.GetValue("pvphub:pg:ls", string.Empty);
        DKCLog.Log("Loaded {0} offers ", m_cachedOffers.Count);
    }

    public void PostLoadProfile()
    {

    }

    /// <summary>
    /// Only a non-null user updates the local entry's ID; a logout (null user) leaves the previous
    /// ID in place.
    /// </summary>
    private void HandleLoginChanged(User user)
    {
        if (user != null)
        {
            m_userScore.id = user.PCubedID;
        }
    }

    // Callback from dedicated server user data changed
    private void RefreshStepCompleted(OnlineServiceRefresher.RefreshStep step)
    {
        // Only the Events refresh step triggers a rebuild; other steps are ignored.
        if (step == OnlineServiceRefresher.RefreshStep.Events)
        {
            PopulateWithEventsFromPCubed();
        }
    }

    /// <summary>
    /// Synchronises local state with PCubed's live events. It rebuilds the known-ID list, drops
    /// server events PCubed no longer reports, and prunes stale cached offers, then queues a
    /// profile save.
    /// </summary>
    public void PopulateWithEventsFromPCubed()
    {
        LimitedTimeEventService pCubedService = ManagerCollection.Get<OnlineServiceManager>().GetPCubedService<LimitedTimeEventService>();

        // Keep a list of all the event IDs that really are known to the PCubed server
        List<LimitedTimeEvent> knownPCubedEvents = new List<LimitedTimeEvent>(pCubedService.CurrentEvents.Values);
        m_pcubedEventRewards.Clear();
        for (int i = 0; i < knownPCubedEvents.Count; i++)
        {
            m_pcubedEventRewards.Add(knownPCubedEvents[i].ID);
        }

        // Remove server events that no longer exist on the pcubed server
        for (int i = 0; i < m_serverEvents.Count; i++)
        {
            if (!m_pcubedEventRewards.Contains(m_serverEvents[i].ID))
            {
                m_serverEvents.RemoveAt(i);
                // Stepping the index back after RemoveAt makes sure the element that shifted into
                // slot i is checked too.
                i--;
            }
        }

        // Clear old offers by checking if they are still alive on pcubed server

        List<long> eventsToClear = new List<long>();
        // An offer is removed only if both conditions hold: its last matchup is at least 14 whole
        // days before server time, and PCubed no longer reports its event. For example, an offer
        // last matched 20 days ago for an event PCubed still lists is kept.
        foreach (var offer in m_cachedOffers)
        {
            var pEventId = offer.Key;
            var pEvent = offer.Value;
            var matchUpTimeStamp = DKCTime.ToDateTime(pEvent.LastMatchUpTimeStamp);
            var timeDif = m_onlineServiceManager.GetPCubedService<TimeService>().ComputedCurrentServerTime - matchUpTimeStamp;
            if (timeDif.Days >= 14)
            {
                bool keepOffer = false;
                for (int i = 0; i < m_pcubedEventRewards.Count; ++i)
                {
                    if (m_pcubedEventRewards[i] == pEventId)
                    {
                        keepOffer = true;
                        break;
                    }
                }
                if (!keepOffer)
                {
                    eventsToClear.Add(pEventId);
                }
            }
        }

        // Removal happens after the loop, because a dictionary cannot be changed while it is being
        // enumerated.
        for (int i = 0; i < eventsToClear.Count; ++i)
        {
            m_cachedOffers.Remove(eventsToClear[i]);
        }
        SingletonInstance<Profile>.Instance.QueueSave(this);
    }

    private void Update()
    {
        CheckForExpiredEvent();
    }

    // Update, because there isn't a better way to run a check continuously at the moment
    private void CheckForExpiredEvent()
    {
        if (m_currentEvent != null
                && RemainingSecondsInCurrentEvent <= 0
                && !m_currentEvent.FiredEventEnd
                && CurrentEventExpired != null)
        {
            CurrentEventExpired();
            m_currentEvent.FiredEventEnd = true;

            // Refresh the events from the server at a random delay after the current event expires
            OnlineServiceRefresher refresher = m_onlineServiceManager.Refresher;
            // Unity's integer Random.Range excludes its upper bound, so the delay is a whole value
            // from 5 to 30.
            refresher.SetRefreshDelay(UnityEngine.Random.Range(5 , 31));
        }
    }
    /// <summary>
    /// Picks the undisplayed server event with the earliest end timestamp; ties keep the one found
    /// first. For example, with A ending at 500 and displayed, B ending at 700 and C ending at 600,
    /// C is chosen. With no candidate, the current event stays cleared.
    /// </summary>
    public void SelectCurrentEvent()
    {
        m_currentEvent = null;
        m_currentEventID = s_invalidEvent;

        TopEmployeeEvent firstEvent = null;
        for (int i = 0; i < m_serverEvents.Count; i++)
        {
            TopEmployeeEvent ev = m_serverEvents[i];
            bool isUndisplayed = !ev.Displayed;
            bool isLessRecentThanCurrent = isUndisplayed && (firstEvent == null || ev.EventEndTimestamp < firstEvent.EventEndTimestamp);
            if (isLessRecentThanCurrent)
            {
                firstEvent = ev;
            }
        }

        if (firstEvent != null)
        {
            SetCurrentEvent(firstEvent);
        }
    }

    /// <summary>
    /// A null event only resets the ID, without a badge update or change notification. Otherwise
    /// the local score is reloaded from the event, and CurrentEventChanged fires only when the ID
    /// actually differs from the previous one.
    /// </summary>
    private void SetCurrentEvent(TopEmployeeEvent leaderboardEvent)
    {
        m_currentEvent = leaderboardEvent;
        int previousEventID = m_currentEventID;
        if (m_currentEvent == null)
        {
            m_currentEventID = s_invalidEvent;
            return;
        }
        else
        {
            m_currentEventID = leaderboardEvent.ID;
            // Populate the local user's leaderboard entry
            LoadUserStateFromEventData(leaderboardEvent);
        }

        DKCLog.Log(string.Format("LeaderboardEventManager::SetCurrentEvent Event has changed Prev: {0}, Curr: {1}", previousEventID, m_currentEventID));
        UpdateBadge();
        if (previousEventID != m_currentEventID && CurrentEventChanged != null)
        {
            CurrentEventChanged();
        }

    }

    /// <summary>
    /// Checks whether the current event ID is among the IDs PCubed last reported; an empty list
    /// means false.
    /// </summary>
    private bool DoesCurrentEventStillExist()
    {
        if (m_pcubedEventRewards.Count == 0)
        {
            return false;
        }

        for (int i = 0; i < m_pcubedEventRewards.Count; ++i)
        {
            if (m_pcubedEventRewards[i] == m_currentEventID)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Lets the energy and FOMO store managers read the same response, then merges each EventData
    /// into m_serverEvents by ID. It also attaches each event to its pending result and appends the
    /// ID of any result that still lacks a reward to the list passed in. Current-event data with no
    /// pending result reloads the local score instead.
    /// </summary>
    private void ParseEventData(AppServer.AsyncOperation<List<EventData>> operation, ref List<long> eventIDsToRequestDataFor)
    {
        EnergyManager energyManager = ManagerCollection.Get<EnergyManager>();
        if (energyManager != null)
        {
            energyManager.ParseEnergyRequest(operation.Request);
        }

        // Parse FomoStore response if there was one
        FomoStoreManager fomoStoreManager = ManagerCollection.Get<FomoStoreManager>();
        if (fomoStoreManager != null)
        {
            fomoStoreManager.ProcessStoreResponse(operation.Request);
        }

        List<EventData> events = operation.Data;
        for (int j = 0; j < events.Count; j++)
        {
            EventData serverData = events[j];

            // Because this is an else-if chain, a list of three or fewer scores is only logged and
            // then parsed, and for those lists the tiers check below is not reached.
            if (serverData.lb == null)
            {
                MelriLor.Core.Log.Debug("Leaderboard response requires event_id and scores list");
                continue;
            }
            else if (serverData.lb.Count <= 3)
            {
                MelriLor.Core.Log.Debug("Leaderboard received for current event only has {0} scores", serverData.lb.Count);
            }
            else if (serverData.t == null)
            {
                MelriLor.Core.Log.Debug("Leaderboard response requires tiers");
                continue;
            }

            // Parse data into struct
            long eventId = serverData.id;
            TopEmployeeEvent lbEvent = null;
            for (int i = 0; i < m_serverEvents.Count; i++)
            {
                if (m_serverEvents[i].ID == eventId)
                {
                    lbEvent = m_serverEvents[i];
                    break;
                }
            }
            // An event ID not seen before gets a new TopEmployeeEvent, which fills in its own
            // fields from the server data.
            if (lbEvent == null)
            {
                lbEvent = new TopEmployeeEvent();
                m_serverEvents.Add(lbEvent);
            }
            lbEvent.ParseEventData(serverData);

            // Set the result
            TopEmployeeResult pendingEventResult = null;
            // The loop does not break, so if several pending results share an event ID, the last
            // one is used.
            for (int i = 0; i < m_pendingEventRewards.Count; i++)
            {
                if (m_pendingEventRewards[i].EventID == lbEvent.ID)
                {
                    pendingEventResult = m_pendingEventRewards[i];
                }
            }
            if (pendingEventResult != null)
            {
                pendingEventResult.SetEvent(lbEvent, serverData.us);
                if (!pendingEventResult.HasReward)
                {
                    // Results the app server did not supply a reward for are collected so the
                    // caller can ask PCubed for ranked reward data.
                    eventIDsToRequestDataFor.Add(pendingEventResult.EventID);
                }
            }
            // Populate the local user's leaderboard entry
            else if (m_currentEvent != null && m_currentEvent.ID == eventId)
            {
                LoadUserStateFromEventData(lbEvent);
                // inform listeners that the current event is FULLY loaded -> with leaderboards and all
                if (CurrentEventFullyLoaded != null)
                {
                    CurrentEventFullyLoaded();
                }
            }
        }
    }

    /// <summary>
    /// Clears the local entry, then copies rank and score from the first event entry whose ID
    /// matches the app-server user's PCubed ID. The tier comes from that rank, or 0 when no tier
    /// matches, and a name already held is kept. Listeners are notified even when no match is
    /// found, in which case they receive the cleared values.
    /// </summary>
    private void LoadUserStateFromEventData(TopEmployeeEvent lbEvent)
    {
        // Wipe existing entry, if any, just to be safe
        m_userScore.ClearScore();

        // Load from event
        List<LeaderboardEntry> leaderboardEntries = lbEvent.LeaderboardEntries;
        long localUserId = ManagerCollection.Get<OnlineServiceManager>().GetService<AppServer.UserService>().User.PCubedID;
        for (int i = 0; i < leaderboardEntries.Count; i++)
        {
            LeaderboardEntry leaderboardEntry = leaderboardEntries[i];
            if (leaderboardEntry.id == localUserId)
            {
                m_userScore.UpdateRankAndScore(leaderboardEntry);
                LeaderboardTier tier = lbEvent.GetTierForRank(leaderboardEntry.rank);
                m_userScore.Tier = tier != null ? tier.Tier : 0;
                m_userScore.IsLocalScore = true;
                // Make sure we keep the user's name
                if (m_userScore.alias == null)
                {
                    m_userScore.alias = leaderboardEntry.alias;
                }
                if (m_userScore.u == null)
                {
                    m_userScore.u = leaderboardEntry.u;
                }
                leaderboardEntry = m_userScore;
                break;
            }
        }

        // Update the leaderboard badge
        if (OnUserScoreChanged != null)
        {
            OnUserScoreChanged(m_userScore.Tier, m_userScore.rank);
        }
    }

    /// <summary>
    /// Runs the full fetch for final results: inbox reward messages give event IDs, the app server
    /// returns event data, and PCubed is then asked for the ranked rewards that are still missing.
    /// The WaitUntil plus flag make concurrent callers run one after another.
    /// </summary>
    public IEnumerator RetrieveEventResultsCoroutine()
    {
        // Waiut until no other process is getting leaderboard results
        yield return new WaitUntil(() => { return !m_isRetrievingResults; });
        m_isRetrievingResults = true;

        // Get a list of events for which we have a reward message
        List<IInboxMessage> rewardMessages = ManagerCollection.Get<InboxManager>().GetMessages(InboxMessageType.LeaderboardEvent);
        // A null message list ends the fetch; the flag is reset first so later calls are not
        // blocked forever.
        if (rewardMessages == null)
        {
            m_isRetrievingResults = false;
            yield break;
        }

        // If we don't have a user ID from the dedicated server, we can't get results
        var user = ManagerCollection.Get<OnlineServiceManager>().GetService<AppServer.UserService>().User;
        if (user == null)
        {
            DKCLog.Warning("Tried to get event results while not logged in to dedicated server");
            m_isRetrievingResults = false;
            yield break;
        }

        List<long> eventIDsToRequestDataFor;
        if (!GatherDataRequests(rewardMessages, user.PCubedID, out eventIDsToRequestDataFor))
        {
            m_isRetrievingResults = false;
            yield break;
        }
        // Only events that GatherDataRequests confirmed PCubed still knows are requested here.
        AppServer.AsyncOperation<List<EventData>> operation = ManagerCollection.Get<OnlineServiceManager>()
            .GetService<EventService>().RefreshEvents(eventIDsToRequestDataFor);
        yield return operation;
        List<long> eventIDsWithMissingRewards = new List<long>();
        if (operation.IsSuccessful)
        {
            // A failed request leaves the missing-reward list empty, which skips the PCubed step
            // below.
            ParseEventData(operation, ref eventIDsWithMissingRewards);
        }

        List<AsyncPCubedOperation<LimitedTimeEventService.RankedRewardResult>> pcubedRequests;
        if (eventIDsWithMissingRewards.Count > 0 && GatherPCubedRewards(eventIDsWithMissingRewards, out pcubedRequests))
        {
            {
                int requestIndex = 0;
                // PCubed requests are awaited one at a time; each result is delivered through the
                // ParsePCubedResult callback given when it was created.
                while (requestIndex < pcubedRequests.Count)
                {
                    yield return pcubedRequests[requestIndex].Wait();
                    requestIndex++;
                }
            }
        }
        m_isRetrievingResults = false;
    }

    /// <summary>
    /// Builds one PCubed ranked-reward request for every pending result whose event ID is in the
    /// list and which PCubed still reports. Results for events missing from PCubed are skipped, and
    /// the method returns false when no request was made.
    /// </summary>
    private bool GatherPCubedRewards(List<long> eventIDs, out List<AsyncPCubedOperation<LimitedTimeEventService.RankedRewardResult>> pcubedRequests)
    {
        LimitedTimeEventService ltes = m_onlineServiceManager.GetPCubedService<LimitedTimeEventService>();
        pcubedRequests = new List<AsyncPCubedOperation<LimitedTimeEventService.RankedRewardResult>>(eventIDs.Count);
        for (int i = 0; i < eventIDs.Count; i++)
        {
            long currentEventID = eventIDs[i];
            for (int j = 0; j < m_pendingEventRewards.Count; j++)
            {
                TopEmployeeResult result = m_pendingEventRewards[j];
                if (result.EventID == currentEventID)
                {
                    LimitedTimeEvent limitedTimeEvent = null;
                    // The PCubed event table is keyed by int, so the long ID is narrowed for the
                    // lookup.
                    if(!ltes.CurrentEvents.TryGetValue((int)currentEventID, out limitedTimeEvent))
                    {
                        continue;
                    }
                    AsyncPCubedOperation<LimitedTimeEventService.RankedRewardResult> operation = ltes.GetRankedRewardData(limitedTimeEvent, result.ParsePCubedResult);
                    pcubedRequests.Add(operation);
                }
            }
        }
        return pcubedRequests.Count > 0;
    }

    /// <summary>
    /// Collects every inbox message's event ID that PCubed still reports. It creates a new pending
    /// result only for messages addressed to the user and only once per event ID, and returns
    /// whether any ID was collected.
    /// </summary>
    private bool GatherDataRequests(List<IInboxMessage> leaderboardMessages, long userId, out List<long> eventIDsToRequestDataFor)
    {
        LimitedTimeEventService ltes = m_onlineServiceManager.GetPCubedService<LimitedTimeEventService>();

        eventIDsToRequestDataFor = new List<long>(leaderboardMessages.Count);
        for (int i = 0; i < leaderboardMessages.Count; i++)
        {
            IInboxMessage message = leaderboardMessages[i];
            int currentEventId = message.EventID;

            LimitedTimeEvent limitedTimeEvent = null;
            if(!ltes.CurrentEvents.TryGetValue(currentEventId, out limitedTimeEvent))
            {
                continue;
            }
            // The ID is requested even for non-user messages, so event data refreshes without
            // creating a reward entry.
            eventIDsToRequestDataFor.Add(currentEventId);
            if (message.RecipientType != MelriLor.PCubed.Services.Message.MessageRecipientType.User)
            {
                continue;
            }
            if (m_pendingEventRewardIDs.Contains(currentEventId))
            {
                // Already fetching this event result
                continue;
            }
            TopEmployeeResult leaderboardResult = new TopEmployeeResult(currentEventId, userId, message.TypedMessageID);
            m_pendingEventRewards.Add(leaderboardResult);
            m_pendingEventRewardIDs.Add(currentEventId);
        }
        return eventIDsToRequestDataFor.Count > 0;
    }

    public void SubmitAttackResult(long eventId, long opponentId, int attackScore, int powerLevel, int defenderPower, int attackersKilled, int defendersKilled, int attackersTotal, int defendersTotal, int raidLocation, string avatarCharacterID)
    {
        StartCoroutine(SubmitAttackResultCoroutine(eventId, opponentId, attackScore, powerLevel, defenderPower, attackersKilled, defendersKilled, attackersTotal, defendersTotal, raidLocation, avatarCharacterID));
    }

    /// <summary>
    /// Sends the attack score with retries. On success it first awards keys, stars and XP, and then
    /// writes the returned rank and tier into the local entry and the current event's list. The
    /// raid-score tracking call runs whether or not the send succeeded.
    /// </summary>
    public IEnumerator SubmitAttackResultCoroutine(long eventId, long opponentId, int attackScore, int powerLevel, int defenderPower, int attackersKilled, int defendersKilled, int attackersTotal, int defendersTotal, int raidLocation, string avatarCharacterID)
    {
        EventService eventService = ManagerCollection.Get<OnlineServiceManager>().GetService<EventService>();
        int attackerLevel = ManagerCollection.Get<PlayerLevel>().DetermineLevel();
        AppServer.AsyncOperation<EventService.UpdateScoreResult> operation = eventService.UpdateScore(eventId, opponentId, attackScore, attackerLevel, powerLevel, defenderPower, attackersKilled, defendersKilled, attackersTotal, defendersTotal, raidLocation, avatarCharacterID);
        var wait = operation.RetryableWait(true);
        yield return StartCoroutine(wait);
        if (!(operation.IsSuccessful))
        {
            DKCLog.Warning("OnlineServiceManager: Failed to send attack result");
        }
        else
        {
            ManagerCollection.Get<SecurityScoreManager>().UploadUser(false);
            // Handle raid experience and keys
            int earnedKeys = operation.Data.Stars;
            LeaderboardEntry userScoreEntry = operation.Data.UserScore;
            // Reward handling can show the energy bonus popup, and the leaderboard update waits
            // until that coroutine finishes.
            yield return StartCoroutine(UpdateEnergyAndKeys(earnedKeys));

            LeaderboardTier tier = LeaderboardEventManagerUtilities.GetTierFromServerLeaderboardEntry(userScoreEntry);
            userScoreEntry.Tier = tier.Tier;

            // Update the local user record
            m_userScore.UpdateRankAndScore(userScoreEntry);
            if (OnUserScoreChanged != null)
            {
                OnUserScoreChanged(m_userScore.Tier, m_userScore.rank);
            }

            // Reflect in locally stored entry
            long localUserId = ManagerCollection.Get<OnlineServiceManager>().GetService<AppServer.UserService>().User.PCubedID;
            bool existing = false;
            // Dereferences CurrentEvent, so a successful send requires a selected current event.
            List<LeaderboardEntry> leaderboardEntries = CurrentEvent.LeaderboardEntries;
            // Every entry with the local user's ID is replaced by the shared local object; if none
            // exists, the local object is appended, and the list is then re-sorted and trimmed.
            for (int i = 0; i < leaderboardEntries.Count; i++)
            {
                LeaderboardEntry entry = leaderboardEntries[i];
                if (entry.id == localUserId)
                {
                    leaderboardEntries[i] = m_userScore;
                    existing = true;
                }
            }
            if (!existing)
            {
                leaderboardEntries.Add(m_userScore);
            }
            CurrentEvent.SortAndTrimLeaderboard();

            // Trigger refreshing the user's left behind message as new leader
            ManagerCollection.Get<OnlineServiceManager>().RefreshServicesImmediately();

            // This tends not to save normally while in PvP
            // Generally intended for single scores, not bulk offline scoring
            SingletonInstance<Profile>.Instance.ProcessSaveQueueNow(false, false);
        }

        Tracking.FirePvpRaidScoreUpdated();
    }

    /// <summary>
    /// Does nothing while the energy manager refuses more keys. Otherwise the same star count is
    /// added as keys, as attack stars tagged with the current event ID, and as XP.
    /// </summary>
    public IEnumerator UpdateEnergyAndKeys(int stars)
    {
        EnergyManager energy = ManagerCollection.Get<EnergyManager>();
        if (energy.CanEarnMoreKeys())
        {
            energy.AddKeys(stars);

            ManagerCollection.Get<StarManager>().AttackStarWallet.Add(stars, EconomyTracking.Context.PvP_Attack, m_currentEventID.ToString());

            ManagerCollection.Get<PlayerLevel>().AddXP(stars);

            // The bonus popup appears once the maximum keys are earned and the bonus is not yet
            // collected, and the coroutine waits until the player closes it.
            if (!energy.HasCollectedBonus && energy.HasEarnedMaxKeys)
            {
                SceneTransitionManager sceneManager = ManagerCollection.Get<SceneTransitionManager>();
                yield return sceneManager.StartCoroutine(sceneManager.LoadPopupAysnc(PopupType.EnergyBonus));
                EnergyBonusPopup popup = sceneManager.GetCurrentPopup<EnergyBonusPopup>();
                if (popup != null)
                {
                    yield return popup.WaitForClose();
                }
            }
        }

        yield return null;
    }

    /// <summary>
    /// Copies secondary's items into main's list, empties secondary's list, and then swaps the two
    /// references. With main [1] and secondary [2,3], main afterwards refers to the now-empty list
    /// that was passed as secondary, and secondary refers to the list that was passed as main, now
    /// holding [2,3].
    /// </summary>
    private static void AssignSecondary<T>(ref List<T> main, ref List<T> secondary)
    {
        main.Clear();
        main.AddRange(secondary);

        secondary.Clear();
        List<T> temp = main;
        main = secondary;
        secondary = temp;
    }

    /// <summary>
    /// Rebuilds the unread defense results from the Raided inbox messages, pairing each one with
    /// the attacker's entry in the current event's leaderboard. An attacker that is not on the
    /// board is null, and a missing sender_id keeps -1, which does not match any entry.
    /// </summary>
    public IEnumerator RetrieveDefenseResultsCoroutine()
    {
        // Wait until no other process is getting leaderboard results
        yield return new WaitUntil(() => { return !m_isGettingDefenseResults; });
        m_isGettingDefenseResults = true;

        try
        {
            DKCLog.Debug("Getting results: " + m_unreadDefenseResults.Count);

            m_unreadDefenseResults.Clear();
            // Get results
            List<IInboxMessage> defenseMessages = ManagerCollection.Get<InboxManager>().GetMessages(InboxMessageType.Raided);
            for (int i = 0; i < defenseMessages.Count; i++)
            {
                IInboxMessage message = defenseMessages[i];
                long attackerId = -1;
                object temp;
                if (message.Data.TryGetValue("sender_id", out temp))
                {
                    attackerId = Convert.ToInt64(temp);
                }

                // Find the matching attacker entry
                LeaderboardEntry attacker = null;
                // Dereferences CurrentEvent, so a current event must be selected; any exception is
                // logged in the catch block.
                List<LeaderboardEntry> leaderboardEntries = CurrentEvent.LeaderboardEntries;
                for (int j = 0; j < leaderboardEntries.Count; j++)
                {
                    LeaderboardEntry entry = leaderboardEntries[j];
                    if (entry.id == attackerId)
                    {
                        attacker = entry;
                        break;
                    }
                }

                PvPDefenseResult defenseResult = new PvPDefenseResult(message, attacker);
                m_unreadDefenseResults.Add(defenseResult);
            }

            DKCLog.Debug("Got results: " + m_unreadDefenseResults.Count);

            m_isGettingDefenseResults = false;
        }
        catch (Exception e)
        {
            DKCLog.Error(e);
        }
        finally
        {
            // The finally block releases the guard even when an exception occurs, so later calls
            // are not left waiting.
            m_isGettingDefenseResults = false;
        }
    }

    /// <summary>
    /// Starts the server-side reset without waiting for it, so the local list is cleared and
    /// listeners are told before the server confirms.
    /// </summary>
    public void MarkDefenseResultsAsRead()
    {
        StartCoroutine(m_onlineServiceManager.GetService<EventService>().ResetRaidedMessages());
        DKCLog.Debug("Cleared results: " + m_unreadDefenseResults.Count);
        m_unreadDefenseResults.Clear();
        if (DefenseResultsCleared != null)
        {
            DefenseResultsCleared();
        }
    }

    /// <summary>
    /// Claims one final event reward. It records a new career best when the rank improved, skips
    /// messages already read, asks the app server for the final reward, marks the inbox message
    /// claimed and grants the chest. Afterwards it drops the result and its server event and
    /// re-selects the current event.
    /// </summary>
    public IEnumerator ClaimLeaderboardReward(TopEmployeeResult result)
    {
        DKCLog.Log("Claiming LeaderboardReward for eventID {0} and current ID is {1}", result.Event.ID, m_currentEvent != null ? m_currentEvent.ID.ToString() : "?");
        // A lower rank number is better; with the stored default of int.MaxValue, the first
        // claimed rank always becomes the best.
        if (result.UserScore.rank < m_previousCareerBestRank)
        {
            m_previousCareerBestRank = result.UserScore.rank;
            SingletonInstance<Profile>.Instance.QueueSave(this);
        }
        int eventId = result.Event.ID;
        int messageId = result.RewardMessageID;

        IInboxMessage message = ManagerCollection.Get<InboxManager>().GetLeaderboardRewardMessage(eventId, messageId);
        if (message == null || message.IsRead)
        {
            // Nothing to do; just in case this is called more than once
            yield break;
        }

        EventService eventService = ManagerCollection.Get<OnlineServiceManager>().GetService<EventService>();
        AppServer.AsyncOperation<EventService.ClaimDailyRewardsResult> request = eventService.ClaimFinalReward(eventId);
        yield return request;

        if (!request.IsSuccessful)
        {
            yield break;
        }

        // The server claim must succeed before the inbox message is claimed, and a failed message
        // claim stops before any reward is applied.
        bool claimed = ManagerCollection.Get<InboxManager>().ClaimMessage(message);
        if (!claimed)
            yield break;
        LeaderboardDailyReward finalReward = null;
        // The first reward returned by the server takes priority, and the result's own final
        // reward is the fallback.
        if (request.Data.DailyRewards != null && request.Data.DailyRewards.Count > 0)
            finalReward = request.Data.DailyRewards[0];
        else
            finalReward = result.FinalReward;

        // Apply reward
        if (ProcessLeaderboardReward(finalReward.ChestID, eventId, finalReward.Tier, finalReward.Rank)
            && m_cachedOffers.ContainsKey(eventId))
        {
            DKCLog.Log("Removing cached offer with eventID {0}", eventId);
            m_cachedOffers.Remove(eventId);
            SingletonInstance<Profile>.Instance.QueueSave(this);
        }

        ManagerCollection.Get<MissionManager>().Tracker.CompetedInLeaderBoard();

        m_pendingEventRewards.Remove(result);
        m_pendingEventRewardIDs.Remove(eventId);
        // Remove from the server events (so this event won't be used again as it's been resolved to now be a thing we've received with the current event not having old result
        for (int i = 0; i < m_serverEvents.Count; ++i)
        {
            if (m_serverEvents[i].ID == eventId)
            {
                m_serverEvents.RemoveAt(i);
                break;
            }
        }
        // Re-selecting after removal moves the current event on to the next undisplayed event, or
        // to none.
        SelectCurrentEvent();
    }

    /// <summary>
    /// Claims all unclaimed daily rewards for the current event. The log line dereferences
    /// m_currentEvent, so a current event must be selected. Local rewards are cleared and listeners
    /// notified only after a successful response that includes a reward list.
    /// </summary>
    public IEnumerator ClaimLeaderboardDailyRewards()
    {
        DKCLog.Log("Claiming {0} Leaderboard DailyRewards for eventID {0} and current ID is {1}", string.Join(",", m_currentEvent.UnclaimedDailyRewards.Stringify()), m_currentEvent != null ? m_currentEvent.ID.ToString() : "?");

        EventService eventService = ManagerCollection.Get<OnlineServiceManager>().GetService<EventService>();
        AppServer.AsyncOperation<EventService.ClaimDailyRewardsResult> request = eventService.ClaimDailyRewards(CurrentEventID);
        yield return request;

        if (request.IsSuccessful)
        {
            if (request.Data.DailyRewards != null)
            {
                List<LeaderboardDailyReward> rewards = request.Data.DailyRewards;
                yield return ManagerCollection.Get<ChestRewardManager>().ObtainDailyRewardsRoutine(rewards, EconomyTracking.Context.PvP_Event);
                m_currentEvent.ClearUnclaimedDailyRewards();
                if (DailyRewardsClaimed != null)
                {
                    DailyRewardsClaimed();
                }
            }
        }
    }

    /// <summary>
    /// Grants the chest for a final reward, together with at most one cached offer. For each saved
    /// offer pair, the first reward tier equal to lbRewardTier builds that offer. Returns false
    /// without granting anything when the chest ID does not resolve to a chest.
    /// </summary>
    public bool ProcessLeaderboardReward(string chestID, long lbEventID, int lbRewardTier, int lbRank)
    {
        Chest chest = ManagerCollection.Get<ChestManager>().MakeChest(chestID);
        if (chest == null)
        {
            //Invalid chest! (either null or an invalid chest ID of 0
            Crashlytics.RecordCustomException("FailedToProcessRewardException", string.Format("Chest {0} does not exist", chestID), new StackTrace(true));
            return false;
        }
        LimitedTimeOffer offer = null;
        LeaderboardOfferEvent leaderboardEvent;
        if (m_cachedOffers.TryGetValue(lbEventID, out leaderboardEvent))
        {
            DKCLog.Log("Getting leaderboard data for eventID {0} IDs {1} LeaderboardIndexs {2}", lbEventID, leaderboardEvent.OfferEventIDs.Count, leaderboardEvent.OfferLeaderboardIndexs.Count);

            for (int i = 0; i < leaderboardEvent.OfferEventIDs.Count; ++i)
            {
                string lbOfferID = leaderboardEvent.OfferEventIDs[i];
                // Read by the same index as OfferEventIDs, which relies on the two lists staying
                // the same length.
                int lbOfferIndex = leaderboardEvent.OfferLeaderboardIndexs[i];
                DKCLog.Log("ID {0} LeaderboardIndex {1}", lbOfferID, lbOfferIndex);
                LimitedTimeOfferFactory.LeaderboardReward lbReward = ManagerCollection.Get<LimitedTimeOfferManager>().GetLeaderboardReward(lbOfferID, lbOfferIndex);
                // Offers for which the offer manager has no leaderboard reward are skipped, and
                // the next saved pair is tried.
                if (lbReward == null)
                {
                    continue;
                }
                bool foundRewardTier = false;
                for (int j = 0; j < lbReward.RewardTierData.Count; j++)
                {
                    LimitedTimeOfferDefinition.RewardTierData tierdata = lbReward.RewardTierData[j];

                    if (tierdata.TopEmployeeTier == lbRewardTier)
                    {
                        LimitedTimeOfferDefinition.EventInfo eventInfo = new LimitedTimeOfferDefinition.EventInfo();
                        eventInfo.RewardType = lbReward.RewardType;
                        eventInfo.RewardID = lbReward.RewardID;
                        offer = new LimitedTimeOffer().LoadForRewardUntracked(lbOfferID, eventInfo);
                        foundRewardTier = true;
                        break;

                    }
                }
                if (foundRewardTier)
                {
                    // Stops at the first offer whose tiers matched, so a later matching offer is
                    // not used.
                    break;
                }
            }
        }
        else
        {
            DKCLog.Log("Event {0} does not contain reward at tier {1} and rank {2}", lbEventID, lbRewardTier, lbRank);
        }

        EconomyTracking.FinalLeaderboardRewardGained(chest, lbRewardTier, EconomyTracking.Context.LeaderboardChest);
        // The offer is still null when no cached offer matched, and the chest is granted either
        // way.
        ManagerCollection.Get<ChestRewardManager>().ObtainChest(chest, EconomyTracking.Context.PvP_Event, offer);

        return true;
    }

    // Matchup finished
    public void OnPVPMatchUp()
    {
        DKCLog.Log("PVPMatchUp with leaderboardEventID " + m_currentEventID);
        LeaderboardOfferEvent leaderboardEvent = null;
        if (!m_cachedOffers.TryGetValue(m_currentEventID, out leaderboardEvent))
        {
            leaderboardEvent = new LeaderboardOfferEvent();
            m_cachedOffers[m_currentEventID] = leaderboardEvent;
            DKCLog.Log("Caching new offer for event {0}", m_currentEventID);
        }
        else
        {
            DKCLog.Log("Updating offer for event {0}", m_currentEventID);
        }


        TimeService timeService = m_onlineServiceManager.GetPCubedService<TimeService>();
        // With no event, or one already past its end, the existing offer data is left as it was.
        if (m_currentEvent == null || m_currentEvent.EventEndTimestamp < timeService.ComputedCurrentServerTimeRaw)
        {
            return;
        }

        leaderboardEvent.LastMatchUpTimeStamp = timeService.ComputedCurrentServerTimeRaw;

        // The offer lists are rebuilt from scratch each matchup, so offers no longer returned for
        // this leaderboard drop out.
        leaderboardEvent.OfferEventIDs.Clear();
        leaderboardEvent.OfferLeaderboardIndexs.Clear();
        List<LimitedTimeOffer> offersForLeaderboard = ManagerCollection.Get<LimitedTimeOfferManager>().GetOffersForLeaderboard(m_currentEvent);
        DKCLog.Log("LimitedTimeOffers to bind {0} to event {1}", offersForLeaderboard.Count, m_currentEventID);
        for (int i = 0; i < offersForLeaderboard.Count; i++)
        {
            LimitedTimeOffer limitedTimeOffer = offersForLeaderboard[i];
            // Duplicate event IDs are stored once, and offers with a negative leaderboard index
            // are only logged, which keeps the two lists paired one-to-one.
            if (!leaderboardEvent.OfferEventIDs.Contains(limitedTimeOffer.EventID))
            {
                if (limitedTimeOffer.LeaderboardIndex >= 0)
                {
                    DKCLog.Log("LeaderboardIndex: Saving eventID {0} leaderboardindex {1}", limitedTimeOffer.EventID, limitedTimeOffer.LeaderboardIndex);
                    leaderboardEvent.OfferEventIDs.Add(limitedTimeOffer.EventID);
                    leaderboardEvent.OfferLeaderboardIndexs.Add(limitedTimeOffer.LeaderboardIndex);
                }
                else
                {

                    DateTime eventEndDateTime = DKCTime.ToDateTime(m_currentEvent.EventEndTimestamp);
                    string eventEndTime = eventEndDateTime.ToLongDateString() + "@" + eventEndDateTime.ToLongTimeString();
                    string limitedEndTime = limitedTimeOffer.EndTime.ToLongDateString() + "@" + limitedTimeOffer.EndTime.ToLongTimeString();
                    string warning = string.Format("LeaderboardIndex: {0} < 0 for event {1} eventEnd {2} offerEnd {3}", offersForLeaderboard[i].LeaderboardIndex, offersForLeaderboard[i].EventID, eventEndTime, limitedEndTime);
                    DKCLog.Warning(warning);
                }
            }
            else
            {
                DKCLog.Log("Already saved EventID {0}", limitedTimeOffer.EventID);
            }
        }

        DKCLog.Log("Cached Offer with {0} ids and {1} leaderboardIndex's", leaderboardEvent.OfferEventIDs.Count, leaderboardEvent.OfferLeaderboardIndexs.Count);

        SingletonInstance<Profile>.Instance.QueueSave(this);
    }

    public List<LimitedTimeOfferFactory.LeaderboardReward> GetCurrentLeaderboardEventRewards()
    {
        // globally find all LTO instances that have a leaderboard and bind to the current leaderboard event
        return m_limitedTimeOfferManager.GetCurrentLeaderboardRewards();
    }

    /// <summary>
    /// Marks the prizes badge as seen. It resets the last-seen GUID when no offer exists any more,
    /// or records a newer offer's GUID when that offer has tournament rewards. Either case
    /// recomputes the badge, raises BadgesChanged and queues a save; otherwise nothing changes.
    /// </summary>
    public void ClearBadge()
    {
        LimitedTimeOffer offer = m_limitedTimeOfferManager.GetMostRecentOffer();
        if (offer == null && m_lastSeenOffer != string.Empty)
        {
            // No current offer, clear badge
            m_lastSeenOffer = string.Empty;
            UpdateBadge();

            BadgesChanged();

            SingletonInstance<Profile>.Instance.QueueSave(this);
        }
        else if (offer != null && offer.GUID != m_lastSeenOffer &&  offer.HasTournamentRewards)
        {
            //if current offer with rewards, clear badge
            m_lastSeenOffer = offer.GUID;
            UpdateBadge();

            BadgesChanged();

            SingletonInstance<Profile>.Instance.QueueSave(this);
        }
    }

    /// <summary>
    /// The badge is shown only when the most recent offer has tournament rewards and its GUID
    /// differs from the last one seen. For example, after ClearBadge stores that offer's GUID, the
    /// badge turns off until a different offer arrives.
    /// </summary>
    private void UpdateBadge()
    {
        bool hasPrizesBadge = false;
        LimitedTimeOffer currentOffer = m_limitedTimeOfferManager.GetMostRecentOffer();

        // Check if we have offers other than the base level offers
        if (currentOffer != null && currentOffer.HasTournamentRewards &&  currentOffer.GUID != m_lastSeenOffer)
        {
            hasPrizesBadge = true;
        }

        m_hasPrizesBadge = hasPrizesBadge;
    }

    public bool HasPrizesBadge
    {
        get { return m_hasPrizesBadge; }
    }
}
