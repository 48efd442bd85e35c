using MelriLor.PCubed;
using MelriLor.PCubed.Services;

/// <summary>
/// An inbox message from the PCubed server. Reading it is also told to the server.
/// </summary>
public class OnlineInboxMessage : LocalInboxMessage
{
    private readonly Message m_message;

    public OnlineInboxMessage(Message message)
        : base((InboxMessageType)message.MessageType, message.TypedMessageID, message.EventID, message.Data)
    {
        m_message = message;
        GUID = message.GUID;
        RecipientType = message.RecipientType;
        IsRead = message.IsRead;
        ExpiryTime = message.ExpiryTime;
    }

    public override void MarkMessageRead()
    {
        base.MarkMessageRead();

        OnlineServiceManager onlineServiceManager = ManagerCollection.Get<OnlineServiceManager>();
        MessagingService messagingService = onlineServiceManager != null ? onlineServiceManager.GetPCubedService<MessagingService>() : null;
        if (messagingService != null && !m_message.IsRead)
        {
            messagingService.MarkMessageRead(m_message);
        }
    }
}
