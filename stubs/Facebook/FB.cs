// Stand-in for the Facebook Unity SDK: writes the app events it is told to the log.
namespace Facebook.Unity
{
    public static class FB
    {
        public static void LogAppEvent(string logEvent)
        {
            UnityEngine.Debug.Log("[Facebook] App event " + logEvent);
        }
    }

    public static class AppEventName
    {
        public const string CompletedTutorial = "fb_mobile_tutorial_completion";
    }
}
