using System.Collections.Generic;
using MelriLor.Core;

namespace MelriLor.Notifications
{
    /// <summary>
    /// The device's local notifications: a plain scheduler keeping the scheduled ones by ID; nothing is shown, each change is logged.
    /// </summary>
    public class LocalNotifications : Singleton<LocalNotifications>
    {
        private readonly Dictionary<int, LocalNotification> m_scheduled = new Dictionary<int, LocalNotification>();
        private int m_badgeNumber = 0;

        /// <summary>Schedules the notification, replacing one with the same ID or the same Android identifier.</summary>
        public void ScheduleNotification(LocalNotification notification)
        {
            if (notification == null)
            {
                return;
            }

            if (notification.AndroidNotificationIdentifier >= 0)
            {
                var replaced = new List<int>();
                foreach (LocalNotification scheduled in m_scheduled.Values)
                {
                    if (scheduled.AndroidNotificationIdentifier == notification.AndroidNotificationIdentifier)
                    {
                        replaced.Add(scheduled.ID);
                    }
                }
                for (int i = 0; i < replaced.Count; i++)
                {
                    m_scheduled.Remove(replaced[i]);
                }
            }

            m_scheduled[notification.ID] = notification;
            Log.Info("LocalNotifications | Scheduled {0} '{1}' at {2:yyyy-MM-dd HH:mm:ss}", notification.ID, notification.Title, notification.ScheduledTime);
        }

        public void CancelNotification(int id)
        {
            if (m_scheduled.Remove(id))
            {
                Log.Info("LocalNotifications | Cancelled {0}", id);
            }
        }

        public void CancelAllNotifications()
        {
            if (m_scheduled.Count > 0)
            {
                Log.Info("LocalNotifications | Cancelled all ({0})", m_scheduled.Count);
                m_scheduled.Clear();
            }
        }

        public void SetApplicationIconBadgeNumber(int number)
        {
            if (m_badgeNumber != number)
            {
                m_badgeNumber = number;
                Log.Debug("LocalNotifications | Badge number {0}", number);
            }
        }
    }
}
