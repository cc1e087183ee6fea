// Stand-in for UnityEngine.Transform and UnityEngine.RectTransform, written for this project.
// Local position/rotation/scale are stored; world values are composed through the parent chain.
// Setting the parent keeps the world pose; children keep their sibling order.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();

        protected Transform()
        {
        }

        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }

        /// <summary>Not normalised on set, as in Unity.</summary>
        public Quaternion localRotation
        {
            get => m_LocalRotation;
            set => m_LocalRotation = value;
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        public Vector3 position
        {
            get => m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        /// <summary>
        /// This multiplies the local scales axis by axis up the parent chain and ignores rotations,
        /// unlike Unity, whose lossyScale also reflects rotated parents with non-uniform scale.
        /// </summary>
        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = m_LocalScale;
                for (Transform t = m_Parent; !(t is null); t = t.m_Parent)
                {
                    s = Vector3.Scale(s, t.m_LocalScale);
                }
                return s;
            }
        }

        /// <summary>World rotation as Euler angles, each in 0..360.</summary>
        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => m_LocalRotation.eulerAngles;
            set => m_LocalRotation = Quaternion.Euler(value);
        }

        public Vector3 right => rotation * Vector3.right;

        public Vector3 up => rotation * Vector3.up;

        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 position)
        {
            for (Transform t = this; !(t is null); t = t.m_Parent)
            {
                position = t.m_LocalRotation * Vector3.Scale(position, t.m_LocalScale) + t.m_LocalPosition;
            }
            return position;
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            if (!(m_Parent is null))
            {
                position = m_Parent.InverseTransformPoint(position);
            }
            position = Quaternion.Inverse(m_LocalRotation) * (position - m_LocalPosition);
            return new Vector3(SafeDiv(position.x, m_LocalScale.x), SafeDiv(position.y, m_LocalScale.y), SafeDiv(position.z, m_LocalScale.z));
        }

        static float SafeDiv(float a, float b) => b == 0f ? 0f : a / b;

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 m = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
                return m_Parent is null ? m : m_Parent.localToWorldMatrix * m;
            }
        }

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));

        /// <summary>Rotates about the local axes (Space.Self).</summary>
        public void Rotate(Vector3 eulers)
        {
            m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        // ---- hierarchy ----

        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }

        public void SetParent(Transform parent) => SetParent(parent, true);

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, m_Parent))
            {
                return;
            }
            if (!(parent is null) && parent.IsChildOf(this))
            {
                Debug.LogError("Cannot make '" + name + "' a child of its own descendant '" + parent.name + "'.");
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            SiblingList().Remove(this);
            m_Parent = parent;
            SiblingList().Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                if (parent is null)
                {
                    m_LocalScale = worldScale;
                }
                else
                {
                    // The new local scale is the old world scale divided axis by axis by the
                    // parent's lossyScale, with 0 on a zero parent axis; Unity derives it from the
                    // full matrices, so results can differ under rotated non-uniform parents.
                    Vector3 ps = parent.lossyScale;
                    m_LocalScale = new Vector3(SafeDiv(worldScale.x, ps.x), SafeDiv(worldScale.y, ps.y), SafeDiv(worldScale.z, ps.z));
                }
            }
            Host.RefreshHierarchy(m_GameObject);
        }

        internal List<Transform> SiblingList() => m_Parent is null ? Host.s_Roots : m_Parent.m_Children;

        public int childCount => m_Children.Count;

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count)
            {
                // This stub throws IndexOutOfRangeException, where Unity throws UnityException
                // with the same message.
                throw new IndexOutOfRangeException("Transform child out of bounds");
            }
            return m_Children[index];
        }

        public int GetSiblingIndex() => SiblingList().IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            List<Transform> list = SiblingList();
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        /// <summary>Finds a child by name, or a descendant by a path such as "a/b"; inactive children are included.</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform child in current.m_Children)
                {
                    if (child.m_GameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next is null)
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        /// <summary>True when this is parent or one of its descendants (includes parent itself).</summary>
        public bool IsChildOf(Transform parent)
        {
            for (Transform t = this; !(t is null); t = t.m_Parent)
            {
                if (ReferenceEquals(t, parent))
                {
                    return true;
                }
            }
            return false;
        }

        public IEnumerator GetEnumerator() => new Enumerator(this);

        sealed class Enumerator : IEnumerator
        {
            readonly Transform m_Outer;
            int m_Index = -1;

            internal Enumerator(Transform outer)
            {
                m_Outer = outer;
            }

            public object Current => m_Outer.GetChild(m_Index);

            public bool MoveNext() => ++m_Index < m_Outer.childCount;

            public void Reset() => m_Index = -1;
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set => m_SizeDelta = value;
        }

        Rect ParentRect => m_Parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

        /// <summary>Size from sizeDelta plus the anchors' share of the parent rect, placed around the pivot.</summary>
        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                float w = m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * pr.width;
                float h = m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * pr.height;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }

        Vector2 AnchorReference
        {
            get
            {
                if (!(m_Parent is RectTransform))
                {
                    return Vector2.zero;
                }
                Rect pr = ParentRect;
                float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
                float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
                return new Vector2(pr.xMin + ax * pr.width, pr.yMin + ay * pr.height);
            }
        }

        /// <summary>The pivot's position relative to the anchor reference point.</summary>
        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 a = AnchorReference;
                return new Vector2(m_LocalPosition.x - a.x, m_LocalPosition.y - a.y);
            }
            set
            {
                Vector2 a = AnchorReference;
                m_LocalPosition = new Vector3(value.x + a.x, value.y + a.y, m_LocalPosition.z);
            }
        }

        public Vector2 offsetMin
        {
            get
            {
                Vector2 p = anchoredPosition;
                return new Vector2(p.x - m_SizeDelta.x * m_Pivot.x, p.y - m_SizeDelta.y * m_Pivot.y);
            }
            set
            {
                Vector2 old = offsetMin;
                Vector2 d = new Vector2(value.x - old.x, value.y - old.y);
                m_SizeDelta = new Vector2(m_SizeDelta.x - d.x, m_SizeDelta.y - d.y);
                Vector2 p = anchoredPosition;
                anchoredPosition = new Vector2(p.x + d.x * (1f - m_Pivot.x), p.y + d.y * (1f - m_Pivot.y));
            }
        }

        public Vector2 offsetMax
        {
            get
            {
                Vector2 p = anchoredPosition;
                return new Vector2(p.x + m_SizeDelta.x * (1f - m_Pivot.x), p.y + m_SizeDelta.y * (1f - m_Pivot.y));
            }
            set
            {
                Vector2 old = offsetMax;
                Vector2 d = new Vector2(value.x - old.x, value.y - old.y);
                m_SizeDelta = new Vector2(m_SizeDelta.x + d.x, m_SizeDelta.y + d.y);
                Vector2 p = anchoredPosition;
                anchoredPosition = new Vector2(p.x + d.x * m_Pivot.x, p.y + d.y * m_Pivot.y);
            }
        }

        /// <summary>Fills the four world-space corners: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }
    }
}
