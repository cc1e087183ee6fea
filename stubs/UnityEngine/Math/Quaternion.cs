// Stand-in for UnityEngine.Quaternion, written for this project (not Unity's code).
// Euler angles are in degrees, applied as Unity does: around z, then x, then y (q = qy * qx * qz).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Rotation quaternion whose x, y, z and w are stored as given; conversions to and from Euler
    /// angles, axes and matrices work in doubles, and vector rotation and interpolation assume unit
    /// length, which Normalize, FromAxes and the Lerp pair restore by rescaling their results.
    /// </summary>
    public struct Quaternion : IEquatable<Quaternion>
    {
        const double Rad = Math.PI / 180.0;

        public float x;
        public float y;
        public float z;
        public float w;

        /// <summary>Stores the components as given; no normalisation (as Unity).</summary>
        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        /// <summary>Rotates the point (assumes a unit quaternion, as Unity).</summary>
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            // v' = v + 2w (u x v) + 2 u x (u x v), u = (x, y, z)
            float tx = 2f * (q.y * v.z - q.z * v.y);
            float ty = 2f * (q.z * v.x - q.x * v.z);
            float tz = 2f * (q.x * v.y - q.y * v.x);
            return new Vector3(
                v.x + q.w * tx + (q.y * tz - q.z * ty),
                v.y + q.w * ty + (q.z * tx - q.x * tz),
                v.z + q.w * tz + (q.x * ty - q.y * tx));
        }

        /// <summary>Unity's equality: the dot product is above 0.999999.</summary>
        public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
        public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);

        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public Quaternion normalized => Normalize(this);

        public void Normalize()
        {
            this = Normalize(this);
        }

        public static Quaternion Normalize(Quaternion q)
        {
            float m = (float)Math.Sqrt(Dot(q, q));
            // Any magnitude below 1E-05 gives identity here, a wider cut-off than Unity, which
            // falls back to identity only below Mathf.Epsilon; for example (5E-06, 0, 0, 0)
            // becomes identity here, while Unity scales it to (1, 0, 0, 0).
            return m < 1E-05f ? identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public static Quaternion Euler(float x, float y, float z)
        {
            double hx = x * Rad * 0.5, hy = y * Rad * 0.5, hz = z * Rad * 0.5;
            double sx = Math.Sin(hx), cx = Math.Cos(hx);
            double sy = Math.Sin(hy), cy = Math.Cos(hy);
            double sz = Math.Sin(hz), cz = Math.Cos(hz);
            // qy * qx * qz expanded
            return new Quaternion(
                (float)(cy * sx * cz + sy * cx * sz),
                (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz),
                (float)(cy * cx * cz + sy * sx * sz));
        }

        /// <summary>Decomposition into Z-X-Y Euler angles, each in [0, 360).</summary>
        public Vector3 eulerAngles
        {
            get
            {
                double n = (double)x * x + (double)y * y + (double)z * z + (double)w * w;
                double s = n > 0 ? 2.0 / n : 0;
                double m01 = s * (x * (double)y - w * (double)z);
                double m00 = 1 - s * ((double)y * y + (double)z * z);
                double m02 = s * (x * (double)z + w * (double)y);
                double m10 = s * (x * (double)y + w * (double)z);
                double m11 = 1 - s * ((double)x * x + (double)z * z);
                double m12 = s * (y * (double)z - w * (double)x);
                double m22 = 1 - s * ((double)x * x + (double)y * y);
                double sinX = Math.Clamp(-m12, -1.0, 1.0);
                double ex, ey, ez;
                if (Math.Abs(sinX) < 0.99999999)
                {
                    ex = Math.Asin(sinX);
                    ey = Math.Atan2(m02, m22);
                    ez = Math.Atan2(m10, m11);
                }
                else
                {
                    // Gimbal lock: x is +-90; the z turn is folded into y.
                    ex = sinX > 0 ? Math.PI / 2 : -Math.PI / 2;
                    ey = Math.Atan2(sinX > 0 ? m01 : -m01, m00);
                    ez = 0;
                }
                return new Vector3(Positive(ex), Positive(ey), Positive(ez));
            }
            set
            {
                this = Euler(value);
            }
        }

        static float Positive(double rad)
        {
            double d = rad / Rad % 360.0;
            if (d < 0)
            {
                d += 360.0;
            }
            if (d > 359.9999 || d < 1E-4)
            {
                d = 0;
            }
            return (float)d;
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            if (n.sqrMagnitude == 0f)
            {
                return identity;
            }
            double h = angle * Rad * 0.5;
            float s = (float)Math.Sin(h);
            return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(h));
        }

        /// <summary>Rotation whose z axis looks along 'forward' and whose y axis is as near 'upwards' as it can be.</summary>
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 f = forward.normalized;
            if (f.sqrMagnitude == 0f)
            {
                // A zero forward vector gives identity without any message here; Unity also
                // returns identity but logs a message.
                return identity;
            }
            Vector3 r = Vector3.Cross(upwards, f);
            if (r.sqrMagnitude < 1E-12f)
            {
                // up parallel to forward: any perpendicular right axis
                r = Vector3.Cross(Math.Abs(f.y) < 0.9f ? Vector3.up : Vector3.right, f);
            }
            r = r.normalized;
            Vector3 u = Vector3.Cross(f, r);
            return FromAxes(r, u, f);
        }

        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

        /// <summary>Quaternion of the rotation matrix whose columns are r, u, f.</summary>
        internal static Quaternion FromAxes(Vector3 r, Vector3 u, Vector3 f)
        {
            double m00 = r.x, m10 = r.y, m20 = r.z;
            double m01 = u.x, m11 = u.y, m21 = u.z;
            double m02 = f.x, m12 = f.y, m22 = f.z;
            double tr = m00 + m11 + m22;
            double qx, qy, qz, qw;
            if (tr > 0)
            {
                double s = Math.Sqrt(tr + 1.0) * 2;
                qw = 0.25 * s; qx = (m21 - m12) / s; qy = (m02 - m20) / s; qz = (m10 - m01) / s;
            }
            else if (m00 > m11 && m00 > m22)
            {
                double s = Math.Sqrt(1.0 + m00 - m11 - m22) * 2;
                qw = (m21 - m12) / s; qx = 0.25 * s; qy = (m01 + m10) / s; qz = (m02 + m20) / s;
            }
            else if (m11 > m22)
            {
                double s = Math.Sqrt(1.0 + m11 - m00 - m22) * 2;
                qw = (m02 - m20) / s; qx = (m01 + m10) / s; qy = 0.25 * s; qz = (m12 + m21) / s;
            }
            else
            {
                double s = Math.Sqrt(1.0 + m22 - m00 - m11) * 2;
                qw = (m10 - m01) / s; qx = (m02 + m20) / s; qy = (m12 + m21) / s; qz = 0.25 * s;
            }
            return Normalize(new Quaternion((float)qx, (float)qy, (float)qz, (float)qw));
        }

        /// <summary>Angle in degrees between two rotations.</summary>
        public static float Angle(Quaternion a, Quaternion b)
        {
            float d = Math.Min(Math.Abs(Dot(a, b)), 1f);
            return d > 0.999999f ? 0f : (float)(Math.Acos(d) * 2.0 / Rad);
        }

        /// <summary>Normalised linear interpolation along the short way, t clamped.</summary>
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));

        public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            float sign = Dot(a, b) < 0f ? -1f : 1f;
            float u = 1f - t;
            t *= sign;
            return Normalize(new Quaternion(a.x * u + b.x * t, a.y * u + b.y * t, a.z * u + b.z * t, a.w * u + b.w * t));
        }

        /// <summary>Spherical interpolation along the short way, t clamped.</summary>
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            double d = Dot(a, b);
            double sign = 1;
            if (d < 0)
            {
                d = -d;
                sign = -1;
            }
            if (d > 0.9995)
            {
                return LerpUnclamped(a, b, t);
            }
            double th = Math.Acos(d);
            double sa = Math.Sin((1 - t) * th) / Math.Sin(th);
            double sb = sign * Math.Sin(t * th) / Math.Sin(th);
            return new Quaternion((float)(a.x * sa + b.x * sb), (float)(a.y * sa + b.y * sb),
                (float)(a.z * sa + b.z * sb), (float)(a.w * sa + b.w * sb));
        }

        public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
        {
            float angle = Angle(from, to);
            // The step goes through the clamped Slerp, unlike Unity, which uses SlerpUnclamped; a
            // negative maxDegreesDelta therefore stops at from here instead of turning away from
            // to.
            return angle == 0f ? to : Slerp(from, to, Math.Min(1f, maxDegreesDelta / angle));
        }

        public bool Equals(Quaternion other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z) && w.Equals(other.w);
        public override bool Equals(object other) => other is Quaternion q && Equals(q);
        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
        public override string ToString() => MathFormat.V(x, y, z, w);
    }
}
