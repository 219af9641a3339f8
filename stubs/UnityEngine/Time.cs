// Stand-in for Unity's Time: a fixed step per frame (StandIn.FrameDeltaTime), timeScale honoured.
namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Returns the simulated unscaledTime here, unlike Unity, where realtimeSinceStartup reads
        /// the real clock and can change within a frame.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount => StandIn.FrameCount;
        static float levelLoadTime;

        internal static void Advance(float step)
        {
            unscaledDeltaTime = step;
            deltaTime = step * timeScale;
            time += deltaTime;
            unscaledTime += step;
        }
        internal static void LevelLoaded() => levelLoadTime = time;
        internal static void ResetClock()
        {
            timeScale = 1f; fixedDeltaTime = 0.02f; deltaTime = 1f / 60f; unscaledDeltaTime = 1f / 60f;
            time = 0f; unscaledTime = 0f; levelLoadTime = 0f;
        }
    }
}
