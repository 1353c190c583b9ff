// Stand-in for the Unity engine: UnityEngine.Random, backed by System.Random.
namespace UnityEngine
{
    public static class Random
    {
        /// <summary>
        /// The seed cannot be set here, while Unity lets a script fix it, so sequences are not
        /// reproducible.
        /// </summary>
        private static System.Random generator = new System.Random();

        public static float value
        {
            get { return generator.Next(0x1000001) / (float)0x1000000; }
        }

        public static int Range(int min, int max)
        {
            if (min == max)
                return min;
            if (min < max)
                return min + (int)(generator.NextDouble() * ((long)max - min));
            return min - (int)(generator.NextDouble() * ((long)min - max));
        }

        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }
    }
}
