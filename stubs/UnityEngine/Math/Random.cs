// Stand-in for UnityEngine.Random, written for this project (not Unity's code).
// Backed by System.Random; InitState(seed) makes the sequence repeatable for tests.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed)
        {
            rng = new System.Random(seed);
        }

        /// <summary>Uniform in [0, 1], both ends included.</summary>
        public static float value => (float)(rng.Next(0x1000001) / (double)0x1000000);

        /// <summary>Float in [min, max], both ends included.</summary>
        public static float Range(float min, float max) => min + (max - min) * value;

        /// <summary>Int in [min, max): max excluded; min when the range is empty.</summary>
        public static int Range(int min, int max)
        {
            if (min < max)
            {
                return min + rng.Next(max - min);
            }
            return min > max ? min - rng.Next(min - max) : min;
        }
    }
}
