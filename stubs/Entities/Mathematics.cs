// Stand-in for Unity.Mathematics: the float2 vector and the math functions the game's job uses.
using System;

#pragma warning disable CS8981 // Unity's lower-case type names

namespace Unity.Mathematics
{
    public struct float2
    {
        public float x;
        public float y;

        public float2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static float2 operator +(float2 a, float2 b)
        {
            return new float2(a.x + b.x, a.y + b.y);
        }

        public static float2 operator -(float2 a, float2 b)
        {
            return new float2(a.x - b.x, a.y - b.y);
        }

        public static float2 operator *(float2 a, float b)
        {
            return new float2(a.x * b, a.y * b);
        }
    }

    public static class math
    {
        public static float dot(float2 a, float2 b)
        {
            return a.x * b.x + a.y * b.y;
        }

        public static float length(float2 x)
        {
            return MathF.Sqrt(dot(x, x));
        }

        /// <summary>x times the reciprocal of its length: a zero vector gives NaN, as in Unity.</summary>
        public static float2 normalize(float2 x)
        {
            return x * (1f / MathF.Sqrt(dot(x, x)));
        }
    }
}
