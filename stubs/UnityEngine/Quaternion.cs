// Stand-in for the Unity 4 engine: the Quaternion rotation type.
using System;

namespace UnityEngine
{
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			double len = Math.Sqrt((double)axis.x * axis.x + (double)axis.y * axis.y + (double)axis.z * axis.z);
			if (len < 1e-9) return identity;
			double half = angle * Math.PI / 360.0;
			double s = Math.Sin(half) / len;
			return new Quaternion((float)(axis.x * s), (float)(axis.y * s), (float)(axis.z * s), (float)Math.Cos(half));
		}

		// Rotation about Z first, then X, then Y (q = qY * qX * qZ), angles in degrees.
		public static Quaternion Euler(float x, float y, float z)
		{
			double hx = x * Math.PI / 360.0, hy = y * Math.PI / 360.0, hz = z * Math.PI / 360.0;
			double sx = Math.Sin(hx), cx = Math.Cos(hx);
			double sy = Math.Sin(hy), cy = Math.Cos(hy);
			double sz = Math.Sin(hz), cz = Math.Cos(hz);
			// qY * qX
			double ax = cy * sx, ay = sy * cx, az = -sy * sx, aw = cy * cx;
			// (qY * qX) * qZ, with qZ = (0, 0, sz, cz)
			return new Quaternion(
				(float)(ax * cz + ay * sz),
				(float)(ay * cz - ax * sz),
				(float)(az * cz + aw * sz),
				(float)(aw * cz - az * sz));
		}

		public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }
		public Vector3 eulerAngles
		{
			get
			{
				double n = Math.Sqrt((double)x * x + (double)y * y + (double)z * z + (double)w * w);
				if (n < 1e-12) return Vector3.zero;
				double qx = x / n, qy = y / n, qz = z / n, qw = w / n;
				// Entries of the rotation matrix R = Ry * Rx * Rz.
				double m00 = 1.0 - 2.0 * (qy * qy + qz * qz);
				double m01 = 2.0 * (qx * qy - qw * qz);
				double m02 = 2.0 * (qx * qz + qw * qy);
				double m10 = 2.0 * (qx * qy + qw * qz);
				double m11 = 1.0 - 2.0 * (qx * qx + qz * qz);
				double m12 = 2.0 * (qy * qz - qw * qx);
				double m20 = 2.0 * (qx * qz - qw * qy);
				double m21 = 2.0 * (qy * qz + qw * qx);
				double m22 = 1.0 - 2.0 * (qx * qx + qy * qy);
				double sinX = -m12;
				double cosX = Math.Sqrt(m02 * m02 + m22 * m22);
				double ex = Math.Atan2(sinX, cosX);
				// Near pitch +90 only y - z is well defined, near -90 only y + z; both are read
				// from entries that stay well conditioned there.
				bool up = sinX >= 0.0;
				double combo = up ? Math.Atan2(m01 - m20, m00 + m21) : Math.Atan2(-(m01 + m20), m00 - m21);
				double ey, ez;
				if (cosX < 1e-6)
				{
					// Gimbal lock: put the whole yaw into y.
					ey = combo;
					ez = 0.0;
				}
				else
				{
					ey = Math.Atan2(m02, m22);
					ez = Math.Atan2(m10, m11);
					// Split any disagreement on the well-defined combination evenly between y and z.
					double err = Math.IEEERemainder(combo - (up ? ey - ez : ey + ez), 2.0 * Math.PI) * 0.5;
					ey += err;
					ez += up ? -err : err;
				}
				return new Vector3(WrapDegrees(ex), WrapDegrees(ey), WrapDegrees(ez));
			}
			set { this = Euler(value); }
		}

		static float WrapDegrees(double radians)
		{
			double d = radians * 180.0 / Math.PI;
			d %= 360.0;
			if (d <= 0.0) d += 360.0;
			float f = (float)d;
			return f >= 360f ? 0f : f;
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			// v' = v + w*t + u x t, with u = (x, y, z) and t = 2 (u x v)
			float tx = 2f * (q.y * v.z - q.z * v.y);
			float ty = 2f * (q.z * v.x - q.x * v.z);
			float tz = 2f * (q.x * v.y - q.y * v.x);
			return new Vector3(
				v.x + q.w * tx + (q.y * tz - q.z * ty),
				v.y + q.w * ty + (q.z * tx - q.x * tz),
				v.z + q.w * tz + (q.x * ty - q.y * tx));
		}

		public static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

		public static Quaternion Inverse(Quaternion q)
		{
			float n = Dot(q, q);
			if (n < 1e-20f) return identity;
			float inv = 1f / n;
			return new Quaternion(-q.x * inv, -q.y * inv, -q.z * inv, q.w * inv);
		}

		static Quaternion Normalized(Quaternion q)
		{
			float n = (float)Math.Sqrt(Dot(q, q));
			if (n < 1e-12f) return identity;
			return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}

		public static Quaternion Lerp(Quaternion from, Quaternion to, float t)
		{
			t = Mathf.Clamp01(t);
			if (Dot(from, to) < 0f) to = new Quaternion(-to.x, -to.y, -to.z, -to.w);
			return Normalized(new Quaternion(
				from.x + (to.x - from.x) * t,
				from.y + (to.y - from.y) * t,
				from.z + (to.z - from.z) * t,
				from.w + (to.w - from.w) * t));
		}

		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			Vector3 a = fromDirection.normalized, b = toDirection.normalized;
			if (a.sqrMagnitude == 0f || b.sqrMagnitude == 0f) return identity;
			Vector3 axis = Vector3.Cross(a, b);
			float d = Vector3.Dot(a, b);
			if (axis.sqrMagnitude < 1e-12f)
			{
				if (d > 0f) return identity;
				Vector3 perp = Vector3.Cross(a, Math.Abs(a.x) < 0.9f ? Vector3.right : Vector3.up);
				return AngleAxis(180f, perp);
			}
			return AngleAxis((float)(Math.Atan2(axis.magnitude, d) * 180.0 / Math.PI), axis);
		}

		public static Quaternion LookRotation(Vector3 forward) { return LookRotation(forward, Vector3.up); }

		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 f = forward.normalized;
			// A zero forward gives identity here with no message. Unity also returns identity in
			// that case but logs that the look rotation viewing vector is zero.
			if (f.sqrMagnitude == 0f) return identity;
			Vector3 r = Vector3.Cross(upwards, f);
			if (r.sqrMagnitude < 1e-12f) return FromToRotation(Vector3.forward, f);
			r.Normalize();
			Vector3 u = Vector3.Cross(f, r);
			return FromBasis(r, u, f);
		}

		// Quaternion of the rotation matrix whose columns are r, u, f.
		static Quaternion FromBasis(Vector3 r, Vector3 u, Vector3 f)
		{
			double m00 = r.x, m10 = r.y, m20 = r.z;
			double m01 = u.x, m11 = u.y, m21 = u.z;
			double m02 = f.x, m12 = f.y, m22 = f.z;
			double trace = m00 + m11 + m22;
			double qx, qy, qz, qw;
			if (trace > 0)
			{
				double s = Math.Sqrt(trace + 1.0) * 2.0;
				qw = 0.25 * s;
				qx = (m21 - m12) / s;
				qy = (m02 - m20) / s;
				qz = (m10 - m01) / s;
			}
			else if (m00 > m11 && m00 > m22)
			{
				double s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2.0;
				qw = (m21 - m12) / s;
				qx = 0.25 * s;
				qy = (m01 + m10) / s;
				qz = (m02 + m20) / s;
			}
			else if (m11 > m22)
			{
				double s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2.0;
				qw = (m02 - m20) / s;
				qx = (m01 + m10) / s;
				qy = 0.25 * s;
				qz = (m12 + m21) / s;
			}
			else
			{
				double s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2.0;
				qw = (m10 - m01) / s;
				qx = (m02 + m20) / s;
				qy = (m12 + m21) / s;
				qz = 0.25 * s;
			}
			return Normalized(new Quaternion((float)qx, (float)qy, (float)qz, (float)qw));
		}
	}
}
