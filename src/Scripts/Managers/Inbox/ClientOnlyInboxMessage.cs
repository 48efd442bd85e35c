using System.Collections.Generic;
using MelriLor.PCubed;

/// <summary>
/// A message that only ever exists on this device (never on the server): kept through server refreshes until claimed.
/// </summary>
public class ClientOnlyInboxMessage : LocalInboxMessage
{
    public ClientOnlyInboxMessage(string guid, InboxMessageType messageType, int typedMessageID, IDictionary<string, object> data)
        : base(messageType, typedMessageID, 0, data)
    {
        if (!string.IsNullOrEmpty(guid))
        {
            GUID = guid;
        }
        RecipientType = Message.MessageRecipientType.ClientOnly;
    }

    /// <summary>Adds a chest (by its id) to the message's rewards.</summary>
    public void SetChest(string chestId)
    {
        Data[InboxManager.Fields.ChestID] = chestId;
    }
}
