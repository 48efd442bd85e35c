using System;
using MelriLor.Core.Logging;

namespace MelriLor.Core
{
    /// <summary>
    /// The framework's logger: formats the message and hands it to the engine's Debug log.
    /// </summary>
    public static class Log
    {
        public static void Debug(string message)
        {
            Write(LogLevel.Debug, message);
        }

        public static void Debug(string format, params object[] args)
        {
            Write(LogLevel.Debug, Format(format, args));
        }

        public static void Info(string message)
        {
            Write(LogLevel.Info, message);
        }

        public static void Info(string format, params object[] args)
        {
            Write(LogLevel.Info, Format(format, args));
        }

        public static void Warning(string message)
        {
            Write(LogLevel.Warning, message);
        }

        public static void Warning(string format, params object[] args)
        {
            Write(LogLevel.Warning, Format(format, args));
        }

        public static void Error(string message)
        {
            Write(LogLevel.Error, message);
        }

        public static void Error(string format, params object[] args)
        {
            Write(LogLevel.Error, Format(format, args));
        }

        public static void Exception(Exception exception)
        {
            UnityEngine.Debug.LogException(exception);
        }

        private static string Format(string format, object[] args)
        {
            if (format == null || args == null || args.Length == 0)
            {
                return format;
            }
            try
            {
                return string.Format(format, args);
            }
            catch (FormatException)
            {
                // A bad format string still gets its text and arguments into the log.
                return format + " [" + string.Join(", ", args) + "]";
            }
        }

        private static void Write(LogLevel level, string message)
        {
            switch (level)
            {
                case LogLevel.Warning:
                    UnityEngine.Debug.LogWarning(message);
                    break;
                case LogLevel.Error:
                    UnityEngine.Debug.LogError(message);
                    break;
                default:
                    UnityEngine.Debug.Log(message);
                    break;
            }
        }
    }
}
