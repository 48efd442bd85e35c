using System;
using System.Collections.Generic;
using MelriLor.PCubed;

/// <summary>
/// An inbox message kept on this device: loaded from the profile, or made by the game itself.
/// </summary>
public class LocalInboxMessage : IInboxMessage
{
    private readonly IDictionary<string, object> m_data;
    private readonly InboxMessageType m_messageType;
    private readonly int m_typedMessageID;
    private readonly int m_eventID;

    public LocalInboxMessage(InboxMessageType messageType, int typedMessageID, int eventID, IDictionary<string, object> data)
    {
        m_messageType = messageType;
        m_typedMessageID = typedMessageID;
        m_eventID = eventID;
        m_data = data ?? new Dictionary<string, object>();
        GUID = Guid.NewGuid().ToString();
        RecipientType = Message.MessageRecipientType.User;
    }

    public string GUID { get; set; }

    public Message.MessageRecipientType RecipientType { get; set; }

    public InboxMessageType MessageType
    {
        get { return m_messageType; }
    }

    public int TypedMessageID
    {
        get { return m_typedMessageID; }
    }

    public int EventID
    {
        get { return m_eventID; }
    }

    public bool LinkedToEvent
    {
        get { return m_eventID > 0; }
    }

    public bool IsRead { get; set; }

    public bool IsSeen { get; set; }

    public long ExpiryTime { get; protected set; }

    public DateTime ExpiryDate
    {
        get { return ExpiryTime > 0 ? DKCTime.ToDateTime(ExpiryTime) : DateTime.MaxValue; }
    }

    public IDictionary<string, object> Data
    {
        get { return m_data; }
    }

    public void SetExpiryDate(DateTime expiryDate)
    {
        if (expiryDate == DateTime.MaxValue || expiryDate == DateTime.MinValue)
        {
            ExpiryTime = 0;
            return;
        }
        ExpiryTime = (long)DKCTime.ToTimestamp(expiryDate);
    }

    public bool HasExpired()
    {
        if (ExpiryTime <= 0 || IsBoolToggled(InboxManager.Fields.NeverExpires))
        {
            return false;
        }
        return ExpiryTime <= DKCTime.UtcNowTimestamp;
    }

    public virtual void MarkMessageRead()
    {
        IsRead = true;
    }

    public T Get<T>(string key, T defaultValue)
    {
        T value;
        m_data.TryGetTypedValue(key, defaultValue, out value);
        return value;
    }

    public T GetOrNull<T>(string key)
    {
        return Get(key, default(T));
    }

    public string GetOrNull(string key)
    {
        return Get<string>(key, null);
    }

    public bool IsBoolToggled(string key, bool defaultValue = false)
    {
        object raw;
        if (!m_data.TryGetValue(key, out raw) || raw == null)
        {
            return defaultValue;
        }

        if (raw is bool)
        {
            return (bool)raw;
        }

        string text = Convert.ToString(raw).Trim();
        if (string.Equals(text, InboxManager.Fields.ToggleOn, StringComparison.OrdinalIgnoreCase)
            || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase)
            || text == "1")
        {
            return true;
        }

        if (string.Equals(text, InboxManager.Fields.ToggleOff, StringComparison.OrdinalIgnoreCase)
            || string.Equals(text, "false", StringComparison.OrdinalIgnoreCase)
            || text == "0")
        {
            return false;
        }

        return defaultValue;
    }

    public bool HasDataValue(string key, string value)
    {
        return GetOrNull(key) == value;
    }
}
