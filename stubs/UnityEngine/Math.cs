// Stand-in for the Unity engine's value types (Vector2, Vector3, Quaternion, Color, Rect, Mathf):
// plain structs with only the members the project's scripts call.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;
		public static Vector2 zero { get { return new Vector2(0f, 0f); } }

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;
		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##}, {2:0.##})", x, y, z);
		}
	}

	/// <summary>
	/// A rotation. Euler builds it as the engine does (z, then x, then y) and keeps the three angles
	/// it was given, so eulerAngles gives them back; a product works them out again.
	/// </summary>
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;
		private Vector3? m_euler;

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
			m_euler = null;
		}

		private static Quaternion axis(double deg, int a)
		{
			double h = deg * Math.PI / 360.0;
			float s = (float)Math.Sin(h);
			return new Quaternion(a == 0 ? s : 0f, a == 1 ? s : 0f, a == 2 ? s : 0f, (float)Math.Cos(h));
		}

		public static Quaternion Euler(float ex, float ey, float ez)
		{
			Quaternion q = axis(ey, 1) * axis(ex, 0) * axis(ez, 2);
			q.m_euler = new Vector3(ex, ey, ez);
			return q;
		}

		public Vector3 eulerAngles
		{
			get
			{
				// Angles from Euler come back exactly as given, so they may be negative or above
				// 360. Worked-out angles lie in -180 to 180, with x in -90 to 90. Unity instead
				// always returns each angle in 0 to 360.
				if(m_euler.HasValue)
				{
					return m_euler.Value;
				}
				double r12 = 2.0 * (y * z - w * x);
				double r02 = 2.0 * (x * z + w * y);
				double r22 = 1.0 - 2.0 * (x * x + y * y);
				double r10 = 2.0 * (x * y + w * z);
				double r11 = 1.0 - 2.0 * (x * x + z * z);
				double ax = Math.Asin(Math.Max(-1.0, Math.Min(1.0, -r12)));
				return new Vector3((float)(ax * 180 / Math.PI), (float)(Math.Atan2(r02, r22) * 180 / Math.PI), (float)(Math.Atan2(r10, r11) * 180 / Math.PI));
			}
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Quaternion p = q * new Quaternion(v.x, v.y, v.z, 0f) * new Quaternion(-q.x, -q.y, -q.z, q.w);
			return new Vector3(p.x, p.y, p.z);
		}

		public static Quaternion Inverse(Quaternion q)
		{
			return new Quaternion(-q.x, -q.y, -q.z, q.w);
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b) : this(r, g, b, 1f)
		{
		}

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public static class Mathf
	{
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
	}
}
