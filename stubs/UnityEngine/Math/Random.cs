// Stand-in for UnityEngine.Random: seedable random numbers with Unity's range rules (int max exclusive, float max inclusive).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_random = new System.Random();

        public static void InitState(int seed)
        {
            s_random = new System.Random(seed);
        }

        /// <summary>A float in [minInclusive, maxInclusive].</summary>
        public static float Range(float minInclusive, float maxInclusive)
        {
            // Next() is in [0, int.MaxValue - 1], so t is in [0, 1] with both ends reachable.
            float t = (float)(s_random.Next() / (double)(int.MaxValue - 1));
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        /// <summary>An int in [minInclusive, maxExclusive); in (maxExclusive, minInclusive] when they are swapped; minInclusive when equal.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive > minInclusive)
            {
                return (int)(minInclusive + s_random.NextInt64((long)maxExclusive - minInclusive));
            }
            if (maxExclusive < minInclusive)
            {
                return (int)(maxExclusive + 1 + s_random.NextInt64((long)minInclusive - maxExclusive));
            }
            return minInclusive;
        }
    }
}
