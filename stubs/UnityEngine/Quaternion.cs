// Stand-in for the Unity engine: UnityEngine.Quaternion (rotations; left-handed, degrees, Euler order Z, X, Y). Draws nothing; plays nothing.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Rotation math on (x, y, z, w) quaternions, with angles in degrees. Euler combines half-angle
	/// sines and cosines into one rotation: z first, then x, then y. eulerAngles reads matrix terms
	/// back out and wraps each angle into 0..360. When the x angle nears ±90 degrees, it takes a
	/// branch that fixes z at 0. A product of two quaternions composes their rotations, and a
	/// quaternion times a Vector3 rotates that point.
	/// </summary>
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		// Rotation about z, then x, then y (degrees).
		public static Quaternion Euler(float x, float y, float z)
		{
			double hx = x * Math.PI / 360.0, hy = y * Math.PI / 360.0, hz = z * Math.PI / 360.0;
			double sx = Math.Sin(hx), cx = Math.Cos(hx);
			double sy = Math.Sin(hy), cy = Math.Cos(hy);
			double sz = Math.Sin(hz), cz = Math.Cos(hz);
			return new Quaternion(
				(float)(cy * sx * cz + sy * cx * sz),
				(float)(sy * cx * cz - cy * sx * sz),
				(float)(cy * cx * sz - sy * sx * cz),
				(float)(cy * cx * cz + sy * sx * sz));
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		// Angles in 0..360, such that Euler(eulerAngles) gives this rotation back.
		public Vector3 eulerAngles
		{
			get
			{
				double m12 = 2.0 * ((double)y * z - (double)w * x);
				double m10 = 2.0 * ((double)x * y + (double)w * z);
				double m11 = 1.0 - 2.0 * ((double)x * x + (double)z * z);
				double cx = Math.Sqrt(m10 * m10 + m11 * m11);
				double ex, ey, ez;
				if (cx > 1E-04)
				{
					ex = Math.Atan2(-m12, cx);
					ey = Math.Atan2(2.0 * ((double)x * z + (double)w * y), 1.0 - 2.0 * ((double)x * x + (double)y * y));
					ez = Math.Atan2(m10, m11);
				}
				else
				{
					ex = m12 < 0 ? Math.PI / 2 : -Math.PI / 2;
					ey = Math.Atan2(-2.0 * ((double)x * z - (double)w * y), 1.0 - 2.0 * ((double)y * y + (double)z * z));
					ez = 0.0;
				}
				return new Vector3(Wrap(ex), Wrap(ey), Wrap(ez));
			}
		}

		static float Wrap(double radians)
		{
			double d = radians * 180.0 / Math.PI;
			d %= 360.0;
			if (d < 0)
				d += 360.0;
			float f = (float)d;
			return f >= 360f ? 0f : f + 0f;
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 n = axis.normalized;
			double h = angle * Math.PI / 360.0;
			float s = (float)Math.Sin(h);
			return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(h));
		}

		public void ToAngleAxis(out float angle, out Vector3 axis)
		{
			double a = 2.0 * Math.Acos(Math.Max(-1.0, Math.Min(1.0, w)));
			double s = Math.Sin(a / 2.0);
			if (a > 1E-06 && Math.Abs(s) > 1E-06)
				axis = new Vector3((float)(x / s), (float)(y / s), (float)(z / s));
			else
				axis = new Vector3(1f, 0f, 0f);
			angle = (float)(a * 180.0 / Math.PI);
		}

		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			if (fromDirection.magnitude < 1E-05f || toDirection.magnitude < 1E-05f)
				return identity;
			Vector3 f = fromDirection.normalized;
			Vector3 t = toDirection.normalized;
			float d = f.x * t.x + f.y * t.y + f.z * t.z;
			if (d >= 0.999999f)
				return identity;
			if (d <= -0.999999f)
			{
				// Half turn about an axis at right angles to f (z if possible).
				Vector3 axis = Vector3.forward - f * f.z;
				if (axis.magnitude < 1E-03f)
					axis = Vector3.right - f * f.x;
				return AngleAxis(180f, axis);
			}
			float s = (float)Math.Sqrt((1.0 + d) * 2.0);
			return new Quaternion(
				(f.y * t.z - f.z * t.y) / s,
				(f.z * t.x - f.x * t.z) / s,
				(f.x * t.y - f.y * t.x) / s,
				s * 0.5f);
		}

		public static Quaternion Inverse(Quaternion rotation)
		{
			float n = rotation.x * rotation.x + rotation.y * rotation.y + rotation.z * rotation.z + rotation.w * rotation.w;
			return new Quaternion(-rotation.x / n, -rotation.y / n, -rotation.z / n, rotation.w / n);
		}

		// lhs * rhs: rotate by rhs first, then by lhs.
		public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
		{
			return new Quaternion(
				lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			float x2 = rotation.x * 2f, y2 = rotation.y * 2f, z2 = rotation.z * 2f;
			float xx = rotation.x * x2, yy = rotation.y * y2, zz = rotation.z * z2;
			float xy = rotation.x * y2, xz = rotation.x * z2, yz = rotation.y * z2;
			float wx = rotation.w * x2, wy = rotation.w * y2, wz = rotation.w * z2;
			return new Vector3(
				(1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z,
				(xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z,
				(xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z);
		}
	}
}
