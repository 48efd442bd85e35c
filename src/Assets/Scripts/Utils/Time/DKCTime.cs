/*
 * Holds time constants and conversions between Unix-epoch seconds and DateTime. It reads the
 * per-frame time cached by TimeManager, and asks the TimeService for server time and how reliable
 * it is.
 */
using System;
using MelriLor.PCubed.Services;
using UnityEngine;

/// <summary>
/// Access any Uni-DateTime utility functions
/// </summary>
public static class DKCTime
{
    public static readonly double SECONDS_PER_DAY = 24 * 60 * 60;
    public static readonly double MINUTES_PER_DAY = SECONDS_PER_DAY / 60;
    public static readonly double HOURS_PER_DAY = SECONDS_PER_DAY / 3600;
    public static readonly double DAYS_PER_DAY = SECONDS_PER_DAY / (60 * 60 * 24);

    public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Both current-time properties read TimeManager's cache, which is refreshed in its Update, so
    /// reads within one frame agree. A TimeManager instance must exist.
    /// </summary>
    public static double UtcNowTimestamp
    {
        get
        {
            return TimeManager.Instance.UtcNowTimestamp;
        }
    }

    public static DateTime UtcNow
    {
        get
        {
            return TimeManager.Instance.UtcNow;
        }
    }

    /// <summary>
    /// Returns a DateTime for a given unix timestamp
    /// </summary>
    /// <param name="seconds"></param>
    /// <returns></returns>
    public static DateTime ToDateTime(this long seconds)
    {
        return ToDateTime((double)seconds);
    }

    public static DateTime ToDateTime(double seconds)
    {
        // Negative seconds map to DateTime.MinValue. A sum past DateTime's range throws
        // ArgumentOutOfRangeException, which maps to MaxValue.
        if(seconds < 0)
        {
            return DateTime.MinValue;
        }
        try
        {
            return DKCTime.UnixEpoch + TimeSpan.FromSeconds(seconds);
        }
        catch(ArgumentOutOfRangeException)
        {
            return DateTime.MaxValue;
        }
    }

    public static double ToTimestamp(DateTime start)
    {
        // DateTime subtraction ignores Kind, so the argument should already be in UTC.
        return (start - DKCTime.UnixEpoch).TotalSeconds;
    }

    public static bool ShouldTrustServerTime()
    {        
        TimeService timeService =  MelriLor.PCubed.CoreObjectManager.ServiceManager.GetService<TimeService>();

        return timeService.ServerTimeReliability == TimeService.Reliability.TimeReliable;
    }

    public static DateTime GetCurrentServerTime()
    {
        TimeService timeService = MelriLor.PCubed.CoreObjectManager.ServiceManager.GetService<TimeService>();
        // Returned whatever the reliability; check ShouldTrustServerTime first when that matters.
        return timeService.ComputedCurrentServerTime;
    }
}
