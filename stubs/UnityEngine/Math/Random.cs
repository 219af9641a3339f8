// Stand-in for Unity's Random (UnityEngine): real math, no engine.
using System;

namespace UnityEngine
{
    public static partial class Random
    {
        static System.Random s_Rng = new System.Random();

        /// <summary>
        /// Reseeds System.Random, so one seed replays the same sequence in this stub but not the
        /// numbers Unity's own generator gives for that seed.
        /// </summary>
        public static void InitState(int seed) { s_Rng = new System.Random(seed); }

        // Uniform in [0, 1], both ends inclusive.
        public static float value => s_Rng.Next(0, 16777217) / 16777216f;

        // maxExclusive; returns min when max <= min.
        public static int Range(int minInclusive, int maxExclusive)
            => maxExclusive <= minInclusive ? minInclusive : s_Rng.Next(minInclusive, maxExclusive);

        // Both ends inclusive.
        public static float Range(float minInclusive, float maxInclusive)
            => minInclusive + (maxInclusive - minInclusive) * value;

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = value * 2f * MathF.PI;
                float radius = MathF.Sqrt(value);
                return new Vector2(MathF.Cos(angle) * radius, MathF.Sin(angle) * radius);
            }
        }


        public static Vector3 onUnitSphere
        {
            get
            {
                float z = 2f * value - 1f;
                float angle = value * 2f * MathF.PI;
                float r = MathF.Sqrt(MathF.Max(0f, 1f - z * z));
                return new Vector3(r * MathF.Cos(angle), r * MathF.Sin(angle), z);
            }
        }

        // Uniformly distributed unit quaternion (Shoemake).
        public static Quaternion rotation
        {
            get
            {
                float u1 = value, u2 = value * 2f * MathF.PI, u3 = value * 2f * MathF.PI;
                float a = MathF.Sqrt(1f - u1), b = MathF.Sqrt(u1);
                return new Quaternion(a * MathF.Sin(u2), a * MathF.Cos(u2), b * MathF.Sin(u3), b * MathF.Cos(u3));
            }
        }

        public static Color ColorHSV() => ColorHSV(0f, 1f, 0f, 1f, 0f, 1f);

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax)
        {
            float h = Mathf.Lerp(hueMin, hueMax, value);
            float s = Mathf.Lerp(saturationMin, saturationMax, value);
            float v = Mathf.Lerp(valueMin, valueMax, value);
            Color c = Color.HSVToRGB(h, s, v, true);
            c.a = 1f;
            return c;
        }
    }
}
