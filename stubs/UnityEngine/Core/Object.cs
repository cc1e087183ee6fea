// Stand-in for UnityEngine.Object and UnityEngine.ScriptableObject, written for this project.
// A destroyed object compares equal to null (==, !=, implicit bool, Equals(null)); Destroy is deferred to the
// end of the frame; Instantiate deep-clones a GameObject tree (see FieldSerializer.cs).
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextInstanceID;

        internal int m_InstanceID;
        internal string m_Name = "";
        internal bool m_Destroyed;
        internal bool m_DestroyQueued;

        public Object()
        {
            m_InstanceID = --s_NextInstanceID;
        }

        /// <summary>Gives an object made without its constructor (a clone) an id of its own.</summary>
        internal void AssignNewInstanceID() => m_InstanceID = --s_NextInstanceID;

        public string name
        {
            get => GetNameInternal();
            set => SetNameInternal(value);
        }

        internal virtual string GetNameInternal() => m_Name;

        internal virtual void SetNameInternal(string value) => m_Name = value ?? "";

        public int GetInstanceID() => m_InstanceID;

        public override int GetHashCode() => m_InstanceID;

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return CompareBaseObjects(this, other as Object);
        }

        public override string ToString()
        {
            return m_Destroyed ? "null" : name + " (" + GetType().FullName + ")";
        }

        static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.m_Destroyed;

        static bool CompareBaseObjects(Object a, Object b)
        {
            bool aNull = !IsAlive(a);
            bool bNull = !IsAlive(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object x, Object y) => CompareBaseObjects(x, y);

        public static bool operator !=(Object x, Object y) => !CompareBaseObjects(x, y);

        public static implicit operator bool(Object exists) => IsAlive(exists);

        // ---- Instantiate ----

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)FieldSerializer.Instantiate(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)FieldSerializer.Instantiate(original, parent, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)FieldSerializer.Instantiate(original, parent, worldPositionStays, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)FieldSerializer.Instantiate(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)FieldSerializer.Instantiate(original, parent, true, position, rotation);
        }

        // ---- Destroy ----

        /// <summary>Destroys the object at the end of the frame (after t seconds of scaled time if t > 0).</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            Host.QueueDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            Host.DestroyNow(obj, true);
        }

        /// <summary>Marks the object's root GameObject (or the ScriptableObject) to survive scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                Transform root = go.m_Transform;
                // For a child GameObject, or a component on one, this stub walks up and marks the
                // root with no warning, unlike Unity, which logs that DontDestroyOnLoad only works
                // for root GameObjects or components on root GameObjects.
                while (!(root.m_Parent is null))
                {
                    root = root.m_Parent;
                }
                root.m_GameObject.m_DontDestroyOnLoad = true;
            }
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Host.EnumerateLiveObjects(type, false))
            {
                return o;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object o in Host.EnumerateLiveObjects(typeof(T), false))
            {
                result.Add((T)o);
            }
            return result.ToArray();
        }
    }

    public class ScriptableObject : Object
    {
        public ScriptableObject()
        {
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            FieldSerializer.FillDefaults(so);
            Host.RegisterScriptableObject(so);
            return so;
        }
    }
}
