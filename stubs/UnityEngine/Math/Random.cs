// Stand-in for UnityEngine (not Unity's code): value types with real maths.
using System;

namespace UnityEngine
{
    /// <summary>Pseudo-random numbers from one shared generator; InitState makes a run repeatable.</summary>
    public static class Random
    {
        private static readonly object Gate = new object();
        private static System.Random _generator = new System.Random();

        public static void InitState(int seed)
        {
            lock (Gate)
            {
                _generator = new System.Random(seed);
            }
        }

        private static double Next()
        {
            lock (Gate)
            {
                return _generator.NextDouble();
            }
        }

        /// <summary>A number in [0, 1], both ends included.</summary>
        public static float value { get { return Math.Min(1f, (float)(Next() * (1.0 + 1e-7))); } }

        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>An int in [min, max): max itself is never returned; min when max &lt;= min.</summary>
        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            lock (Gate)
            {
                return _generator.Next(min, max);
            }
        }

        /// <summary>A point in the ball of radius 1, spread evenly over its volume.</summary>
        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }

        /// <summary>A point on the sphere of radius 1.</summary>
        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 p = insideUnitSphere;
                    float m = p.magnitude;
                    if (m > 1e-4f) return p / m;
                }
            }
        }

        /// <summary>A point in the disc of radius 1, spread evenly over its area.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    Vector2 p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (p.sqrMagnitude <= 1f) return p;
                }
            }
        }
    }
}
