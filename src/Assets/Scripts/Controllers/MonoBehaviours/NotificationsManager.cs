/*
 * Schedules local notifications when the app is paused or quits, and cancels them when it resumes,
 * but only after the push service has raised DeviceRegistered. RefreshNotifications gathers
 * candidates from the free chest, raid key reset, spin wheel and check earnings timers plus every
 * re-engagement entry. It sorts them by scheduled time and skips any whose stack already holds a
 * higher priority. ClearNotifications cancels them and resets the badge, and m_sentNotifications
 * makes a second refresh first clear what the previous one scheduled.
 */
using UnityEngine;
using System.Collections.Generic;
using MelriLor.Core;
using MelriLor;
using MelriLor.Inventory;
using MelriLor.Notifications;
using MelriLor.PCubed.Services;

public class NotificationsManager : MonoBehaviour
{
    [SerializeField]
    private NotificationDatabase m_notificationData;

    /// <summary>
    /// Set only by the registration callback; until then RefreshNotifications and
    /// ClearNotifications both return at once.
    /// </summary>
    private bool m_hasRegistered    = false;
    private bool m_sentNotifications = false;

    private class PendingNotification
    {
        public PendingNotification(int prioirty, int stack, LocalNotification.Builder builder)
        {
            Priority = prioirty;
            Stack    = stack;
            Builder  = builder;
        }

        public int           Priority { get; private set; }
        public bool          HasPriority() { return Priority > -1;}
        public int           Stack { get; private set; }
        public LocalNotification.Builder Builder { get; private set; }
    };

	void Awake () 
    {
        PushNotifications.Instance.DeviceRegistered += OnNotificationsRegistered;
	}

    void OnNotificationsRegistered(string token)
    {
        m_hasRegistered = true;
        // Registration clears anything still scheduled, so a fresh session starts with no pending
        // notifications.
        ClearNotifications();
    }

    void OnApplicationPause(bool paused) 
    {
        if (paused)
        {
            RefreshNotifications();
        }
        else
        {        
            ClearNotifications();
        }
    }

    void OnApplicationQuit()
    {
        RefreshNotifications();
    }
	
    public void RefreshNotifications()
    {
        if (!m_hasRegistered) { return; }

        if (m_sentNotifications)
        {
            ClearNotifications();
        }

        m_sentNotifications = true;

        List<PendingNotification> pendingNotifications = GetPendingNotifications();

        // Ascending order means the earliest notification on each stack claims it first; later
        // ones are compared against the priority it recorded.
        pendingNotifications.Sort( (PendingNotification a, PendingNotification b) => { return a.Builder.ScheduledTime.CompareTo( b.Builder.ScheduledTime ); } );

        Dictionary<int,int> stackPrioritys = new Dictionary<int, int>();
        foreach (PendingNotification pending in pendingNotifications)
        {
            if (pending.HasPriority())
            {
                // A notification is skipped only if its stack holds a strictly greater priority.
                // Otherwise it overwrites the entry, so the map keeps a running maximum. Example
                // on stack 2: priority 5 at 08:00 is scheduled, priority 3 at 09:00 is skipped,
                // and priority 5 at 10:00 is scheduled because equal is not greater. Priority -1
                // never touches the map and is always scheduled.
                if (stackPrioritys.ContainsKey( pending.Stack ) && stackPrioritys[ pending.Stack ] > pending.Priority )
                {
                    continue;
                }
                else
                {
                    stackPrioritys[ pending.Stack ] = pending.Priority;
                }
            }

            LocalNotifications.Instance.ScheduleNotification( pending.Builder.Build() );
        }
    }

    List<PendingNotification> GetPendingNotifications()
    {
        List<PendingNotification> pendingNotifications = new List<PendingNotification>();

        GetPendingFreeChestNotification( ref pendingNotifications );

        GetPendingRaidKeysResetNotification( ref pendingNotifications );

        GetPendingSpinWheelNotification( ref pendingNotifications );

        GetPendingCheckEarningsNotification( ref pendingNotifications );

        // Re-engagement entries use the overload that takes data directly, so they bypass the
        // future-time, missing-definition and Enabled checks applied to the typed notifications.
        foreach(var reEngage in m_notificationData.ReEngagementDefinition)
        {
            pendingNotifications.Add( PrepareLocalNotification( reEngage.Data, System.DateTime.Now.AddDays( reEngage.DaysGone ) ) );
        }

        return pendingNotifications;
    }

