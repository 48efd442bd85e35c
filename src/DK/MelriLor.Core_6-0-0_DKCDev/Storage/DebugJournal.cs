using System.Diagnostics;

namespace MelriLor.Core.Storage
{
    /// <summary>
    /// The kinds of trouble the storage reports through DebugJournal.
    /// </summary>
    public enum CustomExceptionType
    {
        StorageLoadFailed,
        StorageSaveFailed,
        StorageImportFailed,
        StorageContextMismatch
    }

    /// <summary>
    /// Where reported storage trouble goes besides the log (the game plugs in its crash reporter).
    /// </summary>
    public abstract class ACustomExceptionLogging
    {
        public abstract void LogCustomException(CustomExceptionType exceptionType, string info, StackTrace trace);
    }

    /// <summary>
    /// The storage's record of trouble: written to the log and handed to the custom exception logging if set.
    /// </summary>
    public static class DebugJournal
    {
        private static ACustomExceptionLogging s_customExceptionLogging = null;

        public static void SetCustomExceptionLogging(ACustomExceptionLogging customExceptionLogging)
        {
            s_customExceptionLogging = customExceptionLogging;
        }

        internal static void LogCustomException(CustomExceptionType exceptionType, string info)
        {
            Log.Error("{0}: {1}", exceptionType, info);
            if (s_customExceptionLogging != null)
            {
                s_customExceptionLogging.LogCustomException(exceptionType, info, new StackTrace(1, true));
            }
        }
    }
}
