// Stand-in for UnityEngine.Time: frames follow the real clock (EngineLoop advances it each frame).
namespace UnityEngine {
    public static class Time {
        internal const float maximumDeltaTime = 0.3333333f;
        internal static double appliedShift;

        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return EngineLoop.Now; } }

        internal static void NextFrame(float unscaled) {
            deltaTime = unscaled * timeScale;
            unscaledTime += unscaled;
            time += deltaTime;
            frameCount++;
        }

        /// <summary>
        /// Unity has no such member; it returns clocks, frame count and timeScale to start values.
        /// </summary>
        internal static void Reset() {
            deltaTime = time = unscaledTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            appliedShift = 0;
        }
    }
}
