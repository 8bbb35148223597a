// Stand-in for the Unity engine (UnityEngine.Random): random numbers (int Range: max exclusive; float Range: max inclusive).
namespace UnityEngine
{
    public sealed class Random
    {
        private static readonly System.Random _random = new System.Random();

        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            return _random.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            return min + (float)_random.NextDouble() * (max - min);
        }
    }
}
