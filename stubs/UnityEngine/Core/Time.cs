// Stand-in for the Unity engine: UnityEngine.Time, the frame clock that EngineLoop advances.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        private static double s_RealtimeOffset;
        private static float s_TimeScale = 1f;

        public static float deltaTime { get; private set; }

        public static float unscaledDeltaTime { get; private set; }

        public static float time { get; private set; }

        public static float unscaledTime { get; private set; }

        public static int frameCount { get; private set; }

        public static float realtimeSinceStartup
        {
            // Unlike Unity, this adds the realtimeStep amounts passed to Advance to the stopwatch
            // reading, so it can run ahead of the real clock.
            get { return (float)(s_Clock.Elapsed.TotalSeconds + s_RealtimeOffset); }
        }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float unscaledDelta, float realtimeStep)
        {
            s_RealtimeOffset += realtimeStep;
            frameCount++;
            unscaledDeltaTime = unscaledDelta;
            deltaTime = unscaledDelta * s_TimeScale;
            unscaledTime += unscaledDelta;
            time += deltaTime;
        }

        internal static void Reset()
        {
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            time = 0f;
            unscaledTime = 0f;
            frameCount = 0;
            s_TimeScale = 1f;
        }
    }
}
