// Stand-in for the PCubed client's Message: one inbox message from the backend, for everyone (Global) or for one user.
using System;
using System.Collections.Generic;

namespace MelriLor.PCubed
{
    public class Message
    {
        public enum MessageRecipientType
        {
            Global = 0,
            User = 1,
            ClientOnly = 2
        }

        public Message(string guid, MessageRecipientType recipientType, long recipientID, Dictionary<string, object> data)
        {
            GUID = string.IsNullOrEmpty(guid) ? Guid.NewGuid().ToString() : guid;
            RecipientType = recipientType;
            RecipientID = recipientID;
            Data = data ?? new Dictionary<string, object>();
        }

        public string GUID { get; }

        public MessageRecipientType RecipientType { get; }

        public long RecipientID { get; }

        public int MessageType { get; set; }

        public int TypedMessageID { get; set; }

        public int EventID { get; set; }

        public long ExpiryTime { get; set; }

        public Dictionary<string, object> Data { get; }

        public bool IsRead { get; internal set; }

        internal bool HasExpired(long now)
        {
            return ExpiryTime > 0 && ExpiryTime <= now;
        }

        internal Message CopyFor(bool isRead)
        {
            return new Message(GUID, RecipientType, RecipientID, new Dictionary<string, object>(Data))
            {
                MessageType = MessageType,
                TypedMessageID = TypedMessageID,
                EventID = EventID,
                ExpiryTime = ExpiryTime,
                IsRead = isRead
            };
        }
    }
}
