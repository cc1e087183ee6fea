// Stand-in for UnityEngine.Matrix4x4, written for this project (not Unity's code).
// Column-vector convention as Unity: p' = M * p, translation in m03/m13/m23.
using System;

namespace UnityEngine
{
    /// <summary>
    /// 4x4 float matrix in sixteen named fields, reached through a column-major flat index that the
    /// (row, column) indexer maps onto; it builds TRS transforms, multiplies matrices, inverts by
    /// Gauss-Jordan elimination in doubles and transforms points and directions.
    /// </summary>
    public struct Matrix4x4 : IEquatable<Matrix4x4>
    {
        public float m00, m01, m02, m03;
        public float m10, m11, m12, m13;
        public float m20, m21, m22, m23;
        public float m30, m31, m32, m33;

        /// <summary>Element at (row, column).</summary>
        public float this[int row, int column]
        {
            get => this[row + column * 4];
            set => this[row + column * 4] = value;
        }

        /// <summary>Element at a column-major index, as Unity.</summary>
        public float this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
                    case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
                    case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
                    case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
            set
            {
                switch (index)
                {
                    case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
                    case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
                    case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
                    case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
                    default: throw new IndexOutOfRangeException("Invalid matrix index!");
                }
            }
        }

        public static Matrix4x4 zero => new Matrix4x4();

        public static Matrix4x4 identity => new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f };

        /// <summary>Translation * rotation * scale.</summary>
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
            float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
            float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
            float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
            Matrix4x4 m;
            m.m00 = (1f - (yy + zz)) * s.x; m.m01 = (xy - wz) * s.y; m.m02 = (xz + wy) * s.z; m.m03 = pos.x;
            m.m10 = (xy + wz) * s.x; m.m11 = (1f - (xx + zz)) * s.y; m.m12 = (yz - wx) * s.z; m.m13 = pos.y;
            m.m20 = (xz - wy) * s.x; m.m21 = (yz + wx) * s.y; m.m22 = (1f - (xx + yy)) * s.z; m.m23 = pos.z;
            m.m30 = 0f; m.m31 = 0f; m.m32 = 0f; m.m33 = 1f;
            return m;
        }

        /// <summary>General inverse; zero when the matrix is singular (as Unity).</summary>
        public Matrix4x4 inverse
        {
            get
            {
                var a = new double[16];
                for (int i = 0; i < 16; i++)
                {
                    a[i] = this[i / 4, i % 4];
                }
                var inv = new double[16];
                for (int i = 0; i < 16; i++)
                {
                    inv[i] = i / 4 == i % 4 ? 1 : 0;
                }
                for (int c = 0; c < 4; c++)
                {
                    int p = c;
                    for (int r = c + 1; r < 4; r++)
                    {
                        if (Math.Abs(a[r * 4 + c]) > Math.Abs(a[p * 4 + c]))
                        {
                            p = r;
                        }
                    }
                    if (Math.Abs(a[p * 4 + c]) < 1E-30)
                    {
                        return zero;
                    }
                    for (int k = 0; k < 4; k++)
                    {
                        (a[c * 4 + k], a[p * 4 + k]) = (a[p * 4 + k], a[c * 4 + k]);
                        (inv[c * 4 + k], inv[p * 4 + k]) = (inv[p * 4 + k], inv[c * 4 + k]);
                    }
                    double d = a[c * 4 + c];
                    for (int k = 0; k < 4; k++)
                    {
                        a[c * 4 + k] /= d;
                        inv[c * 4 + k] /= d;
                    }
                    for (int r = 0; r < 4; r++)
                    {
                        if (r == c)
                        {
                            continue;
                        }
                        double f = a[r * 4 + c];
                        for (int k = 0; k < 4; k++)
                        {
                            a[r * 4 + k] -= f * a[c * 4 + k];
                            inv[r * 4 + k] -= f * inv[c * 4 + k];
                        }
                    }
                }
                var m = new Matrix4x4();
                for (int i = 0; i < 16; i++)
                {
                    m[i / 4, i % 4] = (float)inv[i];
                }
                return m;
            }
        }

        public Vector3 MultiplyPoint(Vector3 p)
        {
            Vector3 v = MultiplyPoint3x4(p);
            float w = 1f / (m30 * p.x + m31 * p.y + m32 * p.z + m33);
            return new Vector3(v.x * w, v.y * w, v.z * w);
        }

        public Vector3 MultiplyPoint3x4(Vector3 p)
        {
            return new Vector3(
                m00 * p.x + m01 * p.y + m02 * p.z + m03,
                m10 * p.x + m11 * p.y + m12 * p.z + m13,
                m20 * p.x + m21 * p.y + m22 * p.z + m23);
        }

        public Vector3 MultiplyVector(Vector3 v)
        {
            return new Vector3(
                m00 * v.x + m01 * v.y + m02 * v.z,
                m10 * v.x + m11 * v.y + m12 * v.z,
                m20 * v.x + m21 * v.y + m22 * v.z);
        }

        public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
        {
            var m = new Matrix4x4();
            for (int r = 0; r < 4; r++)
            {
                for (int c = 0; c < 4; c++)
                {
                    m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
                }
            }
            return m;
        }

        public bool Equals(Matrix4x4 other)
        {
            for (int i = 0; i < 16; i++)
            {
                if (!this[i].Equals(other[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Exact element-wise comparison through Equals, so NaN elements count as equal and tiny
        /// rounding differences as unequal, unlike Unity, whose == compares the columns with
        /// Vector4's tolerant ==.
        /// </summary>
        public static bool operator ==(Matrix4x4 a, Matrix4x4 b) => a.Equals(b);
        public static bool operator !=(Matrix4x4 a, Matrix4x4 b) => !a.Equals(b);
        public override bool Equals(object other) => other is Matrix4x4 m && Equals(m);
        /// <summary>
        /// Only the diagonal and translation elements are hashed, unlike Unity, which mixes in all
        /// four columns; matrices that differ elsewhere share a hash, though Equals still tells
        /// them apart.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(m00, m11, m22, m03, m13, m23);
    }
}
