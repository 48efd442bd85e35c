/*
 * Runs the seven-reward login calendar: which reward can be claimed next, when, and from which
 * calendar cycle. Calendars form a stack in m_calendars; the bottom one uses the default cycle,
 * special events taken from inbox messages are pushed on top, and CurrentCalendar is always the
 * last entry. ClaimReward grants rewards and advances m_nextRewardIndex. Once all MAX_REWARD_DAYS
 * are claimed, RefreshData asks the server whether a new calendar may begin, and ChooseNextEvent
 * picks it. Initialise must run before Shutdown, and state goes to and from key-value storage
 * through SaveProfile and LoadProfile.
 */
using MelriLor.Core.Storage;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DailyLoginManager : MonoBehaviour, IDataLoadable, IProfileDelegate, IInitialised
{
    /// <summary>
    /// One stack entry. CurrentCycle is the type string passed to GetDefinitionsOfType,
    /// CurrentDefinitionIndex selects a definition in that list, and SpecialEventGUID holds the
    /// inbox message GUID for a special event; it is null for the calendar LoadProfile creates when
    /// nothing is stored.
    /// </summary>
    public class Calendar
    {
        public string CurrentCycle;

        public int CurrentDefinitionIndex;

        public string SpecialEventGUID;

        public Calendar(string type, int definitionIndex, string guid = null)
        {
            this.CurrentCycle = type;
            this.CurrentDefinitionIndex = definitionIndex;
            this.SpecialEventGUID = guid;
        }
    }

    /// <summary>
    /// Rewards per calendar. EventIsActive turns false once m_nextRewardIndex reaches this count.
    /// </summary>
    public static readonly int MAX_REWARD_DAYS = 7;

    /// <summary>
    /// Cycle type of the base calendar. Any other type is treated as a special event, which
    /// ChooseNextEvent pops once its definitions run out.
    /// </summary>
    public static readonly string DAILY_LOGIN_TYPE_DEFAULT = "normal";

    private DailyLoginDatabase m_database;

    private OnlineServiceManager m_onlineServiceManager;

    private InboxManager m_inboxManager;

    /// <summary>
    /// The stack must hold at least one entry before CurrentCalendar or any property built on it is
    /// read.
    /// </summary>
    private List<DailyLoginManager.Calendar> m_calendars = new List<DailyLoginManager.Calendar>();

    /// <summary>
    /// Index into the current definition's Rewards of the next reward to grant; ChooseNextEvent
    /// resets it to 0.
    /// </summary>
    private int m_nextRewardIndex;

    /// <summary>
    /// Every write in this class also sets m_nextClaimDateTime to the same moment, keeping the two
    /// in step.
    /// </summary>
    private double m_nextClaimTimeStamp;

    private DateTime m_nextClaimDateTime = DateTime.MinValue;

    /// <summary>
    /// Lets AppendSpecialDailyLoginEvent skip the message it pushed most recently.
    /// </summary>
    private string m_lastSpecialEventGUID = string.Empty;

    /// <summary>
    /// The events start with empty delegates, so they can be raised without a null check.
    /// </summary>
    public event Action OnNewCalendarStarted = delegate ()
    {
    };

    public event Action OnCalendarRefresh = delegate ()
    {
    };

    public event Action OnDailyLoginClaimed = delegate ()
    {
    };

    public string Id
    {
        get
        {
            return base.GetType().Name;
        }
    }

    public DailyLoginDatabase Database
    {
        get
        {
            return this.m_database;
        }
    }

    public DateTime NextRewardClaimDateTime
    {
        get
        {
            return this.m_nextClaimDateTime;
        }
    }

    public double NextRewardClaimTimeStamp
    {
        get
        {
            return this.m_nextClaimTimeStamp;
        }
    }

    /// <summary>
    /// Zero or negative once the claim time has passed; UpdateBadging shows that case as a badge.
    /// </summary>
    public double NextRewardRemainingTime
    {
        get
        {
            return this.m_nextClaimTimeStamp - DKCTime.UtcNowTimestamp;
        }
    }

    public int NextRewardIndex
    {
        get
        {
            return this.m_nextRewardIndex;
        }
    }

    public bool EventIsActive
    {
        get
        {
            return this.m_calendars.Count > 0 && this.m_nextRewardIndex < DailyLoginManager.MAX_REWARD_DAYS;
        }
    }

    public int CurrentDefinitionIndex
    {
        get
        {
            return this.CurrentCalendar.CurrentDefinitionIndex;
        }
        private set
        {
            this.CurrentCalendar.CurrentDefinitionIndex = value;
        }
    }

    public string CurrentCycleType
    {
        get
        {
            return this.CurrentCalendar.CurrentCycle;
        }
        private set
        {
            this.CurrentCalendar.CurrentCycle = value;
        }
    }

    public DailyLoginDefinition CurrentCalendarDefinition
    {
        get
        {
            DailyLoginManager.Calendar currentCalendar = this.CurrentCalendar;
            // The list index is not range-checked here, so CurrentDefinitionIndex must stay within
            // the current cycle's definitions.
            return this.m_database.GetDefinitionsOfType(currentCalendar.CurrentCycle)[currentCalendar.CurrentDefinitionIndex];
        }
    }

    public DailyLoginManager.Calendar CurrentCalendar
    {
        get
        {
            return this.m_calendars.Last<DailyLoginManager.Calendar>();
        }
    }

    /// <summary>
    /// Shutdown can remove these handlers because delegates built from the same method and target
    /// compare equal.
    /// </summary>
    public void Initialise()
    {
        this.m_onlineServiceManager = ManagerCollection.Get<OnlineServiceManager>();
        this.m_onlineServiceManager.Refresher.RefreshComplete += new Action(this.OnlineServicesRefreshed);
        this.m_inboxManager = ManagerCollection.Get<InboxManager>();
        this.m_inboxManager.OnMessagesChanged += new Action(this.InboxMessagesChanged);
    }

    public void Shutdown()
    {
        this.m_inboxManager.OnMessagesChanged -= new Action(this.InboxMessagesChanged);
        this.m_onlineServiceManager.Refresher.RefreshComplete -= new Action(this.OnlineServicesRefreshed);
    }

    /// <summary>
    /// Runs every frame, so the badge follows the claim time with no other trigger.
    /// </summary>
    private void Update()
    {
        this.UpdateBadging();
    }

    /// <summary>
    /// A claim needs a definition and a claim time that has passed. If the calendar is finished,
    /// the server is asked first with retries, and every check is repeated against the possibly new
    /// calendar.
    /// </summary>
    public IEnumerator ClaimReward()
    {
        DailyLoginDefinition def = this.CurrentCalendarDefinition;
        if (def == null)
        {
            yield break;
        }
        if (DKCTime.UtcNowTimestamp < this.m_nextClaimTimeStamp)
        {
            yield break;
        }
        if (!this.EventIsActive)
        {
            yield return base.StartCoroutine(this.RefreshData(true));
            if (!this.EventIsActive)
            {
                yield break;
            }
            if (DKCTime.UtcNowTimestamp < this.m_nextClaimTimeStamp)
            {
                yield break;
            }
            def = this.CurrentCalendarDefinition;
            if (def == null)
            {
                yield break;
            }
        }
        // Grants the chest for the current reward and sets the next claim to one day from now, not
        // one day after the previous claim time.
        Chest chest = ManagerCollection.Get<ChestManager>().MakeChest(def.Rewards[this.m_nextRewardIndex]);
        ManagerCollection.Get<ChestRewardManager>().ObtainChest(chest, EconomyTracking.Context.Calendar_Reward, null);
        this.m_nextRewardIndex++;
        this.m_nextClaimDateTime = DKCTime.UtcNow.AddSeconds(DKCTime.SECONDS_PER_DAY);
        this.m_nextClaimTimeStamp = DKCTime.ToTimestamp(this.m_nextClaimDateTime);
        // Waits until the current popup is not of the Mission type, then until it is of that type
        // again, before the remaining steps run.
        yield return new WaitWhile(() => ManagerCollection.Get<SceneTransitionManager>().CurrentPopupType == PopupType.Mission);
        yield return new WaitWhile(() => !(ManagerCollection.Get<SceneTransitionManager>().CurrentPopupType == PopupType.Mission));
        // Example: claiming reward index 6 sets m_nextRewardIndex to 7, so EventIsActive turns
        // false and this refresh starts.
        if (!this.EventIsActive)
        {
            base.StartCoroutine(this.RefreshData(true));
        }
        // Saving is queued. Exceptions thrown by OnDailyLoginClaimed listeners are logged instead
        // of stopping the coroutine.
        SingletonInstance<Profile>.Instance.QueueSave(this);
        try
        {
            this.OnDailyLoginClaimed();
        }
        catch (Exception exception)
        {
            DKCLog.Exception(exception);
        }
        yield break;
    }

    /// <summary>
    /// True when the current cycle has a definition after CurrentDefinitionIndex; a missing list
    /// counts as none.
    /// </summary>
    private bool HasNextRewardInCycle()
    {
        List<DailyLoginDefinition> definitionsOfType = this.m_database.GetDefinitionsOfType(this.CurrentCycleType);
        return definitionsOfType != null && definitionsOfType.Count > this.CurrentDefinitionIndex + 1;
    }

    /// <summary>
    /// Asks the server for the daily login state, retrying the wait when retryable is set. A failed
    /// request leaves all state unchanged.
    /// </summary>
    public IEnumerator RefreshData(bool retryable = false)
    {
        AppServer.AsyncOperation<EventService.DailyLoginResult> op = ManagerCollection.Get<OnlineServiceManager>().GetService<EventService>().GetDailyLoginData();
        if (retryable)
        {
            yield return op.RetryableWait(true);
        }
        else
        {
            yield return op.Wait();
        }
        if (op.IsSuccessful)
        {
            // The server allows a new calendar now, so the next one is chosen.
            if (op.Data.IsNewCalendar)
            {
                this.ChooseNextEvent();
            }
            else
            {
                // Otherwise the server's unlock time becomes the next claim time, listeners are
                // told to refresh, and a save is queued.
                this.m_nextClaimTimeStamp = op.Data.UnlockTimestamp;
                this.m_nextClaimDateTime = DKCTime.ToDateTime(this.m_nextClaimTimeStamp);
                DKCLog.Error("Server said it's not time for a new calendar yet. Must wait {0} until next calendar will start.", this.NextRewardRemainingTime.TimeToString(0));
                this.OnCalendarRefresh();
                SingletonInstance<Profile>.Instance.QueueSave(this);
            }
        }
        yield break;
    }

    /// <summary>
    /// Starts a new calendar at reward 0. A special event that has another definition advances to
    /// it and stays on top. Otherwise a finished special event is popped, exposing the calendar
    /// below, and a pending inbox event is pushed if one exists.
    /// </summary>
    private void ChooseNextEvent()
    {
        this.m_nextRewardIndex = 0;
        if (this.HasNextRewardInCycle())
        {
            // The default cycle also advances here when it can, then falls through. When it has no
            // further definition, its index stays put and the same definition repeats.
            this.CurrentDefinitionIndex++;
            if (this.CurrentCycleType != DailyLoginManager.DAILY_LOGIN_TYPE_DEFAULT)
            {
                this.PostNewEventStarted();
                SingletonInstance<Profile>.Instance.QueueSave(this);
                return;
            }
        }
        if (this.CurrentCycleType != DailyLoginManager.DAILY_LOGIN_TYPE_DEFAULT)
        {
            this.m_calendars.RemoveLast<DailyLoginManager.Calendar>();
        }
        // AppendSpecialDailyLoginEvent raises the start notification itself on success, so it is
        // raised here only when nothing was pushed.
        if (!this.AppendSpecialDailyLoginEvent())
        {
            this.PostNewEventStarted();
        }
        SingletonInstance<Profile>.Instance.QueueSave(this);
    }

    private void PostNewEventStarted()
    {
        this.UpdateBadging();
        this.OnNewCalendarStarted();
    }

    private void UpdateBadging()
    {
        if (this.NextRewardRemainingTime <= 0.0)
        {
            ManagerCollection.Get<GameAreaManager>().BadgeArea(GameAreas.DailyLogin, BadgeTypes.Exclaimation, -1);
        }
        else
        {
            ManagerCollection.Get<GameAreaManager>().BadgeArea(GameAreas.DailyLogin, BadgeTypes.None, -1);
        }
    }

    /// <summary>
    /// Sorts daily login event messages by expiry, soonest first, and pushes a calendar for the
    /// first whose GUID differs from the last one pushed. The event type comes from the message and
    /// defaults to the normal cycle; the new calendar starts at definition 0. Returns false when no
    /// message qualifies.
    /// </summary>
    private bool AppendSpecialDailyLoginEvent()
    {
        List<IInboxMessage> messages = ManagerCollection.Get<InboxManager>().GetMessages(InboxMessageType.DailyLoginEvent);
        messages.Sort((IInboxMessage a, IInboxMessage b) => (int)(a.ExpiryTime - b.ExpiryTime));
        for (int i = 0; i < messages.Count; i++)
        {
            IInboxMessage inboxMessage = messages[i];
            if (!(inboxMessage.GUID == this.m_lastSpecialEventGUID))
            {
                this.m_lastSpecialEventGUID = inboxMessage.GUID;
                string type = inboxMessage.Get(InboxManager.Fields.DailyLoginEventType, DailyLoginManager.DAILY_LOGIN_TYPE_DEFAULT);
                this.m_calendars.Add(new DailyLoginManager.Calendar(type, 0, this.m_lastSpecialEventGUID));
                this.PostNewEventStarted();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Does nothing until the profile is loaded. A finished calendar triggers a server refresh. An
    /// active calendar takes a new special event only while it is on the default cycle and no
    /// reward has been claimed.
    /// </summary>
    public void InboxMessagesChanged()
    {
        if (!SingletonInstance<Profile>.Instance.IsLoaded)
        {
            return;
        }
        if (!this.EventIsActive)
        {
            base.StartCoroutine(this.RefreshData(false));
        }
        else
        {
            if (this.CurrentCycleType != DailyLoginManager.DAILY_LOGIN_TYPE_DEFAULT || this.m_nextRewardIndex != 0)
            {
                return;
            }
            this.AppendSpecialDailyLoginEvent();
        }
    }

    /// <summary>
    /// While the calendar is finished, each online service refresh repeats the daily login check.
    /// </summary>
    public void OnlineServicesRefreshed()
    {
        if (!this.EventIsActive && SingletonInstance<Profile>.Instance.IsLoaded)
        {
            base.StartCoroutine(this.RefreshData(false));
        }
    }

    public void LoadData(IDataLoader loader)
    {
        loader.Load<DailyLoginDatabase>("Data/DailyLoginDatabase", ref this.m_database);
    }

    /// <summary>
    /// Writes the stack as flat keys: the count under c, and for each calendar i its cycle under
    /// i.y, its index under i.i and, when not null, its GUID under i.g. For two calendars where
    /// only the second has a GUID, this writes 0.y, 0.i, 1.y, 1.i and 1.g. All writes sit between
    /// BulkClear and FinishBulk.
    /// </summary>
    public void SaveProfile()
    {
        int i = 0;
        DictionaryValue dictionaryValue = KeyValueStorage.GrabDictionary("dkc:dyln");
        dictionaryValue.BulkClear();
        dictionaryValue.BulkSet("c", (Value)this.m_calendars.Count);
        while (i < this.m_calendars.Count)
        {
            dictionaryValue.BulkSet(string.Empty + i + ".y", (Value)this.m_calendars[i].CurrentCycle);
            dictionaryValue.BulkSet(string.Empty + i + ".i", (Value)this.m_calendars[i].CurrentDefinitionIndex);
            if (this.m_calendars[i].SpecialEventGUID != null)
            {
                dictionaryValue.BulkSet(string.Empty + i + ".g", (Value)this.m_calendars[i].SpecialEventGUID);
            }
            i++;
        }
        dictionaryValue.BulkSet("d", (Value)this.m_nextRewardIndex);
        dictionaryValue.BulkSet("ts", (Value)this.m_nextClaimTimeStamp);
        dictionaryValue.BulkSet("lg", (Value)this.m_lastSpecialEventGUID);
        dictionaryValue.FinishBulk();
    }

    /// <summary>
    /// Rebuilds the stack from the keys SaveProfile writes, with defaults for any absent key. A
    /// missing claim time becomes now, so a reward is claimable at once. With nothing stored, one
    /// default calendar at definition 0 is created and the other fields keep their values.
    /// </summary>
    public void LoadProfile()
    {
        this.m_calendars.Clear();
        DictionaryValue dictionaryValue = null;
        if (KeyValueStorage.TryGetKeyValue<DictionaryValue>("dkc:dyln", out dictionaryValue))
        {
            int calendarCount = dictionaryValue.Get<int>("c", 0);
            for (int i = 0; i < calendarCount; i++)
            {
                string type = dictionaryValue.Get<string>(string.Empty + i + ".y", DailyLoginManager.DAILY_LOGIN_TYPE_DEFAULT);
                int definitionIndex = dictionaryValue.Get<int>(string.Empty + i + ".i", 0);
                string guid = dictionaryValue.Get<string>(string.Empty + i + ".g", string.Empty);
                this.m_calendars.Add(new DailyLoginManager.Calendar(type, definitionIndex, guid));
            }
            this.m_nextRewardIndex = dictionaryValue.Get<int>("d", 0);
            this.m_nextClaimTimeStamp = dictionaryValue.Get<double>("ts", DKCTime.UtcNowTimestamp);
            this.m_lastSpecialEventGUID = dictionaryValue.Get<string>("lg", string.Empty);
            this.m_nextClaimDateTime = DKCTime.ToDateTime(this.m_nextClaimTimeStamp);
        }
        else
        {
            this.m_calendars.Add(new DailyLoginManager.Calendar(DailyLoginManager.DAILY_LOGIN_TYPE_DEFAULT, 0, null));
        }
    }

    public void PostLoadProfile()
    {
    }

    /// <summary>
    /// Clamps to the current cycle's definitions; for example, 9 with four definitions becomes 3.
    /// </summary>
    public int DEBUG_SetCurrentDatabaseIndex(int index)
    {
        List<DailyLoginDefinition> definitionsOfType = this.m_database.GetDefinitionsOfType(this.CurrentCycleType);
        int definitionCount = (definitionsOfType != null) ? definitionsOfType.Count : 0;
        int clampedIndex = Mathf.Clamp(index, 0, definitionCount - 1);
        this.CurrentDefinitionIndex = clampedIndex;
        SingletonInstance<Profile>.Instance.QueueSave(this);
        return clampedIndex;
    }

    /// <summary>
    /// Clamps to the current definition's rewards; for example, 10 with seven rewards becomes 6.
    /// </summary>
    public int DEBUG_SetNextRewardIndex(int index)
    {
        int rewardCount = this.CurrentCalendarDefinition.Rewards.Length;
        int clampedIndex = Mathf.Clamp(index, 0, rewardCount - 1);
        this.m_nextRewardIndex = clampedIndex;
        SingletonInstance<Profile>.Instance.QueueSave(this);
        return clampedIndex;
    }

    public void DEBUG_SetCycleType(string newType)
    {
        this.CurrentCycleType = newType;
        SingletonInstance<Profile>.Instance.QueueSave(this);
    }

    /// <summary>
    /// Sets the server timer to 0, then keeps only the bottom calendar and rewinds it to its first
    /// definition and first reward, claimable now.
    /// </summary>
    public IEnumerator DEBUG_ResetDailyLogin()
    {
        AppServer.AsyncOperation<EventService.DailyLoginResult> op = ManagerCollection.Get<OnlineServiceManager>().GetService<EventService>().SetDailyLoginTimer(0);
        yield return op.RetryableWait(true);
        while (this.m_calendars.Count > 1)
        {
            this.m_calendars.RemoveLast<DailyLoginManager.Calendar>();
        }
        this.CurrentDefinitionIndex = 0;
        this.m_nextRewardIndex = 0;
        this.m_nextClaimTimeStamp = DKCTime.UtcNowTimestamp;
        this.m_nextClaimDateTime = DKCTime.UtcNow;
        this.m_lastSpecialEventGUID = string.Empty;
        SingletonInstance<Profile>.Instance.QueueSave(this);
        yield break;
    }

    /// <summary>
    /// Moves both the server timer and the local claim time to ten seconds from now.
    /// </summary>
    public IEnumerator DEBUG_AlmostResetDailyLogin()
    {
        AppServer.AsyncOperation<EventService.DailyLoginResult> op = ManagerCollection.Get<OnlineServiceManager>().GetService<EventService>().SetDailyLoginTimer(10);
        yield return op.RetryableWait(true);
        this.m_nextClaimTimeStamp = DKCTime.UtcNowTimestamp + 10.0;
        this.m_nextClaimDateTime = DKCTime.UtcNow.AddSeconds(10.0);
        SingletonInstance<Profile>.Instance.QueueSave(this);
        yield break;
    }

    /// <summary>
    /// Changes only the local claim time; the server timer is untouched.
    /// </summary>
    public void DEBUG_ResetClientTime()
    {
        this.m_nextClaimTimeStamp = DKCTime.UtcNowTimestamp;
        this.m_nextClaimDateTime = DKCTime.UtcNow;
        SingletonInstance<Profile>.Instance.QueueSave(this);
    }

    /// <summary>
    /// Changes only the server timer; local state is untouched.
    /// </summary>
    public IEnumerator DEBUG_ResetServerTime()
    {
        AppServer.AsyncOperation<EventService.DailyLoginResult> op = ManagerCollection.Get<OnlineServiceManager>().GetService<EventService>().SetDailyLoginTimer(0);
        yield return op.RetryableWait(true);
        yield break;
    }
}
