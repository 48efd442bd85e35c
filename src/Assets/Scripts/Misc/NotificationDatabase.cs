/*
 * A ScriptableObject asset that holds notification definitions keyed by type, re-engagement
 * entries with a day offset, and a list of test notifications. Each NotificationData carries an
 * id, enabled flag, stack and priority. It also holds a string id whose "_TITLE" and "_DESC"
 * suffixed keys are translated each time Title or Description is read. Text is therefore built
 * from the current language and stored player name at the moment a notification is scheduled.
 */
using UnityEngine;
using UnityEngine.Assertions;
using System.Collections.Generic;
using MelriLor.Core.Storage;

public class NotificationDatabase : ScriptableObject
{
    public enum NotificationType
    {
        FreeChestRestocked,
        SpinWheel,
        CheckEarnings,
        RaidKeysReset,
    };

    [SerializeField] private List<NotificationDefinition> m_notificationDefintions;
    [SerializeField] private List<ReEngageDefition>       m_reEngagementDefinitions;
    [SerializeField] private List<NotificationData>       m_testNotifications;


    [System.Serializable]
    public class NotificationData
    {
        public NotificationData() { }

        [SerializeField,Tooltip("Unique number for this notification")]
        private int    m_id;
        [SerializeField,Tooltip("Should we show this notification")]
        private bool   m_enabled = true;
        [SerializeField,Tooltip("notifications with the same stack number will replace each other. -1 == no stacking")]
        private int    m_stack = -1;
        [SerializeField,Tooltip("High priority will prevent other notifications on the same stack overriding. -1 == ignore priority")]
        private int    m_priority = -1;
        [SerializeField]
        private string m_stringId = string.Empty;

        public bool Enabled  { get { return m_enabled; } }
        public int  ID       { get { return m_id; } }
        public int  Stack    { get { return m_stack; } }
        public int  Priority { get { return m_priority; } }
        /// <summary>
        /// Translated afresh on every read; nothing is cached.
        /// </summary>
        public string Title        { get { return TranslateString( m_stringId + "_TITLE" ); } }
        public string Description  { get { return TranslateString( m_stringId + "_DESC" ); } }

        /// <summary>
        /// If the translation contains {playername} and a stored name exists, the name is
        /// substituted. Otherwise the whole text is replaced by the translation of id + "_DEFAULT".
        /// Any remaining "{" is run through string.Format with two empty arguments, so "Hi {0}!"
        /// becomes "Hi !". A format exception only logs a warning and returns the unformatted text.
        /// </summary>
        private string TranslateString(string id)
        {
            string result = MelriLor.Localisation.Localisation.Instance.Translate( id );

            if (result.Contains( "{playername}" ))
            {
                string playername = (string)KeyValueStorage.GetValue( "dkc.pvp.name", string.Empty );
                if (!string.IsNullOrEmpty( playername ))
                {
                    result = result.Replace( "{playername}", playername );
                }
                else
                {
                    result = MelriLor.Localisation.Localisation.Instance.Translate( id + "_DEFAULT" );
                }
            }

            if (result.Contains( "{" ))
            {
                try
                {
                    result = string.Format( result, string.Empty, string.Empty );
                }
                catch
                {
                    DKCLog.Warning( "Exception while formatting string id: " + id + ", format string: " + result );
                }
            }

            return result;
        }
    };

    [System.Serializable]
	public class NotificationDefinition 
	{
        [SerializeField]
        private NotificationType m_notificationType;
        [SerializeField]
        private NotificationData m_data;

        public NotificationType Type { get { return m_notificationType; } }
        public NotificationData Data { get { return m_data; } }
	};

    [System.Serializable]
    public class ReEngageDefition
    {
        [SerializeField]
        private int m_daysGone;
        [SerializeField]
        private NotificationData m_data;

        public int              DaysGone { get { return m_daysGone; } }
        public NotificationData Data     { get { return m_data; } }
    };

    /// <summary>
    /// Linear search where the first matching entry wins, so later duplicates of a type are never
    /// returned; returns null when no entry has the type.
    /// </summary>
    public NotificationData GetNotificationDefintion(NotificationDatabase.NotificationType type)
    {
        foreach (NotificationDefinition notifDef in m_notificationDefintions)
        {
            if (type == notifDef.Type)
            {
                return notifDef.Data;
            }
        }

        return null;
    }

    public List<ReEngageDefition> ReEngagementDefinition
    {
        get { return m_reEngagementDefinitions; }
    }
    

    public List<NotificationData> TestNotifications 
    {
        get { return m_testNotifications; }
    }
}
