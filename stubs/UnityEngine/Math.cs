// Stand-in for the Unity engine, so the game's code runs without it.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => new(0f, 0f);
		public static Vector2 one => new(1f, 1f);
		public static Vector2 up => new(0f, 1f);
		public float magnitude => MathF.Sqrt(x * x + y * y);
		public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
		public static Vector2 operator *(Vector2 a, float f) => new(a.x * f, a.y * f);
		public static Vector2 operator /(Vector2 a, float f) => new(a.x / f, a.y / f);
		public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0f);
		public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y) : this(x, y, 0f) {}
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new(0f, 0f, 0f);
		public static Vector3 one => new(1f, 1f, 1f);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float f) => new(a.x * f, a.y * f, a.z * f);
		public static Vector3 operator /(Vector3 a, float f) => new(a.x / f, a.y / f, a.z / f);
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) {}
		public static Color white => new(1f, 1f, 1f);
		public static Color black => new(0f, 0f, 0f);
	}

	// Keeps the Euler angles (degrees, 0-360), which is all the game reads.
	public struct Quaternion
	{
		public Vector3 eulerAngles;
		/// <summary>
		/// Here identity is just default(Quaternion), which reads as zero angles; in Unity,
		/// default(Quaternion) is all zeros and differs from identity.
		/// </summary>
		public static Quaternion identity => default;
		public static Quaternion Euler(Vector3 e) => new() { eulerAngles = new(wrap(e.x), wrap(e.y), wrap(e.z)) };
		static float wrap(float d) => (d % 360f + 360f) % 360f;
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public static class Mathf
	{
		public const float PI = MathF.PI;
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float Sin(float f) => MathF.Sin(f);
		public static float Abs(float f) => Math.Abs(f);
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static float Clamp01(float v) => Clamp(v, 0f, 1f);
	}

	public static class Random
	{
		internal static System.Random s_rng = new(1);
		public static int Range(int min, int max) => max <= min ? min : s_rng.Next(min, max);
	}
}
