// Stand-in for Unity's UnityEngine.Application: paths, version and platform of this headless host.
using System;
using System.IO;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public enum StackTraceLogType
    {
        None,
        ScriptOnly,
        Full
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Japanese = 22,
        Korean = 23,
        Portuguese = 28,
        Russian = 30,
        Spanish = 34,
        ChineseSimplified = 40,
        ChineseTraditional = 41,
        Unknown = 42
    }

    public enum RuntimePlatform
    {
        LinuxPlayer = 13,
        Android = 11,
        IPhonePlayer = 8
    }

    public static class Application
    {
        private static string s_persistentDataPath;

        public static string persistentDataPath
        {
            get
            {
                if (s_persistentDataPath == null)
                {
                    string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                    if (string.IsNullOrEmpty(dir))
                    {
                        dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".dungeon-game");
                    }
                    Directory.CreateDirectory(dir);
                    s_persistentDataPath = dir;
                }
                return s_persistentDataPath;
            }
        }

        public static string version => "1.0.0";

        public static string identifier => "com.melrilor.dungeon";

        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        public static bool isPlaying => true;

        public static SystemLanguage systemLanguage => SystemLanguage.English;

        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        public static int targetFrameRate { get; set; } = 30;

        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType)
        {
        }

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.Shutdown();
        }

        internal static void ResetPaths()
        {
            s_persistentDataPath = null;
        }
    }

    public static class Screen
    {
        public static int width => 1080;

        public static int height => 1920;

        public static Rect safeArea => new Rect(0f, 0f, width, height);
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public static class Input
    {
        private static KeyCode s_pressed;
        private static int s_pressedFrame = -1;

        public static bool multiTouchEnabled { get; set; }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_pressed == key && s_pressedFrame == Time.frameCount;
        }

        internal static void Press(KeyCode key)
        {
            s_pressed = key;
            s_pressedFrame = Time.frameCount + 1;
        }

        // A fresh start presses nothing: the frame count starts again
        internal static void Reset()
        {
            s_pressed = KeyCode.None;
            s_pressedFrame = -1;
        }
    }
}
