// Stand-in for the Unity engine: the value types, maths, random numbers and inspector attributes
// that the game's scripts use.
namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);

        public float magnitude => (float)System.Math.Sqrt(x * x + y * y);

        public Vector2 normalized
        {
            get
            {
                float length = magnitude;
                return length > 1E-05f ? new Vector2(x / length, y / length) : zero;
            }
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator *(float d, Vector2 a) => a * d;

        // Unity's == is approximate: the vectors are equal when their difference is negligible.
        public static bool operator ==(Vector2 a, Vector2 b)
        {
            Vector2 d = a - b;
            return d.x * d.x + d.y * d.y < 9.99999944E-11f;
        }

        public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
        public override bool Equals(object other) => other is Vector2 v && x == v.x && y == v.y;
        public override int GetHashCode() => (x, y).GetHashCode();

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            t = System.Math.Clamp(t, 0f, 1f);
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        public static Vector2 ClampMagnitude(Vector2 vector, float maxLength) =>
            vector.magnitude > maxLength ? vector.normalized * maxLength : vector;

        public static float Dot(Vector2 lhs, Vector2 rhs) => lhs.x * rhs.x + lhs.y * rhs.y;
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3(float x, float y) : this(x, y, 0f)
        {
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);

        public float magnitude => (float)System.Math.Sqrt(x * x + y * y + z * z);

        public Vector3 normalized
        {
            get
            {
                float length = magnitude;
                return length > 1E-05f ? new Vector3(x / length, y / length, z / length) : zero;
            }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        /// <summary>
        /// Degrees about each axis, applied as Unity does: z first, then x, then y.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z) =>
            Multiply(Multiply(About(0f, 1f, 0f, y), About(1f, 0f, 0f, x)), About(0f, 0f, 1f, z));

        static Quaternion About(float ax, float ay, float az, float degrees)
        {
            double half = degrees * System.Math.PI / 360.0;
            float sin = (float)System.Math.Sin(half);
            return new Quaternion(ax * sin, ay * sin, az * sin, (float)System.Math.Cos(half));
        }

        static Quaternion Multiply(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    public struct Color : System.IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f, 1f);

        public bool Equals(Color other) => r == other.r && g == other.g && b == other.b && a == other.a;
        public override bool Equals(object other) => other is Color color && Equals(color);
        public override int GetHashCode() => (r, g, b, a).GetHashCode();
        /// <summary>
        /// This stub compares colours exactly, channel by channel, while Unity's Color == goes
        /// through Vector4 equality, which is approximate.
        /// </summary>
        public static bool operator ==(Color lhs, Color rhs) => lhs.Equals(rhs);
        public static bool operator !=(Color lhs, Color rhs) => !lhs.Equals(rhs);
    }

    public static class Mathf
    {
        public const float PI = (float)System.Math.PI;
        public const float Rad2Deg = 180f / PI;

        public static int Abs(int value) => System.Math.Abs(value);
        public static float Abs(float f) => System.Math.Abs(f);
        public static float Pow(float f, float p) => (float)System.Math.Pow(f, p);
        // Halfway values go to the even number, as in Unity.
        public static float Round(float f) => (float)System.Math.Round(f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * System.Math.Clamp(t, 0f, 1f);
        public static float Atan2(float y, float x) => (float)System.Math.Atan2(y, x);
        public static float Acos(float f) => (float)System.Math.Acos(f);
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed) => generator = new System.Random(seed);

        /// <summary>
        /// A float between the two values, both ends included.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (maxInclusive - minInclusive) * (generator.Next(0x1000001) / (float)0x1000000);

        /// <summary>
        /// An int from minInclusive up to but not including maxExclusive; equal ends give that value.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive > minInclusive ? generator.Next(minInclusive, maxExclusive) : minInclusive;
    }

    public class HeaderAttribute : System.Attribute
    {
        /// <summary>
        /// This stub drops the header text, while Unity's HeaderAttribute keeps it in its header
        /// field.
        /// </summary>
        public HeaderAttribute(string header)
        {
        }
    }

    public class RangeAttribute : System.Attribute
    {
        /// <summary>
        /// This stub drops min and max, while Unity's RangeAttribute keeps them in its min and max
        /// fields.
        /// </summary>
        public RangeAttribute(float min, float max)
        {
        }
    }

    public class HideInInspector : System.Attribute
    {
    }
}
