// Stand-in for UnityEngine.GameObject, written for this project.
// Owns an ordered component list whose first entry is the Transform (a RectTransform when the GameObject is
// created with typeof(RectTransform)); SetActive drives Awake/OnEnable/OnDisable through UnityStandIn.Host.
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_DontDestroyOnLoad;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, null)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            m_Name = name ?? "";
            bool rect = false;
            if (components != null)
            {
                foreach (Type t in components)
                {
                    rect |= t == typeof(RectTransform);
                }
            }
            m_Transform = (Transform)Host.CreateComponent(this, rect ? typeof(RectTransform) : typeof(Transform));
            m_Components.Add(m_Transform);
            Host.AddRoot(this);
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (!typeof(Transform).IsAssignableFrom(t))
                    {
                        AddComponent(t);
                    }
                }
            }
        }

        public Transform transform => m_Transform;

        public GameObject gameObject => this;

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; !(t is null); t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed)
            {
                return;
            }
            m_ActiveSelf = value;
            Host.RefreshHierarchy(this);
        }

        public string tag
        {
            get => m_Tag;
            // Any string is accepted as a tag here, and null becomes "Untagged". Unity throws for
            // a tag that is not defined in the Tag Manager.
            set => m_Tag = value ?? "Untagged";
        }

        /// <summary>
        /// Any int is stored here, while Unity rejects a layer outside 0 to 31 with an error.
        /// </summary>
        public int layer { get; set; }

        // ---- components ----

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType) => Host.AddComponent(this, componentType);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            CollectComponents(typeof(T), result);
            return result.ToArray();
        }

        internal void CollectComponents<T>(Type type, List<T> result)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    result.Add((T)(object)c);
                }
            }
        }

        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);

        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return null;
            }
            Component c = GetComponent(type);
            if (c != null)
            {
                return c;
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                if (includeInactive || child.m_GameObject.m_ActiveSelf)
                {
                    c = child.m_GameObject.GetComponentInChildren(type, includeInactive);
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                CollectInChildren(typeof(T), includeInactive, result);
            }
            return result.ToArray();
        }

        internal void CollectInChildren<T>(Type type, bool includeInactive, List<T> result)
        {
            CollectComponents(type, result);
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                if (includeInactive || child.m_GameObject.m_ActiveSelf)
                {
                    child.m_GameObject.CollectInChildren(type, includeInactive, result);
                }
            }
        }

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));

        /// <summary>Searches self, then the ancestors; only active GameObjects count.</summary>
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_Transform; !(t is null); t = t.m_Parent)
            {
                Component c = t.m_GameObject.activeInHierarchy ? t.m_GameObject.GetComponent(type) : null;
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        // ---- messages ----

        public void SendMessage(string methodName) => Host.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, object value) => Host.SendMessage(this, methodName, value, true, SendMessageOptions.RequireReceiver);

        public void SendMessage(string methodName, SendMessageOptions options) => Host.SendMessage(this, methodName, null, false, options);

        public void SendMessage(string methodName, object value, SendMessageOptions options) => Host.SendMessage(this, methodName, value, true, options);

        // ---- find ----

        /// <summary>Finds an active GameObject by name, or by path ("a/b", "/root/child").</summary>
        public static GameObject Find(string name) => Host.FindGameObject(name);

        /// <summary>
        /// A tag that is not defined gives null here, because nothing matches it. Unity throws for
        /// an undefined tag.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) => Host.FindGameObjectWithTag(tag);
    }
}
