// Stand-in for UnityEngine's Time (real work: simulated clock advanced by PlayerLoopHost, never the wall clock).
using System;

namespace UnityEngine
{
    public static class Time
    {
        private static double s_time;
        private static double s_unscaledTime;
        private static double s_fixedTime;
        private static float s_deltaTime;
        private static float s_unscaledDeltaTime;
        private static float s_timeScale = 1f;
        internal static bool s_inFixedStep;

        public static float time => (float)timeAsDoubleInternal;
        public static float deltaTime => s_inFixedStep ? fixedDeltaTime : s_deltaTime;
        public static float unscaledTime => (float)s_unscaledTime;
        public static float unscaledDeltaTime => s_unscaledDeltaTime;
        /// <summary>
        /// Follows the simulated unscaled clock, so it equals unscaledTime, unlike Unity, where it
        /// reads the real clock since startup.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_unscaledTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get => s_timeScale;
            set => s_timeScale = Math.Max(0f, value);
        }

        /// <summary>Scaled game time; the fixed-step time while FixedUpdate runs.</summary>
        internal static double timeAsDoubleInternal => s_inFixedStep ? s_fixedTime : s_time;

        internal static void BeginFrame(float unscaledDelta)
        {
            frameCount++;
            s_unscaledDeltaTime = unscaledDelta;
            s_unscaledTime += unscaledDelta;
            // No maximumDeltaTime cap here, unlike Unity, which clamps a long frame's delta.
            s_deltaTime = unscaledDelta * s_timeScale;
            s_time += s_deltaTime;
        }

        /// <summary>Advances the fixed clock by one step if one is due; false when it has caught up.</summary>
        internal static bool NextFixedStep()
        {
            if (fixedDeltaTime <= 0f || s_fixedTime + fixedDeltaTime > s_time + 1e-6)
            {
                return false;
            }
            s_fixedTime += fixedDeltaTime;
            return true;
        }

        internal static void Reset()
        {
            s_time = s_unscaledTime = s_fixedTime = 0;
            s_deltaTime = s_unscaledDeltaTime = 0f;
            s_timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
            s_inFixedStep = false;
        }
    }
}
