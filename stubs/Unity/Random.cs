// Stand-in for Unity (UnityEngine): the Random number source. Written for this project; not Unity's code.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Rng = new System.Random();

        public static void InitState(int seed) => s_Rng = new System.Random(seed);

        // Both ends can come out: a uniform pick among 2^24 + 1 steps from 0 to 1 inclusive.
        public static float Range(float minInclusive, float maxInclusive)
        {
            float u = s_Rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);
            return minInclusive + (maxInclusive - minInclusive) * u;
        }

        // max is excluded; an empty range gives min.
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive <= minInclusive ? minInclusive : s_Rng.Next(minInclusive, maxExclusive);
    }
}
