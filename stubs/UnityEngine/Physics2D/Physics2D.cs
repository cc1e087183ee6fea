// Stand-in for UnityEngine.Physics2D and UnityEngine.RaycastHit2D, written for this project (not Unity's code).
// No dynamics: queries are point tests against the enabled Collider2Ds on active GameObjects, and each
// Host.FixedStepped tests every collider pair for overlap to send the trigger and collision messages.
// Order among overlapping hits (Unity's distance is 0 for them all): smallest world z first (nearest an
// unrotated camera looking along +z), then the most recently created collider first.
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        internal Collider2D m_Collider;
        internal Vector2 m_Point;

        public Collider2D collider => m_Collider;

        /// <summary>The attached Rigidbody2D's transform if there is one, else the collider's; null without a hit.</summary>
        public Transform transform
        {
            get
            {
                if (m_Collider == null)
                {
                    return null;
                }
                Rigidbody2D rb = m_Collider.attachedRigidbody;
                return rb != null ? rb.transform : m_Collider.transform;
            }
        }

        public Vector2 point => m_Point;

        public float distance => 0f;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        /// <summary>A point query at origin (the game always passes a zero direction; a non-zero one is not cast).</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<Collider2D> hits = PhysicsWorld.Query(origin, layerMask);
            return hits.Count > 0 ? new RaycastHit2D { m_Collider = hits[0], m_Point = origin } : new RaycastHit2D();
        }

        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return PhysicsWorld.Query(origin, layerMask).ConvertAll(c => new RaycastHit2D { m_Collider = c, m_Point = origin }).ToArray();
        }
    }

    /// <summary>The colliders, the point query and the per-step contact tracking.</summary>
    internal static class PhysicsWorld
    {
        static readonly List<Collider2D> s_Colliders = new List<Collider2D>();
        // Touching pairs (older collider first), with whether the pair reports as a trigger.
        static List<(Collider2D a, Collider2D b, bool trigger)> s_Touching = new List<(Collider2D, Collider2D, bool)>();

        static PhysicsWorld()
        {
            Host.FixedStepped += Step;
            Host.Resetting += () =>
            {
                s_Colliders.Clear();
                s_Touching.Clear();
            };
        }

        internal static void Register(Collider2D c) => s_Colliders.Add(c);

        /// <summary>Enabled colliders on active objects, oldest first.</summary>
        static List<Collider2D> Live()
        {
            s_Colliders.RemoveAll(c => c == null);
            return s_Colliders.FindAll(c => c.isActiveAndEnabled);
        }

        internal static List<Collider2D> Query(Vector2 point, int layerMask)
        {
            List<Collider2D> hits = Live().FindAll(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.GetShape().Contains(point));
            hits.Reverse();
            // OrderBy is stable: by z, then newest first.
            return hits.OrderBy(c => c.transform.position.z).ToList();
        }

        /// <summary>Unity reports contacts only when a Rigidbody2D is involved, and not between colliders of one body.</summary>
        static bool CanTouch(Collider2D a, Collider2D b)
        {
            if (a == null || b == null || a == b || !a.isActiveAndEnabled || !b.isActiveAndEnabled)
            {
                return false;
            }
            Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
            return (ra != null || rb != null) && ra != rb;
        }

        internal static bool Touching(Collider2D a, Collider2D b) => CanTouch(a, b) && a.GetShape().Overlaps(b.GetShape());

        /// <summary>Exit for pairs that stopped touching (or whose collider went away), then Enter or Stay for the rest.</summary>
        static void Step()
        {
            List<Collider2D> live = Live();
            // Pairs on one body (or on none: both null) never touch.
            List<Rigidbody2D> bodies = live.ConvertAll(c => c.attachedRigidbody);
            var shapes = new Shape[live.Count];
            var now = new List<(Collider2D a, Collider2D b, bool trigger)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    if (ReferenceEquals(bodies[i], bodies[j]))
                    {
                        continue;
                    }
                    if ((shapes[i] ??= live[i].GetShape()).Overlaps(shapes[j] ??= live[j].GetShape()))
                    {
                        int old = s_Touching.FindIndex(p => ReferenceEquals(p.a, live[i]) && ReferenceEquals(p.b, live[j]));
                        now.Add((live[i], live[j], old >= 0 ? s_Touching[old].trigger : live[i].isTrigger || live[j].isTrigger));
                    }
                }
            }
            List<(Collider2D a, Collider2D b, bool trigger)> before = s_Touching;
            s_Touching = now;
            foreach (var p in before)
            {
                if (!now.Exists(n => ReferenceEquals(n.a, p.a) && ReferenceEquals(n.b, p.b)))
                {
                    Send(p, "Exit");
                }
            }
            foreach (var p in now)
            {
                Send(p, before.Exists(n => ReferenceEquals(n.a, p.a) && ReferenceEquals(n.b, p.b)) ? "Stay" : "Enter");
            }
        }

        static void Send((Collider2D a, Collider2D b, bool trigger) pair, string phase)
        {
            if (pair.trigger)
            {
                Deliver(pair.a, "OnTrigger" + phase + "2D", pair.b);
                Deliver(pair.b, "OnTrigger" + phase + "2D", pair.a);
            }
            else
            {
                Deliver(pair.a, "OnCollision" + phase + "2D", new Collision2D { collider = pair.b, otherCollider = pair.a, gameObject = BodyObject(pair.b) });
                Deliver(pair.b, "OnCollision" + phase + "2D", new Collision2D { collider = pair.a, otherCollider = pair.b, gameObject = BodyObject(pair.a) });
            }
        }

        /// <summary>The Rigidbody2D's GameObject, else the collider's (also for a collider destroyed since it touched).</summary>
        static GameObject BodyObject(Collider2D c)
        {
            Rigidbody2D rb = c != null ? c.attachedRigidbody : null;
            return rb != null ? rb.gameObject : c.gameObject;
        }

        /// <summary>To the collider's GameObject and, when different, its Rigidbody2D's; nothing for a destroyed collider.</summary>
        static void Deliver(Collider2D self, string message, object arg)
        {
            if (self == null)
            {
                return;
            }
            GameObject go = self.gameObject;
            go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody2D rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != go)
            {
                rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>OnMouse* messages, sent after the input flags of each frame (mouse button 0, Camera.main).</summary>
    internal static class MouseEvents
    {
        static GameObject s_Hover, s_Pressed;

        static MouseEvents()
        {
            Host.Resetting += () => s_Hover = s_Pressed = null;
        }

        internal static void Send()
        {
            Camera cam = Camera.main;
            GameObject hit = null;
            if (cam != null)
            {
                List<Collider2D> hits = PhysicsWorld.Query(cam.ScreenToWorldPoint(Input.mousePosition), Physics2D.DefaultRaycastLayers);
                hit = hits.Count > 0 ? hits[0].gameObject : null;
            }
            if (hit != s_Hover)
            {
                Message(s_Hover, "OnMouseExit");
                Message(hit, "OnMouseEnter");
                s_Hover = hit;
            }
            if (Input.GetMouseButtonDown(0))
            {
                s_Pressed = hit;
                Message(hit, "OnMouseDown");
            }
            else if (Input.GetMouseButtonUp(0))
            {
                GameObject pressed = s_Pressed;
                s_Pressed = null;
                Message(pressed, "OnMouseUp");
                if (pressed != null && pressed == hit)
                {
                    Message(pressed, "OnMouseUpAsButton");
                }
            }
            else if (Input.GetMouseButton(0))
            {
                Message(s_Pressed, "OnMouseDrag");
            }
        }

        static void Message(GameObject go, string message)
        {
            if (go != null)
            {
                go.SendMessage(message, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
