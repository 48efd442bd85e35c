namespace MelriLor.Core.Logging
{
    /// <summary>
    /// How serious a line written through Log is; picks the engine's log call.
    /// </summary>
    public enum LogLevel
    {
        Debug,
        Info,
        Warning,
        Error
    }
}
