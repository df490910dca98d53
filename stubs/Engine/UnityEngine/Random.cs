// Stand-in for UnityEngine.Random: Range's int form excludes max, its float form includes it.
namespace UnityEngine {
    public static class Random {
        private static readonly System.Random rng = new System.Random();

        private static double Next() { lock (rng) return rng.NextDouble(); }

        public static float value { get { return (float)Next(); } }
        public static float Range(float min, float max) { return min + (max - min) * (float)Next(); }
        public static int Range(int min, int max) {
            if (max <= min) return min;
            lock (rng) return rng.Next(min, max);
        }
    }
}
