/*
 * Turns a duration into a localised string. TimeToString splits seconds or a TimeSpan into days,
 * hours, minutes and seconds. TimeFormat then builds a translation key from the units that are
 * non-zero, picks the matching values and hands both to Localisation. Every call assembles its key
 * in one static StringBuilder, which is cleared after the key is read. The extension class lets
 * numbers and TimeSpans call the same paths.
 */
using System;
using System.Text;
using MelriLor.Localisation;
using UnityEngine;

public static class TimeFormatter
{
    /// <summary>
    /// The key parts are joined in order: the prefix, then the unit tags, then an optional short
    /// suffix.
    /// </summary>
    static string s_prefix = "TIME_FORMATTED";
    static string s_days = "_DAYS";
    static string s_hours = "_HOURS";
    static string s_minutes = "_MINUTES";
    static string s_seconds = "_SECONDS";
    static string s_shortSuffix = "_SHORT";

    private static StringBuilder m_stringBuilder = new StringBuilder();

    /// <summary>
    /// Convert to a string using days, hours, minutes, and seconds.
    /// </summary>
    /// <param name="time">The raw floating point number to be formatted.</param>
    /// <returns>The time as a string.</returns>
    public static string TimeToString(double time, int precision = 0)
    {
        // Example: 90061.5 gives days 1, hours floor(3661.5 / 3600) = 1, minutes floor(61.5 / 60)
        // = 1, and seconds 1.5 before truncation.
        double days = Math.Floor(time / (3600 * 24));
        double hours = Math.Floor(time % (3600 * 24) / 3600);
        double minutes = Math.Floor(time % 3600 / 60);

        var seconds = time % 60;
        seconds = MathsUtils.Truncate(seconds, precision);
        
        // The arguments go in as days, seconds, minutes, hours, which is TimeFormat's parameter
        // order, not largest to smallest.
        return TimeFormat(days, seconds, minutes, hours, true, precision);
    }

    public static string TimeFormat(double days, double seconds, double minutes, double hours, bool useShort, int precision = 0)
    {
        // Format the output
        m_stringBuilder.Append(s_prefix);

        // Days always bring hours and drop minutes and seconds. Hours bring minutes. Otherwise the
        // result is minutes and seconds, or seconds alone when minutes are zero. For example, 0 d
        // 0 h 5 m 7 s gives TIME_FORMATTED_MINUTES_SECONDS_SHORT with the values 5 and "7".
        bool dayed = days > 0;
        bool houred = (dayed || hours > 0);
        bool minuted = (!dayed && (houred || minutes > 0));
        bool secondsed = (!dayed && !houred);

        // Output what is relevant
        if (dayed)
        {
            m_stringBuilder.Append(s_days);
        }
        if (houred)
        {
            m_stringBuilder.Append(s_hours);
        }
        if (minuted)
        {
            m_stringBuilder.Append(s_minutes);
        }
        if (secondsed)
        {
            m_stringBuilder.Append(s_seconds);
        }
      
        // Short output.
        if (useShort || dayed || (minuted && secondsed))
        {
            // The short suffix is added whenever useShort is set, and also without it for any day
            // value or for a minutes-and-seconds pair.
            m_stringBuilder.Append(s_shortSuffix);
        }

        object[] values = null;

        if (dayed)
        {
            if (houred)
            {
                // Only the second value is formatted with N{precision}; the first is passed as a
                // raw double.
                values = new object[] { days, hours.ToString($"N{precision}") };
            }
            else
            {
                values = new object[] { days };
            }
        }
        else if (houred)
        {
            if (minuted)
            {
                values = new object[] { hours, minutes.ToString($"N{precision}") };
            }
            else
            {
                values = new object[] { hours };
            }
        }
        else if (minuted)
        {
            if (secondsed)
            {
                values = new object[] { minutes, seconds.ToString($"N{precision}") };
            }
            else
            {
                values = new object[] { minutes };
            }
        }
        else if (secondsed)
        {
            values = new object[] { seconds.ToString($"N{precision}") };
        }
        else
        {
            DKCLog.Error("This should not be hit!");
        }
        var toKey = m_stringBuilder.ToString();
        // Clears the shared builder before returning, so the next call starts from an empty key.
        m_stringBuilder.Length = 0;
        return Localisation.Instance.TranslateWithParameter(toKey, values);



    }

    public static string TimeToString(TimeSpan timeSpan, int precision = 0)
    {
        // TimeSpan components are whole numbers, so fractional seconds are dropped whatever the
        // precision.
        int days = timeSpan.Days;
        int hours = timeSpan.Hours;
        int minutes = timeSpan.Minutes;
        int seconds = timeSpan.Seconds;

        return TimeFormat(days, seconds, minutes, hours, true, precision);
    }

    public static string TimeToStringLong(TimeSpan timeSpan, int precision = 0)
    {
        int days = timeSpan.Days;
        int hours = timeSpan.Hours;
        int minutes = timeSpan.Minutes;
        int seconds = timeSpan.Seconds;

        return TimeFormat(days, seconds, minutes, hours, false, precision);
    }
}

/// <summary>
/// Extension methods for converting timestamps into the Days:Hours:Mintutes:Seconds format
/// </summary>
public static class TimeFormatterExtensions
{
    public static string TimeToString(this double time, int precision = 0)
    {
        return TimeFormatter.TimeToString(time, precision);
    }

    public static string TimeToString(this float time, int precision = 0)
    {
        return TimeFormatter.TimeToString(time, precision);
    }

    public static string TimeToString(this int time, int precision = 0)
    {
        return TimeFormatter.TimeToString(time, precision);
    }

    public static string TimeToString(this TimeSpan time, int precision = 0)
    {
        return TimeFormatter.TimeToString(time, precision);
    }

    public static string TimeToString(this double time, UnitDisplay.DisplayNames displayNames, int precision = 0)
    {
        // Any choice other than Abbreviated goes through a TimeSpan to the long form, so
        // fractional seconds are lost on that path.
        return displayNames == UnitDisplay.DisplayNames.Abbreviated ? TimeFormatter.TimeToString(time, precision) : TimeFormatter.TimeToStringLong(TimeSpan.FromSeconds(time), precision);
    }
}
