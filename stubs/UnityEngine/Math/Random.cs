// Stand-in for UnityEngine.Random (Unity engine): seeded pseudo-random numbers.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _random = new System.Random();

        /// <summary>
        /// A seed gives a repeatable sequence, but not the one Unity gives for the same seed,
        /// because numbers come from System.Random here and not from Unity's own generator.
        /// </summary>
        public static void InitState(int seed) => _random = new System.Random(seed);

        // 0..1, both ends included.
        public static float value => (float)(_random.Next() / (double)(int.MaxValue - 1));

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }

            return minInclusive < maxExclusive
                ? (int)(minInclusive + _random.NextInt64((long)maxExclusive - minInclusive))
                : (int)(minInclusive - _random.NextInt64((long)minInclusive - maxExclusive));
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * 2f * Mathf.PI;
                float radius = (float)Math.Sqrt(value);
                return new Vector2((float)Math.Cos(angle) * radius, (float)Math.Sin(angle) * radius);
            }
        }
    }
}
