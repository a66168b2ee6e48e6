// Stand-in for UnityEngine (not Unity's code): Time, advanced by EngineHost.Frame (simulated, not wall-clock).
namespace UnityEngine
{
    public static class Time
    {
        private static float s_timeScale = 1f;

        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float time { get; private set; }

        public static float unscaledTime { get; private set; }

        public static float realtimeSinceStartup
        {
            get { return unscaledTime; }
        }

        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float delta)
        {
            frameCount++;
            unscaledDeltaTime = delta;
            // No cap here, while Unity limits deltaTime by Time.maximumDeltaTime.
            deltaTime = delta * s_timeScale;
            unscaledTime += delta;
            time += deltaTime;
        }

        internal static void Reset()
        {
            s_timeScale = 1f;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            time = 0f;
            unscaledTime = 0f;
            frameCount = 0;
        }
    }
}
