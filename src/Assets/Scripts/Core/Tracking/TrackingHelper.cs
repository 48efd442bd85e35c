using System.Collections.Generic;
using System.Text;
using MelriLor.Analytics;

/// <summary>
/// Adds the player's overall figures ("ov:" attributes) to analytics events, and writes events to the log.
/// </summary>
public static class TrackingHelper
{
    private const string c_overallPrefix = "ov:";

    public static void AddOveralls(AnalyticEvent appEvent, bool includeProgress)
    {
        LifetimeStats stats = SingletonInstance<LifetimeStats>.Instance;
        if (appEvent == null || stats == null)
        {
            return;
        }

        appEvent.AddInt(c_overallPrefix + "LifetimePurchases", stats.LifetimePurchases);
        appEvent.AddDouble(c_overallPrefix + "SecondsPlayed", stats.TotalSeconds);
        if (includeProgress)
        {
            appEvent.AddInt(c_overallPrefix + "Prestiges", stats.LifetimePrestiges);
            appEvent.AddInt(c_overallPrefix + "HighestEnvironment", stats.HighestOwnedEnvironment);
            appEvent.AddInt(c_overallPrefix + "PVPRaidsWon", stats.TotalPVPRaidsWon);
        }
    }

    public static void LogEvent(AnalyticEvent appEvent)
    {
        if (appEvent == null)
        {
            return;
        }

        StringBuilder builder = new StringBuilder("Analytics event: ").Append(appEvent.Name);
        foreach (KeyValuePair<string, System.IConvertible> attribute in appEvent.Attributes)
        {
            builder.Append(", ").Append(attribute.Key).Append('=').Append(attribute.Value);
        }
        DKCLog.Log(builder.ToString());
    }
}
