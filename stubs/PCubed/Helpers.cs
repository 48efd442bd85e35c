// Stand-in for the PCubed client's Helpers: epoch time conversions and typed reads from JSON-like dictionaries.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace MelriLor.PCubed
{
    public static class Helpers
    {
        public static DateTime EpochTimeStamp { get; } = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime EpochTimeToUTCTime(long seconds)
        {
            return EpochTimeStamp.AddSeconds(seconds);
        }

        public static bool TryGetTypedValue<T>(this IDictionary<string, object> dict, string key, out T value)
        {
            return TryGetTypedValue(dict, key, default(T), out value);
        }

        public static bool TryGetTypedValue<T>(this IDictionary<string, object> dict, string key, T defaultValue, out T value)
        {
            value = defaultValue;
            if (dict == null || key == null || !dict.TryGetValue(key, out object raw) || raw == null)
            {
                return false;
            }
            if (raw is T typed)
            {
                value = typed;
                return true;
            }
            try
            {
                if (typeof(T).IsEnum)
                {
                    value = (T)Enum.ToObject(typeof(T), Convert.ToInt64(raw, CultureInfo.InvariantCulture));
                    return true;
                }
                if (raw is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
                {
                    value = (T)Convert.ChangeType(raw, typeof(T), CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException)
            {
            }
            return false;
        }
    }
}
