// Stand-in for the Unity engine: Random, a seedable xorshift128 generator shared by all callers.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Every draw advances one shared state, so results depend on the order of calls across all
    /// callers; InitState restarts the sequence.
    /// </summary>
    public static class Random
    {
        static uint s0, s1, s2, s3;

        static Random()
        {
            InitState(Environment.TickCount);
        }

        public static void InitState(int seed)
        {
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1;
            s2 = s1 * 1812433253u + 1;
            s3 = s2 * 1812433253u + 1;
        }

        static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        // 0..1, both ends included.
        public static float value => (Next() & 0x7FFFFF) / 8388607f;

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive > minInclusive)
            {
                return minInclusive + (int)(Next() % (uint)(maxExclusive - minInclusive));
            }
            return maxExclusive < minInclusive ? minInclusive - (int)(Next() % (uint)(minInclusive - maxExclusive)) : minInclusive;
        }
    }
}
