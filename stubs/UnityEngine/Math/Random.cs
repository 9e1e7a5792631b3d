// Stand-in for UnityEngine's Random (a seedable System.Random: int Range excludes max, float Range includes it).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_rng = new System.Random();

        /// <summary>
        /// A given seed yields System.Random's sequence here, not the numbers that Unity's own
        /// generator gives for that seed.
        /// </summary>
        public static void InitState(int seed) { s_rng = new System.Random(seed); }

        public static float value => (float)s_rng.NextDouble();

        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive > minInclusive ? s_rng.Next(minInclusive, maxExclusive) : minInclusive;

        public static float Range(float minInclusive, float maxInclusive) =>
            Mathf.Clamp(minInclusive + (float)s_rng.NextDouble() * (maxInclusive - minInclusive),
                        Math.Min(minInclusive, maxInclusive), Math.Max(minInclusive, maxInclusive));

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax,
                                     float valueMin, float valueMax, float alphaMin, float alphaMax)
        {
            Color c = Color.HSVToRGB(Range(hueMin, hueMax), Range(saturationMin, saturationMax), Range(valueMin, valueMax));
            c.a = Range(alphaMin, alphaMax);
            return c;
        }
    }
}
