/*
 * Thin static facade over MelriLor.Core.Log that offers a leveled API of Log, Debug, Info,
 * Warning, Error and Exception. Log and Debug both write at the Debug level. The single-object
 * overloads first pass their argument through ConvertObject, so a null message is logged as the
 * text "null". The format overloads, which take one to four arguments, pass the format string and
 * arguments through unchanged.
 */
using System;
using UnityEngine;
using MelriLor.Core;

/// <summary>
/// Static utility class for simple logging
/// </summary>
public static class DKCLog
{
    /// <summary>
    /// Alias for Debug: it writes at the Debug level, because the core logger is called with Debug
    /// here.
    /// </summary>
    public static void Log(object message)
    {
        MelriLor.Core.Log.Debug(ConvertObject(message));
    }

    public static void Debug(object message)
    {
        MelriLor.Core.Log.Debug(ConvertObject(message));
    }

    public static void Info(object message)
    {
        MelriLor.Core.Log.Info(ConvertObject(message));
    }
		
    public static void Warning(object message)
    {
        MelriLor.Core.Log.Warning(ConvertObject(message));
    }

    public static void Error(object message)
    {
        MelriLor.Core.Log.Error(ConvertObject(message));
    }

    /// <summary>
    /// Passes the exception object through as is, without ConvertObject, so the core logger
    /// receives the full exception rather than its string.
    /// </summary>
    public static void Exception(Exception ex)
    {
        MelriLor.Core.Log.Exception(ex);
    }

    /// <summary>
    /// Format overloads skip ConvertObject, so any handling of null arguments or a null format is
    /// left to the core logger.
    /// </summary>
    public static void Log(string format, object arg0)
    {
        MelriLor.Core.Log.Debug(format, arg0);
    }

    public static void Debug(string format, object arg0)
    {
        MelriLor.Core.Log.Debug(format, arg0);
    }

    public static void Info(string format, object arg0)
    {
        MelriLor.Core.Log.Info(format, arg0);
    }

    public static void Warning(string format, object arg0)
    {
        MelriLor.Core.Log.Warning(format, arg0);
    }

    public static void Error(string format, object arg0)
    {
        MelriLor.Core.Log.Error(format, arg0);
    }

    /// <summary>
    /// Same routing as the one-argument form; Log again maps to the Debug level.
    /// </summary>
    public static void Log(string format, object arg0, object arg1)
    {
        MelriLor.Core.Log.Debug(format, arg0, arg1);
    }

    public static void Debug(string format, object arg0, object arg1)
    {
        MelriLor.Core.Log.Debug(format, arg0, arg1);
    }

    public static void Info(string format, object arg0, object arg1)
    {
        MelriLor.Core.Log.Info(format, arg0, arg1);
    }

    public static void Warning(string format, object arg0, object arg1)
    {
        MelriLor.Core.Log.Warning(format, arg0, arg1);
    }

    public static void Error(string format, object arg0, object arg1)
    {
        MelriLor.Core.Log.Error(format, arg0, arg1);
    }

    public static void Log(string format, object arg0, object arg1, object arg2)
    {
        MelriLor.Core.Log.Debug(format, arg0, arg1, arg2);
    }

    public static void Debug(string format, object arg0, object arg1, object arg2)
    {
        MelriLor.Core.Log.Debug(format, arg0, arg1, arg2);
    }

    public static void Info(string format, object arg0, object arg1, object arg2)
    {
        MelriLor.Core.Log.Info(format, arg0, arg1, arg2);
    }

    public static void Warning(string format, object arg0, object arg1, object arg2)
    {
        MelriLor.Core.Log.Warning(format, arg0, arg1, arg2);
    }

    public static void Error(string format, object arg0, object arg1, object arg2)
    {
        MelriLor.Core.Log.Error(format, arg0, arg1, arg2);
    }

    public static void Log(string format, object arg0, object arg1, object arg2, object arg3)
    {
        MelriLor.Core.Log.Debug(format, arg0, arg1, arg2, arg3);
    }

    public static void Debug(string format, object arg0, object arg1, object arg2, object arg3)
    {
        MelriLor.Core.Log.Debug(format, arg0, arg1, arg2, arg3);
    }

    public static void Info(string format, object arg0, object arg1, object arg2, object arg3)
    {
        MelriLor.Core.Log.Info(format, arg0, arg1, arg2, arg3);
    }

    public static void Warning(string format, object arg0, object arg1, object arg2, object arg3)
    {
        MelriLor.Core.Log.Warning(format, arg0, arg1, arg2, arg3);
    }

    public static void Error(string format, object arg0, object arg1, object arg2, object arg3)
    {
        MelriLor.Core.Log.Error(format, arg0, arg1, arg2, arg3);
    }

    /// <summary>
    /// Null gives the literal "null"; anything else gives its ToString(). For example, the int 5
    /// gives "5".
    /// </summary>
    public static string ConvertObject(object message)
    {
        return message==null?"null":message.ToString();
    }
}
