// Stand-in for the PCubed client's UserService: an anonymous account kept by the in-process backend (for every device), with login, logout and alias change.
using System;
using MelriLor.PCubed.AppServer;

namespace MelriLor.PCubed.Services
{
    public class UserService : OnlineService
    {
        public struct LoginResult
        {
            public User User;
            public ResponseStatus RequestStatus;
        }

        public event Action<User> LoginChanged;

        public event Action<User> UserModified;

        public User CurrentUser { get; private set; }

        public bool IsCurrentUserAuthenticated { get; private set; }

        public AsyncPCubedOperation<LoginResult> CreateAnonymousUser()
        {
            return Send("user/create_anonymous", r => new LoginResult { User = PCubedBackend.CreateAnonymousAccount(), RequestStatus = r.Status }, Unanswered);
        }

        public AsyncPCubedOperation<LoginResult> Login(string alias, string authServiceType, string token)
        {
            return Send("user/login", r =>
            {
                if (PCubedBackend.IsClientOutOfDate())
                {
                    r.Fail(Error.UpgradeRequired, "This client is older than the required version");
                    return new LoginResult { RequestStatus = r.Status };
                }
                User user = PCubedBackend.FindAccount(authServiceType, token);
                if (user == null)
                {
                    r.Fail(Error.LoginFailed, "No account has these credentials");
                    return new LoginResult { RequestStatus = r.Status };
                }
                if (!string.IsNullOrEmpty(alias) && PCubedBackend.SetAlias(user.PCubedID, alias))
                {
                    user.Alias = alias;
                }
                user.SessionID = Guid.NewGuid().ToString("N");
                CurrentUser = user;
                IsCurrentUserAuthenticated = true;
                LoginChanged?.Invoke(user);
                return new LoginResult { User = user, RequestStatus = r.Status };
            }, Unanswered);
        }

        public void Logout()
        {
            if (CurrentUser == null)
            {
                return;
            }
            CurrentUser = null;
            IsCurrentUserAuthenticated = false;
            LoginChanged?.Invoke(null);
        }

        public AsyncPCubedOperation<User> ChangeCurrentUserAlias(string alias)
        {
            return SendAsUser("user/change_alias", (r, user) =>
            {
                if (string.IsNullOrWhiteSpace(alias))
                {
                    r.Fail(Error.UnknownError, "The alias is empty");
                    return null;
                }
                if (!PCubedBackend.SetAlias(user.PCubedID, alias))
                {
                    r.Fail(Error.InvalidSession, "The account no longer exists");
                    return null;
                }
                user.Alias = alias;
                UserModified?.Invoke(user);
                return user;
            });
        }

        private static LoginResult Unanswered(Request request)
        {
            return new LoginResult { RequestStatus = request.Status };
        }
    }
}
