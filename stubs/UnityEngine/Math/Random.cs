// Stand-in for UnityEngine.Random.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        public static float value { get { return (float)(rng.Next(0, 16777217) / 16777216.0); } }

        /// <summary>Inclusive of max, as Unity's float Range.</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>Exclusive of max, as Unity's int Range; min when the range is empty.</summary>
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
    }
}
