// Stand-in for the Unity engine's value types and math helpers: only the members that are called.
using System;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 d = target - current;
            float m = d.magnitude;
            // A zero gap with a negative maxDistanceDelta gives NaN here, where Unity returns
            // target whenever the gap is zero.
            return m <= maxDistanceDelta ? target : current + d * (maxDistanceDelta / m);
        }

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    /// <summary>Kept as Euler angles, applied Z, then X, then Y, as the engine does.</summary>
    public struct Quaternion
    {
        Vector3 euler;

        /// <summary>
        /// default here holds zero angles and so rotates by nothing, unlike Unity, where
        /// default(Quaternion) has all four components zero and is not the identity.
        /// </summary>
        public static Quaternion identity => default;
        public Vector3 eulerAngles => euler;
        public override string ToString() => euler.ToString();

        public static Quaternion Euler(float x, float y, float z) =>
            new Quaternion { euler = new Vector3(Wrap(x), Wrap(y), Wrap(z)) };

        static float Wrap(float angle) => (angle % 360f + 360f) % 360f;

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            double rx = q.euler.x * Math.PI / 180, ry = q.euler.y * Math.PI / 180, rz = q.euler.z * Math.PI / 180;
            double x = v.x * Math.Cos(rz) - v.y * Math.Sin(rz), y = v.x * Math.Sin(rz) + v.y * Math.Cos(rz), z = v.z;
            (y, z) = (y * Math.Cos(rx) - z * Math.Sin(rx), y * Math.Sin(rx) + z * Math.Cos(rx));
            (x, z) = (x * Math.Cos(ry) + z * Math.Sin(ry), z * Math.Cos(ry) - x * Math.Sin(ry));
            return new Vector3((float)x, (float)y, (float)z);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f, 1f);
    }

    public static class Mathf
    {
        /// <summary>Halves round to the even number.</summary>
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    /// <summary>Seeded, so that runs repeat.</summary>
    public static class Random
    {
        static System.Random rng = new System.Random(0);

        public static void InitState(int seed) => rng = new System.Random(seed);

        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive > minInclusive ? rng.Next(minInclusive, maxExclusive) : minInclusive;

        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * rng.Next((1 << 24) + 1) / (1 << 24);
    }
}
