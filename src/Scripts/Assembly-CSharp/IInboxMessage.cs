using System;
using System.Collections.Generic;
using MelriLor.PCubed;

/// <summary>
/// A message in the player's inbox: from the server (global or for this user), or made on this device.
/// Its content is a dictionary of named values (see InboxManager.Fields).
/// </summary>
public interface IInboxMessage
{
    string GUID { get; set; }

    Message.MessageRecipientType RecipientType { get; set; }

    InboxMessageType MessageType { get; }

    int TypedMessageID { get; }

    int EventID { get; }

    /// <summary>True when the message belongs to a leaderboard event (it is handled by the event, not shown in the inbox).</summary>
    bool LinkedToEvent { get; }

    bool IsRead { get; set; }

    bool IsSeen { get; set; }

    /// <summary>Expiry as a unix timestamp in seconds; 0 when it has none.</summary>
    long ExpiryTime { get; }

    DateTime ExpiryDate { get; }

    IDictionary<string, object> Data { get; }

    void SetExpiryDate(DateTime expiryDate);

    bool HasExpired();

    void MarkMessageRead();

    T Get<T>(string key, T defaultValue);

    T GetOrNull<T>(string key);

    string GetOrNull(string key);

    bool IsBoolToggled(string key, bool defaultValue = false);

    bool HasDataValue(string key, string value);
}
