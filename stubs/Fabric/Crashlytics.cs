// Stand-in for the Fabric Crashlytics SDK: writes what it is told to the log.
using System.Diagnostics;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        private const string c_prefix = "[Crashlytics] ";

        public static void Log(string message)
        {
            UnityEngine.Debug.Log(c_prefix + message);
        }

        public static void SetKeyValue(string key, string value)
        {
            UnityEngine.Debug.Log(c_prefix + "Key " + key + " = " + value);
        }

        public static void SetUserIdentifier(string identifier)
        {
            UnityEngine.Debug.Log(c_prefix + "User " + identifier);
        }

        public static void RecordCustomException(string name, string reason, StackTrace stackTrace)
        {
            RecordCustomException(name, reason, stackTrace == null ? null : stackTrace.ToString());
        }

        public static void RecordCustomException(string name, string reason, string stackTrace)
        {
            string message = c_prefix + "Exception " + name + ": " + reason;
            if (!string.IsNullOrEmpty(stackTrace))
            {
                message += "\n" + stackTrace.TrimEnd();
            }
            UnityEngine.Debug.Log(message);
        }
    }
}
