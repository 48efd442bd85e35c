// Stand-in for the PCubed client's AuthServiceManager: the third-party sign-ins (Facebook, Google) PCubed accounts can use; none is available here.
using System;

namespace MelriLor.PCubed.AppIntegration
{
    public abstract class AuthServiceHandler
    {
        public abstract string AuthServiceName { get; }

        public abstract void AuthenticateUser(bool allowUserInteraction, Action<bool, string> callback);
    }

    public sealed class AuthServiceManager
    {
        public static AuthServiceManager Instance { get; } = new AuthServiceManager();

        public AuthServiceHandler GetAuthService(string authServiceType)
        {
            return null;
        }
    }
}
