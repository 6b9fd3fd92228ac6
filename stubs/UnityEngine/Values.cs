// Stand-in for the Unity engine (not rebuilt): the value types Vector2, Vector3, Quaternion, Color
// and Rect, Mathf, and Random (InitState seeds it).
using System;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
		public Vector2 normalized { get { float m = magnitude; return m > 1e-5f ? new Vector2(x / m, y / m) : zero; } }

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static bool operator ==(Vector2 a, Vector2 b) { return (a - b).magnitude < 1e-5f; }
		public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public override bool Equals(object o) { return o is Vector2 v && this == v; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode(); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z = 0) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }
		public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		public override bool Equals(object o) { return o is Vector3 v && this == v; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }
		public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		/// <summary>Unity's order: z first, then x, then y (q = y * x * z).</summary>
		public static Quaternion Euler(Vector3 e) {
			float r = Mathf.PI / 360;
			float cx = Mathf.Cos(e.x * r), sx = Mathf.Sin(e.x * r), cy = Mathf.Cos(e.y * r), sy = Mathf.Sin(e.y * r);
			float cz = Mathf.Cos(e.z * r), sz = Mathf.Sin(e.z * r);
			return new Quaternion(cy * sx * cz + sy * cx * sz, sy * cx * cz - cy * sx * sz, cy * cx * sz - sy * sx * cz, cy * cx * cz + sy * sx * sz);
		}

		/// <summary>Each angle in [0, 360).</summary>
		public Vector3 eulerAngles {
			get {
				float ex = Mathf.Asin(Math.Clamp(-2 * (y * z - w * x), -1f, 1f));
				float ey = Mathf.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
				float ez = Mathf.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
				float d = 180 / Mathf.PI;
				return new Vector3(Mathf.Repeat(ex * d, 360), Mathf.Repeat(ey * d, 360), Mathf.Repeat(ez * d, 360));
			}
		}

		public static Quaternion Inverse(Quaternion q) {
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) {
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v) {
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(u, v) * 2;
			return v + t * q.w + Vector3.Cross(u, t);
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color clear { get { return new Color(0, 0, 0, 0); } }
		public static Color white { get { return new Color(1, 1, 1); } }
		public static Color yellow { get { return new Color(1, 0.92f, 0.016f); } }
		public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
	}

	public static class Mathf {
		public const float PI = (float)Math.PI;

		public static float Abs(float f) { return Math.Abs(f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Asin(float f) { return (float)Math.Asin(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Round(float f) { return (float)Math.Round(f, MidpointRounding.ToEven); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }

		/// <summary>Unity's formula: the clamp keeps a result between 0 and length.</summary>
		public static float Repeat(float t, float length) {
			float v = t - (float)Math.Floor(t / length) * length;
			return v < 0 ? 0 : v > length ? length : v;
		}
	}

	public static class Random {
		/// <summary>
		/// The generator here starts from seed 0 on every run and is System.Random, so a given seed
		/// yields other numbers than Unity's generator; Unity also seeds itself with a varying
		/// value at startup.
		/// </summary>
		private static System.Random generator = new System.Random(0);

		public static void InitState(int seed) {
			generator = new System.Random(seed);
		}

		/// <summary>The int form leaves out max.</summary>
		public static int Range(int min, int max) {
			// When max is not above min this stub returns min; Unity returns min only when the two
			// are equal and swaps them when max is smaller.
			return max > min ? generator.Next(min, max) : min;
		}

		public static float Range(float min, float max) {
			return min + (float)generator.NextDouble() * (max - min);
		}
	}
}
