namespace MelriLor.Analytics
{
    /// <summary>
    /// Picks which of the game's analytic events go on to AppsFlyer, and as what event (shouldSend false: none).
    /// </summary>
    public abstract class AppsFlyerAppEventHandler
    {
        public abstract AnalyticEvent ProcessAppEvent(AnalyticEvent appEvent, out bool shouldSend);
    }
}
