// Stand-in for UnityEngine.Collider2D, BoxCollider2D, CircleCollider2D, PolygonCollider2D, Rigidbody2D, Collision2D
// and Collider (3D, type only), written for this project (not Unity's code).
// Shapes are taken in world space from the transform's position, rotation and lossyScale at the time of the query.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public Collider2D()
        {
            PhysicsWorld.Register(this);
        }

        public Vector2 offset { get; set; }

        public bool isTrigger { get; set; }

        /// <summary>The Rigidbody2D on this GameObject or the nearest parent.</summary>
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        /// <summary>World axis-aligned box of the shape, at the transform's z with no depth.</summary>
        public Bounds bounds => GetShape().GetBounds(transform.position.z);

        public bool OverlapPoint(Vector2 point) => GetShape().Contains(point);

        /// <summary>True while the two colliders can make contact (enabled, active, a Rigidbody2D on one side) and overlap.</summary>
        public bool IsTouching(Collider2D collider) => PhysicsWorld.Touching(this, collider);

        internal virtual Shape GetShape() => new Shape(ToWorld(offset), 0f, new Vector2[0][]);

        /// <summary>A point of the collider's local plane in world space.</summary>
        internal Vector2 ToWorld(Vector2 local)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            return t.position + t.rotation * new Vector3(local.x * s.x, local.y * s.y, 0f);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Shape GetShape()
        {
            Vector2 h = size * 0.5f, o = offset;
            Vector2[] ring =
            {
                ToWorld(o + new Vector2(-h.x, -h.y)), ToWorld(o + new Vector2(h.x, -h.y)),
                ToWorld(o + new Vector2(h.x, h.y)), ToWorld(o + new Vector2(-h.x, h.y))
            };
            return new Shape(ToWorld(o), 0f, new[] { ring });
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        /// <summary>The radius scales by the larger of |scale x| and |scale y|.</summary>
        internal override Shape GetShape()
        {
            Vector3 s = transform.lossyScale;
            return new Shape(ToWorld(offset), radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)), null);
        }
    }

    /// <summary>Paths are local points; a point is inside by the even-odd rule over all paths. Defaults to a unit square.</summary>
    public class PolygonCollider2D : Collider2D
    {
        List<Vector2[]> m_Paths = new List<Vector2[]>
        {
            new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) }
        };

        /// <summary>Path 0.</summary>
        public Vector2[] points
        {
            get => GetPath(0);
            set => SetPath(0, value);
        }

        public int pathCount
        {
            get => m_Paths.Count;
            set
            {
                while (m_Paths.Count > value)
                {
                    m_Paths.RemoveAt(m_Paths.Count - 1);
                }
                while (m_Paths.Count < value)
                {
                    m_Paths.Add(new Vector2[0]);
                }
            }
        }

        public Vector2[] GetPath(int index) => (Vector2[])m_Paths[index].Clone();

        public void SetPath(int index, Vector2[] points)
        {
            if (index >= pathCount)
            {
                pathCount = index + 1;
            }
            m_Paths[index] = (Vector2[])points.Clone();
        }

        internal override Shape GetShape()
        {
            var rings = new Vector2[m_Paths.Count][];
            for (int i = 0; i < rings.Length; i++)
            {
                rings[i] = Array.ConvertAll(m_Paths[i], p => ToWorld(p + offset));
            }
            return new Shape(ToWorld(offset), 0f, rings);
        }
    }

    /// <summary>Presence only: contacts are reported when one side has a Rigidbody2D.</summary>
    public class Rigidbody2D : Component
    {
    }

    /// <summary>Sent with OnCollision*2D: collider is the incoming collider, otherCollider the receiver's own.</summary>
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }

        public Collider2D otherCollider { get; internal set; }

        /// <summary>The incoming side: its Rigidbody2D's GameObject if it has one, else its collider's (taken when sent).</summary>
        public GameObject gameObject { get; internal set; }
    }

    /// <summary>3D collider: type only.</summary>
    public class Collider : Component
    {
    }

    /// <summary>A world-space shape: a circle (rings null) or polygons (even-odd over the rings).</summary>
    internal sealed class Shape
    {
        readonly Vector2 m_Center;
        readonly float m_Radius;
        readonly Vector2[][] m_Rings;
        // World axis-aligned box around the shape.
        readonly Vector2 m_Lo, m_Hi;

        public Shape(Vector2 center, float radius, Vector2[][] rings)
        {
            m_Center = center;
            m_Radius = radius;
            m_Rings = rings;
            m_Lo = center - new Vector2(radius, radius);
            m_Hi = center + new Vector2(radius, radius);
            bool any = false;
            foreach (Vector2[] r in rings ?? new Vector2[0][])
            {
                foreach (Vector2 p in r)
                {
                    m_Lo = any ? new Vector2(Math.Min(m_Lo.x, p.x), Math.Min(m_Lo.y, p.y)) : p;
                    m_Hi = any ? new Vector2(Math.Max(m_Hi.x, p.x), Math.Max(m_Hi.y, p.y)) : p;
                    any = true;
                }
            }
        }

        public Bounds GetBounds(float z)
        {
            var bounds = new Bounds();
            bounds.SetMinMax(new Vector3(m_Lo.x, m_Lo.y, z), new Vector3(m_Hi.x, m_Hi.y, z));
            return bounds;
        }

        public bool Contains(Vector2 p)
        {
            if (p.x < m_Lo.x || p.y < m_Lo.y || p.x > m_Hi.x || p.y > m_Hi.y)
            {
                return false;
            }
            if (m_Rings == null)
            {
                return (p - m_Center).sqrMagnitude <= m_Radius * m_Radius;
            }
            bool inside = false;
            foreach (Vector2[] r in m_Rings)
            {
                for (int i = 0, j = r.Length - 1; i < r.Length; j = i++)
                {
                    if ((r[i].y > p.y) != (r[j].y > p.y) && p.x < (r[j].x - r[i].x) * (p.y - r[i].y) / (r[j].y - r[i].y) + r[i].x)
                    {
                        inside = !inside;
                    }
                }
            }
            return inside;
        }

        public bool Overlaps(Shape o)
        {
            if (m_Hi.x < o.m_Lo.x || o.m_Hi.x < m_Lo.x || m_Hi.y < o.m_Lo.y || o.m_Hi.y < m_Lo.y)
            {
                return false;
            }
            if (m_Rings == null && o.m_Rings == null)
            {
                float d = m_Radius + o.m_Radius;
                return (m_Center - o.m_Center).sqrMagnitude <= d * d;
            }
            if (m_Rings == null)
            {
                return o.Overlaps(this);
            }
            if (o.m_Rings == null)
            {
                // Circle against polygons: centre inside, or an edge within the radius.
                if (Contains(o.m_Center))
                {
                    return true;
                }
                foreach (var (a, b) in Edges())
                {
                    if (SegmentDistanceSqr(o.m_Center, a, b) <= o.m_Radius * o.m_Radius)
                    {
                        return true;
                    }
                }
                return false;
            }
            // Polygons: crossing edges, or one shape holding a vertex of every ring of the other.
            foreach (var (a, b) in Edges())
            {
                foreach (var (c, d) in o.Edges())
                {
                    if (SegmentsCross(a, b, c, d))
                    {
                        return true;
                    }
                }
            }
            return HoldsAVertex(o) || o.HoldsAVertex(this);
        }

        bool HoldsAVertex(Shape o)
        {
            foreach (Vector2[] r in o.m_Rings)
            {
                if (r.Length > 0 && Contains(r[0]))
                {
                    return true;
                }
            }
            return false;
        }

        IEnumerable<(Vector2, Vector2)> Edges()
        {
            foreach (Vector2[] r in m_Rings)
            {
                for (int i = 0, j = r.Length - 1; i < r.Length; j = i++)
                {
                    yield return (r[j], r[i]);
                }
            }
        }

        static float Cross(Vector2 o, Vector2 a, Vector2 b) => (a.x - o.x) * (b.y - o.y) - (a.y - o.y) * (b.x - o.x);

        /// <summary>Segments ab and cd meet (touching counts).</summary>
        static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
        {
            if (Math.Max(a.x, b.x) < Math.Min(c.x, d.x) || Math.Max(c.x, d.x) < Math.Min(a.x, b.x)
                || Math.Max(a.y, b.y) < Math.Min(c.y, d.y) || Math.Max(c.y, d.y) < Math.Min(a.y, b.y))
            {
                return false;
            }
            return Cross(a, b, c) * Cross(a, b, d) <= 0f && Cross(c, d, a) * Cross(c, d, b) <= 0f;
        }

        static float SegmentDistanceSqr(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float len = ab.sqrMagnitude;
            float t = len > 0f ? Math.Clamp(Vector2.Dot(p - a, ab) / len, 0f, 1f) : 0f;
            return (a + ab * t - p).sqrMagnitude;
        }
    }
}
