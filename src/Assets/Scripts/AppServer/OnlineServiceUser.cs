using System;
using System.Collections.Generic;

namespace AppServer
{
    // The player as the app server knows them, from the "user" object of a login or update reply.
    public class OnlineServiceUser
    {
        public long PCubedID { get; private set; }

        public string Alias { get; private set; }

        public static OnlineServiceUser Parse(IDictionary<string, object> data)
        {
            if (data == null)
            {
                return null;
            }
            OnlineServiceUser user = new OnlineServiceUser();
            object value;
            if (data.TryGetValue("id", out value) && value != null)
            {
                user.PCubedID = Convert.ToInt64(value);
            }
            if (data.TryGetValue("alias", out value) && value != null)
            {
                user.Alias = Convert.ToString(value);
            }
            return user;
        }

        public override string ToString()
        {
            return string.Format("[OnlineServiceUser: PCubedID={0}, Alias={1}]", PCubedID, Alias);
        }
    }
}
