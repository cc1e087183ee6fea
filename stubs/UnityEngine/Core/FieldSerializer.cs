// Part of the Unity stand-in (not a Unity API), written for this project: Unity's serialized-field rules, used for
// the defaults a scene load gives (empty lists/arrays, new UnityEvents and [Serializable] objects, "" strings)
// and for Instantiate's deep clone (references into the cloned tree are remapped to the copies).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

#pragma warning disable SYSLIB0050 // the Serializable flags are what Unity reads too

namespace UnityStandIn
{
    internal static class FieldSerializer
    {
        /// <summary>
        /// Nesting stops at 7 levels here, while Unity's serializer goes to 10. Deeper
        /// [Serializable] objects are therefore left null by FillDefaults and shared rather than
        /// copied by Instantiate sooner than in Unity.
        /// </summary>
        const int MaxDepth = 7;
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly s_StandIns = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> s_Serialized = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> s_Copied = new Dictionary<Type, FieldInfo[]>();

        static bool IsStandIn(Type t) => t.Assembly == s_StandIns;

        static bool IsSystem(Type t) => t.Assembly == typeof(object).Assembly || (t.Namespace != null && t.Namespace.StartsWith("System"));

        /// <summary>Types whose own bookkeeping fields Instantiate never copies.</summary>
        static bool IsCoreType(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform) || t == typeof(GameObject);

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        /// <summary>A game class or struct that Unity serializes by value ([Serializable], not abstract).</summary>
        static bool IsGameSerializable(Type t)
        {
            return !IsStandIn(t) && !IsSystem(t) && !t.IsPrimitive && !t.IsEnum && !t.IsAbstract && !t.IsInterface
                && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
                && (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        /// <summary>A stand-in plain class that Unity serializes by value (UnityEvents, AnimationCurve, [Serializable] ones).</summary>
        static bool IsStandInSerializable(Type t)
        {
            return IsStandIn(t) && t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                && ((t.Attributes & TypeAttributes.Serializable) != 0 || typeof(UnityEventBase).IsAssignableFrom(t)
                    || t.FullName == "UnityEngine.AnimationCurve" || t.FullName == "UnityEngine.Gradient");
        }

        static bool IsSerializableType(Type t, bool allowCollection = true)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
            }
            if (IsList(t))
            {
                return allowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
            }
            if (t.IsValueType)
            {
                return IsStandIn(t) || IsGameSerializable(t);
            }
            return IsGameSerializable(t) || IsStandInSerializable(t);
        }

        /// <summary>Public or [SerializeField] instance fields of the game part of the type (up to the first stand-in base).</summary>
        static FieldInfo[] SerializedFields(Type type)
        {
            if (s_Serialized.TryGetValue(type, out FieldInfo[] fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsStandIn(t) && !IsSystem(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    if (IsSerializedField(f))
                    {
                        list.Add(f);
                    }
                }
            }
            fields = list.ToArray();
            s_Serialized[type] = fields;
            return fields;
        }

        static bool IsSerializedField(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsLiteral && !f.IsNotSerialized
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                && IsSerializableType(f.FieldType);
        }

        // ================= defaults =================

        /// <summary>Fills null serialized fields of a game object as a scene load would (Unity-object fields stay null).</summary>
        internal static void FillDefaults(object obj)
        {
            if (obj != null)
            {
                FillFields(obj, 0);
            }
        }

        static void FillFields(object obj, int depth)
        {
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                Type ft = f.FieldType;
                object value = f.GetValue(obj);
                if (value == null)
                {
                    value = CreateDefault(ft, depth);
                    if (value != null)
                    {
                        f.SetValue(obj, value);
                    }
                }
                else if (depth < MaxDepth && IsGameSerializable(value.GetType()))
                {
                    FillFields(value, depth + 1);
                    if (ft.IsValueType)
                    {
                        f.SetValue(obj, value);
                    }
                }
            }
        }

        static object CreateDefault(Type t, int depth)
        {
            if (t == typeof(string))
            {
                return "";
            }
            if (t.IsArray)
            {
                return Array.CreateInstance(t.GetElementType(), 0);
            }
            if (IsList(t))
            {
                return Activator.CreateInstance(t);
            }
            if (typeof(Object).IsAssignableFrom(t) || t.IsValueType || depth >= MaxDepth || t.ContainsGenericParameters)
            {
                return null;
            }
            if (IsGameSerializable(t) || IsStandInSerializable(t))
            {
                object value = NewInstance(t);
                if (IsGameSerializable(t))
                {
                    FillFields(value, depth + 1);
                }
                return value;
            }
            return null;
        }

