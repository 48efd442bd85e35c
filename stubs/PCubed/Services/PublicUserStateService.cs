// Stand-in for the PCubed client's PublicUserStateService: stores the signed-in user's public state text in the in-process backend.
using System;
using MelriLor.PCubed.AppServer;

namespace MelriLor.PCubed.Services
{
    public class PublicUserStateService : OnlineService
    {
        public AsyncPCubedOperation<bool> SetCurrentUserState(string state, Action<bool> callback)
        {
            return SendAsUser("user_state/public/set", (r, user) =>
            {
                PCubedBackend.SetPublicState(user.PCubedID, state ?? string.Empty);
                return true;
            }, op => callback?.Invoke(op.IsSuccessful));
        }
    }
}
