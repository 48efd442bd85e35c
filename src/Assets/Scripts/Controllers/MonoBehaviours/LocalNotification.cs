using System;

namespace MelriLor.Notifications
{
    /// <summary>
    /// A notification scheduled on the device (LocalNotifications.ScheduleNotification); made with its Builder.
    /// </summary>
    public class LocalNotification
    {
        public int ID { get; private set; }
        public string Title { get; private set; }
        public string Message { get; private set; }
        // Notifications with the same identifier replace each other on Android; -1 for none.
        public int AndroidNotificationIdentifier { get; private set; }
        public DateTime ScheduledTime { get; private set; }

        private LocalNotification()
        {
        }

        public class Builder
        {
            private int m_id;
            private string m_title = string.Empty;
            private string m_message = string.Empty;
            private int m_androidNotificationIdentifier = -1;
            private DateTime m_scheduledTime = DateTime.Now;

            public DateTime ScheduledTime { get { return m_scheduledTime; } }

            public Builder SetID(int id)
            {
                m_id = id;
                return this;
            }

            public Builder SetTitle(string title)
            {
                m_title = title ?? string.Empty;
                return this;
            }

            public Builder SetMessage(string message)
            {
                m_message = message ?? string.Empty;
                return this;
            }

            public Builder SetAndroidNotificationIdentifier(int identifier)
            {
                m_androidNotificationIdentifier = identifier;
                return this;
            }

            public Builder SetScheduledTime(DateTime time)
            {
                m_scheduledTime = time;
                return this;
            }

            public LocalNotification Build()
            {
                return new LocalNotification
                {
                    ID = m_id,
                    Title = m_title,
                    Message = m_message,
                    AndroidNotificationIdentifier = m_androidNotificationIdentifier,
                    ScheduledTime = m_scheduledTime
                };
            }
        }
    }
}
