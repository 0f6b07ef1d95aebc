// Part of the Unity engine stand-in: UnityEngine.Random, the engine's random numbers.
// One System.Random behind it; unseeded unless InitState sets a seed or the setting NOMADS_SEED
// gives one, so runs can repeat.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = FromSetting();

        static System.Random FromSetting()
        {
            string seed = Environment.GetEnvironmentVariable("NOMADS_SEED");
            return seed == null ? new System.Random() : new System.Random(int.Parse(seed));
        }

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        // min <= result < max; min when max <= min.
        public static int Range(int min, int max)
        {
            if (max <= min)
                return min;
            return generator.Next(min, max);
        }

        // min <= result <= max.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // 0..1, both ends included.
        public static float value
        {
            get
            {
                const int steps = 1 << 24;
                return generator.Next(0, steps + 1) / (float)steps;
            }
        }

        // A random point inside (or on) the sphere of radius 1.
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f)
                        return p;
                }
            }
        }

    }
}
