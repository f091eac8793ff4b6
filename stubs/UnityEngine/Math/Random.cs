// Stand-in for UnityEngine.Random (Unity 2018/2019): Range over one shared generator.
namespace UnityEngine
{
    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        // A float between min and max, both inclusive.
        public static float Range(float min, float max)
        {
            return min + (max - min) * (float)(generator.Next(0x1000001) / (double)0x1000000);
        }

        // An int from min (inclusive) to max (exclusive); from max (exclusive) to min when max < min.
        public static int Range(int min, int max)
        {
            if (min < max) return generator.Next(min, max);
            if (min > max) return max + 1 + generator.Next(min - max);
            return min;
        }
    }
}
