// Stand-in for the handheld SDK's core math types (Sce.PlayStation.Core), written from the game's calls.
// Only the members the game calls; Matrix4 keeps the X/Y block and Z scale, all that rotations about Z and scales build.
using System;

namespace Sce.PlayStation.Core
{
	/// <summary>
	/// Each float helper calls System.Math and casts its double result to float. The vectors,
	/// rectangle and matrix are value types whose operators return new values. The matrix product
	/// combines only the 2x2 X/Y block and multiplies the two Z scales.
	/// </summary>
	public static class FMath
	{
		public const float PI = (float)Math.PI;

		public static float Abs(float x) { return Math.Abs(x); }
		public static float Cos(float x) { return (float)Math.Cos(x); }
		public static float Sin(float x) { return (float)Math.Sin(x); }
		public static float Floor(float x) { return (float)Math.Floor(x); }
		public static float Max(float x, float y) { return Math.Max(x, y); }
		public static float Min(float x, float y) { return Math.Min(x, y); }
		public static float Pow(float x, float y) { return (float)Math.Pow(x, y); }
		public static float Sqrt(float x) { return (float)Math.Sqrt(x); }
	}

	public struct Vector2
	{
		public float X;
		public float Y;

		public Vector2(float x, float y) { X = x; Y = y; }

		public float Length() { return (float)Math.Sqrt(X * X + Y * Y); }

		public Vector2 Normalize()
		{
			float l = Length();
			return l == 0 ? this : new Vector2(X / l, Y / l);
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
		public static Vector2 operator *(Vector2 v, float f) { return new Vector2(v.X * f, v.Y * f); }
		public static Vector2 operator /(Vector2 v, float f) { return new Vector2(v.X / f, v.Y / f); }
	}

	public struct Vector4
	{
		public float X, Y, Z, W;

		public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }

		public float R { get { return X; } set { X = value; } }
		public float G { get { return Y; } set { Y = value; } }
		public float B { get { return Z; } set { Z = value; } }
		public float A { get { return W; } set { W = value; } }
	}

	public struct Rectangle
	{
		public float X, Y, Width, Height;

		public Rectangle(float x, float y, float width, float height) { X = x; Y = y; Width = width; Height = height; }
	}

	public struct Matrix4
	{
		// Row-vector convention: (x, y) * M.
		internal float M11, M12, M21, M22, M33;

		public static readonly Matrix4 Identity = Scale(1, 1, 1);

		public static Matrix4 Scale(float x, float y, float z)
		{
			return new Matrix4 { M11 = x, M22 = y, M33 = z };
		}

		public static Matrix4 RotationZ(float angle)
		{
			float c = (float)Math.Cos(angle), s = (float)Math.Sin(angle);
			return new Matrix4 { M11 = c, M12 = s, M21 = -s, M22 = c, M33 = 1 };
		}

		public static Matrix4 operator *(Matrix4 a, Matrix4 b)
		{
			return new Matrix4 {
				M11 = a.M11 * b.M11 + a.M12 * b.M21, M12 = a.M11 * b.M12 + a.M12 * b.M22,
				M21 = a.M21 * b.M11 + a.M22 * b.M21, M22 = a.M21 * b.M12 + a.M22 * b.M22,
				M33 = a.M33 * b.M33
			};
		}
	}
}
