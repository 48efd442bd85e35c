// Stand-in for the PCubed client's MessagingService: the signed-in user's inbox, as held by the in-process backend (PCubedBackend.AddMessage puts messages in).
using System;
using System.Collections.Generic;
using MelriLor.PCubed.AppServer;

namespace MelriLor.PCubed.Services
{
    public class MessagingService : OnlineService
    {
        public List<MelriLor.PCubed.Message> AllMessages { get; private set; } = new List<MelriLor.PCubed.Message>();

        public AsyncPCubedOperation<bool> RefreshMessages(Action<bool> callback)
        {
            return SendAsUser("messages/list", (r, user) =>
            {
                AllMessages = PCubedBackend.MessagesFor(user.PCubedID);
                return true;
            }, op => callback?.Invoke(op.IsSuccessful));
        }

        public AsyncPCubedOperation<bool> MarkMessageRead(MelriLor.PCubed.Message message)
        {
            return SendAsUser("messages/mark_read", (r, user) =>
            {
                if (!PCubedBackend.MarkRead(message.GUID, user.PCubedID))
                {
                    r.Fail(Error.UnknownError, "No such message for this user");
                    return false;
                }
                message.IsRead = true;
                return true;
            });
        }
    }
}
