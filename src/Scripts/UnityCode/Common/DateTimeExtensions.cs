/*
 * Small DateTime helpers: choosing the earlier or later of two values and formatting as long date
 * and long time joined by "@".
 */
using System;

public static class DateTimeExtensions
{
    public static DateTime Min(DateTime one, DateTime two)
    {
        return one > two ? two : one;
    }
    public static DateTime Max(DateTime one, DateTime two)
    {
        return one > two ? one : two;
    }
    public static string LongDateTimeString(this DateTime dt)
    {
        // Uses the current thread culture's long date and time patterns.
        return string.Format("{0}@{1}", dt.ToLongDateString(), dt.ToLongTimeString());
    }

    public static string LocalLongDateTimeString(this DateTime dt)
    {
        return LongDateTimeString(dt.ToLocalTime());
    }
}
