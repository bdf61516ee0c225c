// Stands in for the Unity engine: vectors, rotations, colours, boxes, maths and random numbers.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public static Vector2 operator * (Vector2 a, float d) => new Vector2 { x = a.x * d, y = a.y * d };
		public static implicit operator Vector3 (Vector2 v) => new Vector3 (v.x, v.y, 0);
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3 (float x, float y, float z)
		{
			(this.x, this.y, this.z) = (x, y, z);
		}

		public static Vector3 zero => new Vector3 (0, 0, 0);
		public static Vector3 up => new Vector3 (0, 1, 0);
		public static Vector3 down => new Vector3 (0, -1, 0);
		public static Vector3 forward => new Vector3 (0, 0, 1);
		/// <summary>
		/// Any index other than 0 or 1 returns z here, where Unity's indexer throws for an index
		/// outside 0 to 2.
		/// </summary>
		internal float this[int i] => i == 0 ? x : i == 1 ? y : z;

		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.x * d, a.y * d, a.z * d);
		public static Vector3 operator / (Vector3 a, float d) => new Vector3 (a.x / d, a.y / d, a.z / d);

		public override string ToString ()
		{
			return $"({x:F2}, {y:F2}, {z:F2})";
		}
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion (float x, float y, float z, float w)
		{
			(this.x, this.y, this.z, this.w) = (x, y, z, w);
		}

		public static Quaternion identity => new Quaternion (0, 0, 0, 1);

		public static Quaternion Euler (float x, float y, float z)
		{
			return Turn (Vector3.up, y) * Turn (new Vector3 (1, 0, 0), x) * Turn (Vector3.forward, z);
		}

		public static Quaternion Euler (Vector3 euler)
		{
			return Euler (euler.x, euler.y, euler.z);
		}

		private static Quaternion Turn (Vector3 axis, float degrees)
		{
			float half = degrees * MathF.PI / 360;
			Vector3 v = axis * MathF.Sin (half);
			return new Quaternion (v.x, v.y, v.z, MathF.Cos (half));
		}

		internal static Quaternion Inverse (Quaternion q)
		{
			return new Quaternion (-q.x, -q.y, -q.z, q.w);
		}

		internal static Quaternion LookRotation (Vector3 forward)
		{
			float pitch = Mathf.Atan2 (-forward.y, MathF.Sqrt (forward.x * forward.x + forward.z * forward.z));
			return Euler (pitch * Mathf.Rad2Deg, Mathf.Atan2 (forward.x, forward.z) * Mathf.Rad2Deg, 0);
		}

		public static Quaternion Lerp (Quaternion a, Quaternion b, float t)
		{
			t = Math.Clamp (t, 0, 1);
			Quaternion q = new Quaternion (a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
			float length = MathF.Sqrt (q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return new Quaternion (q.x / length, q.y / length, q.z / length, q.w / length);
		}

		public static Quaternion operator * (Quaternion a, Quaternion b) => new Quaternion (
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator * (Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3 (q.x, q.y, q.z);
			Vector3 t = Cross (u, v) * 2;
			return v + t * q.w + Cross (u, t);
		}

		private static Vector3 Cross (Vector3 a, Vector3 b)
		{
			return new Vector3 (a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color (float r, float g, float b, float a)
		{
			(this.r, this.g, this.b, this.a) = (r, g, b, a);
		}

		public static Color red => new Color (1, 0, 0, 1);
		internal static Color white => new Color (1, 1, 1, 1);
	}

	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32 (byte r, byte g, byte b, byte a)
		{
			(this.r, this.g, this.b, this.a) = (r, g, b, a);
		}

		public static Color32 Lerp (Color32 a, Color32 b, float t)
		{
			t = Math.Clamp (t, 0, 1);
			return new Color32 ((byte)(a.r + (b.r - a.r) * t), (byte)(a.g + (b.g - a.g) * t), (byte)(a.b + (b.b - a.b) * t), (byte)(a.a + (b.a - a.a) * t));
		}

		public static implicit operator Color (Color32 c) => new Color (c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
	}

	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;

		internal bool Overlaps (Bounds other)
		{
			for (int i = 0; i < 3; i++) {
				if (Math.Abs (center[i] - other.center[i]) > extents[i] + other.extents[i]) {
					return false;
				}
			}
			return true;
		}
	}

	public static class Mathf
	{
		public const float Rad2Deg = 180 / MathF.PI;

		public static float Sin (float f)
		{
			return MathF.Sin (f);
		}

		public static float Atan2 (float y, float x)
		{
			return MathF.Atan2 (y, x);
		}

		public static float Ceil (float f)
		{
			return MathF.Ceiling (f);
		}

		public static float Round (float f)
		{
			return MathF.Round (f);
		}

		public static float Lerp (float a, float b, float t)
		{
			return a + (b - a) * Math.Clamp (t, 0, 1);
		}
	}

	public static class Random
	{
		private static System.Random random = new System.Random ();

		/// <summary>
		/// NextDouble stays below 1, so max is never returned here, while Unity's float Range can
		/// return max.
		/// </summary>
		public static float Range (float min, float max)
		{
			return min + (float)random.NextDouble () * (max - min);
		}

		public static int Range (int min, int max)
		{
			return random.Next (min, max);
		}

		public static Vector2 insideUnitCircle {
			get {
				float radius = MathF.Sqrt (Range (0f, 1f)), angle = Range (0f, 2 * MathF.PI);
				return new Vector2 { x = radius * MathF.Cos (angle), y = radius * MathF.Sin (angle) };
			}
		}
	}
}
