// Stand-in for the PCubed client's User: a PCubed account as the client sees it, with the sign-in it was made with.
using System.Collections.Generic;

namespace MelriLor.PCubed
{
    public class AuthServiceCredentials
    {
        public AuthServiceCredentials(string type, string id, string token)
        {
            Type = type;
            ID = id;
            Token = token;
        }

        public string Type { get; }

        public string ID { get; }

        public string Token { get; }
    }

    public class User
    {
        public User(string authServiceType, string authServiceId, string token)
        {
            PrimaryAuthService = new AuthServiceCredentials(authServiceType, authServiceId, token);
            AllAuthServices = new List<AuthServiceCredentials> { PrimaryAuthService };
        }

        public long PCubedID { get; internal set; }

        public string Alias { get; internal set; }

        public string SessionID { get; internal set; }

        public AuthServiceCredentials PrimaryAuthService { get; }

        public List<AuthServiceCredentials> AllAuthServices { get; }

        public override string ToString()
        {
            return string.Format("[User {0} '{1}' ({2})]", PCubedID, Alias, PrimaryAuthService.Type);
        }
    }
}
