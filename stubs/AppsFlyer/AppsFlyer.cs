// Stand-in for the AppsFlyer SDK: writes the in-app events it is sent to the log.
using System.Collections.Generic;
using System.Linq;

namespace AppsFlyerSDK
{
    public static class AppsFlyer
    {
        public static void sendEvent(string eventName, Dictionary<string, string> eventValues)
        {
            string values = string.Join(", ", eventValues.Select(v => v.Key + "=" + v.Value));
            UnityEngine.Debug.Log("[AppsFlyer] In-app event " + eventName + (values.Length > 0 ? " " + values : string.Empty));
        }
    }
}