        static object NewInstance(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(t, true);
            }
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        // ================= instantiate =================

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original is null || original.m_Destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.m_GameObject;
            if (source is null)
            {
                return CloneAsset(original);
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, map, null);
            root.m_ActiveSelf = false;
            foreach (KeyValuePair<object, object> pair in map)
            {
                if (pair.Key is Component c)
                {
                    CopyFields(c, pair.Value, map, 0);
                    if (pair.Value is MonoBehaviour mb)
                    {
                        FillDefaults(mb);
                    }
                }
            }
            Transform rt = root.m_Transform;
            Transform st = source.m_Transform;
            if (position.HasValue)
            {
                if (!(parent is null))
                {
                    rt.SetParent(parent, false);
                }
                rt.position = position.Value;
                rt.rotation = rotation.Value;
            }
            else
            {
                rt.m_LocalPosition = st.position;
                rt.m_LocalRotation = st.rotation;
                if (!(parent is null))
                {
                    if (worldPositionStays)
                    {
                        rt.SetParent(parent, true);
                    }
                    else
                    {
                        rt.m_LocalPosition = st.m_LocalPosition;
                        rt.m_LocalRotation = st.m_LocalRotation;
                        rt.SetParent(parent, false);
                    }
                }
            }
            root.m_Name = source.m_Name + "(Clone)";
            root.m_ActiveSelf = source.m_ActiveSelf;
            Host.RefreshHierarchy(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map, Transform parent)
        {
            GameObject go = source.m_Transform is RectTransform
                ? new GameObject(source.m_Name, typeof(RectTransform))
                : new GameObject(source.m_Name);
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            Transform t = go.m_Transform;
            Transform st = source.m_Transform;
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            if (!(parent is null))
            {
                Host.s_Roots.Remove(t);
                t.m_Parent = parent;
                parent.m_Children.Add(t);
            }
            map[source] = go;
            map[st] = t;
            foreach (Component c in source.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                Component copy = Host.CreateComponent(go, c.GetType());
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).m_Enabled = b.m_Enabled;
                }
                Host.Attach(go, copy);
                map[c] = copy;
            }
            foreach (Transform child in st.m_Children.ToArray())
            {
                CloneTree(child.m_GameObject, map, t);
            }
            return go;
        }

        static Object CloneAsset(Object original)
        {
            if (original is ScriptableObject)
            {
                Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                ScriptableObject copy = (ScriptableObject)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                FillDefaults(copy);
                copy.m_Name = original.m_Name + "(Clone)";
                Host.RegisterScriptableObject((ScriptableObject)copy);
                return copy;
            }
            Object clone = (Object)NewInstance(original.GetType());
            clone.AssignNewInstanceID();
            Dictionary<object, object> assetMap = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = clone };
            CopyFields(original, clone, assetMap, 0);
            clone.m_Name = original.m_Name + "(Clone)";
            return clone;
        }

        /// <summary>Fields Instantiate copies: serialized fields of game types; of stand-in types every field whose type Unity
        /// would serialize (values, object references, arrays/lists, UnityEvent listeners), so runtime helper objects that a
        /// stand-in's constructor makes stay the clone's own. The core's bookkeeping is never copied.</summary>
        static FieldInfo[] CopiedFields(Type type)
        {
            if (s_Copied.TryGetValue(type, out FieldInfo[] fields))
            {
                return fields;
            }
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && !IsCoreType(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    // UnityEventBase's listener list is copied as well, so listeners added with
                    // AddListener carry over to the clone, remapped to cloned targets by
                    // RemapDelegate. Unity's Instantiate keeps only persistent listeners and drops
                    // runtime ones.
                    if (IsStandIn(t) ? !f.IsLiteral && (IsSerializableType(f.FieldType) || t == typeof(UnityEventBase)) : IsSerializedField(f))
                    {
                        list.Add(f);
                    }
                }
            }
            fields = list.ToArray();
            s_Copied[type] = fields;
            return fields;
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in CopiedFields(source.GetType()))
            {
                f.SetValue(target, CloneValue(f.GetValue(source), map, depth));
            }
        }

        static object CloneValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || (t.IsValueType && IsStandIn(t)))
            {
                return value;
            }
            if (value is Delegate d)
            {
                return RemapDelegate(d, map);
            }
            if (depth >= MaxDepth)
            {
                return value;
            }
            if (value is Array array)
            {
                if (array.Rank != 1)
                {
                    return value;
                }
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (IsList(t))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    copy.Add(CloneValue(item, map, depth + 1));
                }
                return copy;
            }
            if (t.IsGenericType && IsSystem(t) && value is IEnumerable && t.GetConstructor(new[] { t }) != null)
            {
                return Activator.CreateInstance(t, value);
            }
            if (IsGameSerializable(t) || IsStandInSerializable(t))
            {
                object copy = t.IsValueType ? RuntimeHelpers.GetUninitializedObject(t) : NewInstance(t);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return value;
        }

        static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            bool changed = false;
            foreach (Delegate part in d.GetInvocationList())
            {
                Delegate item = part;
                if (part.Target != null && map.TryGetValue(part.Target, out object target))
                {
                    item = Delegate.CreateDelegate(part.GetType(), target, part.Method);
                    changed = true;
                }
                result = Delegate.Combine(result, item);
            }
            return changed ? result : d;
        }
    }
}