    void GetPendingCheckEarningsNotification(ref List<PendingNotification> pendingNotifications)
    {
        // Picks the next 07:00. At 06:30 it gives today 07:00, and at 08:10 tomorrow 07:00. At
        // 07:45 Hour is 7, not greater than 7, so it gives today 07:00, which is already past and
        // is dropped by PrepareLocalNotification.
        System.DateTime giftTime = System.DateTime.Today;
        if (System.DateTime.Now.Hour > 7)
        {
            giftTime = giftTime.AddDays(1);
        }
        giftTime = giftTime.AddHours(7);

        PrepareLocalNotification( ref pendingNotifications,  NotificationDatabase.NotificationType.CheckEarnings, giftTime );
    }    

    void GetPendingSpinWheelNotification(ref List<PendingNotification> pendingNotifications)
    {
         var superCharger = ManagerCollection.Get<SuperChargerManager>();

         double timeRemaining = superCharger.MultiplierTimeRemaining;
         System.DateTime notifyTime = System.DateTime.Now.AddSeconds( timeRemaining );    

         PrepareLocalNotification( ref pendingNotifications, NotificationDatabase.NotificationType.SpinWheel, notifyTime);
    }

    void GetPendingFreeChestNotification(ref List<PendingNotification> pendingNotifications)
    {
        var freeChestManager = ManagerCollection.Get<FreeChestManager>();

        double timeRemaining = freeChestManager.SecondsRemaining;
        System.DateTime notifyTime = System.DateTime.Now.AddSeconds( timeRemaining );

        PrepareLocalNotification( ref pendingNotifications, NotificationDatabase.NotificationType.FreeChestRestocked, notifyTime);
    }

    void GetPendingRaidKeysResetNotification(ref List<PendingNotification> pendingNotifications)
    {
        double resetTimeStamp = ManagerCollection.Get<EnergyManager>().ResetTimeStamp;
        DKCLog.Log( "ResetTimeStamp: " + resetTimeStamp );

        System.DateTime resetTime = DKCTime.ToDateTime( resetTimeStamp );

        System.DateTime serverTime = ManagerCollection.Get<OnlineServiceManager>().GetPCubedService<TimeService>().ComputedCurrentServerTime;

        // The delay is measured against server time rather than the device clock, then added to
        // local Now. A device clock that is off therefore still yields the right wait.
        System.TimeSpan timeRemaining = resetTime - serverTime;

        double timeRemainingSeconds = timeRemaining.TotalSeconds;

        System.DateTime notifyTime = System.DateTime.Now.AddSeconds( timeRemainingSeconds );

        PrepareLocalNotification( ref pendingNotifications, NotificationDatabase.NotificationType.RaidKeysReset, notifyTime);
    }

    /// <summary>
    /// Adds nothing when the time is not strictly after Now, when the type has no definition, or
    /// when the definition is disabled.
    /// </summary>
    void PrepareLocalNotification(ref List<PendingNotification> list, NotificationDatabase.NotificationType type, System.DateTime time)
    {
        if ( time <= System.DateTime.Now)
        {
            return;
        }

        NotificationDatabase.NotificationData data = m_notificationData.GetNotificationDefintion( type );
        if (null == data) { return; }
        if (!data.Enabled) { return; }

        list.Add( PrepareLocalNotification( data, time ) );
    }

    PendingNotification PrepareLocalNotification(NotificationDatabase.NotificationData data, System.DateTime time)
    {
        LocalNotification.Builder builder = new LocalNotification.Builder();

        builder.SetMessage( data.Description )
               .SetTitle( data.Title )
               .SetID( data.ID )
               .SetAndroidNotificationIdentifier( data.Stack )
               .SetScheduledTime( time );

        return new PendingNotification( data.Priority, data.Stack, builder );
    }

    void ClearNotifications()
    {
        if (!m_hasRegistered) { return; }

        m_sentNotifications = false;

        LocalNotifications notifManager = LocalNotifications.Instance;
        // Cancels everything first, then also cancels each known ID individually, including every
        // re-engagement ID.
        notifManager.CancelAllNotifications();

        CancelNotification( NotificationDatabase.NotificationType.FreeChestRestocked);
        CancelNotification( NotificationDatabase.NotificationType.SpinWheel);
        CancelNotification( NotificationDatabase.NotificationType.CheckEarnings);
        CancelNotification( NotificationDatabase.NotificationType.RaidKeysReset);

        foreach (var reEngage in m_notificationData.ReEngagementDefinition)
        {
            LocalNotifications.Instance.CancelNotification( reEngage.Data.ID );
        }

        notifManager.SetApplicationIconBadgeNumber(0);
    }

    /// <summary>
    /// Types with no definition in the database are silently skipped.
    /// </summary>
    void CancelNotification(NotificationDatabase.NotificationType type)
    {
        NotificationDatabase.NotificationData data = m_notificationData.GetNotificationDefintion( type );
        if (null == data) { return; }

        LocalNotifications.Instance.CancelNotification( data.ID );
    }
}
