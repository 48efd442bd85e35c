// Stand-in for Unity's UnityEngine.Time: advances by the engine's fixed step each frame, not by the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        private static float s_levelLoadTime;

        public static float time { get; private set; }

        public static float unscaledTime { get; private set; }

        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float realtimeSinceStartup { get; private set; }

        public static float timeSinceLevelLoad => time - s_levelLoadTime;

        public static int frameCount { get; private set; }

        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float step)
        {
            frameCount++;
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            unscaledTime += step;
            time += deltaTime;
            realtimeSinceStartup += step;
        }

        internal static void LevelLoaded()
        {
            s_levelLoadTime = time;
        }

        internal static void Reset()
        {
            time = unscaledTime = realtimeSinceStartup = deltaTime = unscaledDeltaTime = 0f;
            s_levelLoadTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
