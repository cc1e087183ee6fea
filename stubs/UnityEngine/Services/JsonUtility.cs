// Stand-in for UnityEngine.JsonUtility, written for this project (not Unity's code), on Newtonsoft.Json.
// Unity's rules: public and [SerializeField] instance fields only (not readonly, not [NonSerialized]), base class
// fields first; nested values only of [Serializable] types, List<T>, arrays, primitives, strings and enums (as
// ints); a null string, list or [Serializable] object is written as "", [] or its default instance; a
// UnityEngine.Object field is written as {"instanceID":n} and read back to the same object in this run.
// A top-level list or array gives "{}". On a MonoBehaviour or ScriptableObject only the game's fields count.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    /// <summary>
    /// ToJson walks an object's cached field list through WriteFields and WriteValue, recursing
    /// into nested values. FromJson and FromJsonOverwrite parse the text with Newtonsoft's JObject
    /// and hand it to ReadFields and ReadValue, which set each matching field through reflection.
    /// Fields caches that list per type for both directions. The objects table keeps the instance
    /// IDs that ToJson writes, so FromJson can return the same engine objects.
    /// </summary>
    public static class JsonUtility
    {
        const int MaxDepth = 10;
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<int, WeakReference<Object>> objects = new Dictionary<int, WeakReference<Object>>();

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
            using (JsonTextWriter writer = new JsonTextWriter(text) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
            {
                if (obj is IEnumerable || obj.GetType().IsPrimitive || obj.GetType().IsEnum)
                {
                    writer.WriteStartObject();
                    writer.WriteEndObject();
                }
                else
                {
                    WriteFields(writer, obj, 0);
                }
            }
            return text.ToString();
        }

        /// <summary>A new T from json (null for an empty string); fields the text lacks keep T's defaults.</summary>
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return default;
            }
            if (typeof(Object).IsAssignableFrom(typeof(T)))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + typeof(T).Name + ".'");
            }
            object result = Create(typeof(T));
            ReadFields(Parse(json), result);
            return (T)result;
        }

        /// <summary>Writes the fields that json holds into objectToOverwrite; the others keep their values.</summary>
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null)
            {
                throw new ArgumentNullException(nameof(objectToOverwrite));
            }
            if (!string.IsNullOrEmpty(json))
            {
                ReadFields(Parse(json), objectToOverwrite);
            }
        }

        static JObject Parse(string json)
        {
            try
            {
                return JObject.Parse(json);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
        }

        static FieldInfo[] Fields(Type type)
        {
            if (fields.TryGetValue(type, out FieldInfo[] cached))
            {
                return cached;
            }
            // Engine structs (Vector3, Rect...) keep all their fields; engine base classes add none.
            bool engineStruct = type.IsValueType && type.Assembly == typeof(Object).Assembly;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && !(typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly); t = t.BaseType)
            {
                int at = 0;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || engineStruct || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType, true))
                    {
                        list.Insert(at++, f);
                    }
                }
            }
            return fields[type] = list.ToArray();
        }

        static bool IsList(Type type) => type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>));

        static Type ElementType(Type list) => list.IsArray ? list.GetElementType() : list.GetGenericArguments()[0];

        static bool IsSerializable(Type type, bool listAllowed)
        {
            if (IsList(type))
            {
                return listAllowed && (!type.IsArray || type.GetArrayRank() == 1) && IsSerializable(ElementType(type), false);
            }
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || IsComposite(type);
        }

        static bool IsComposite(Type type) => !type.IsAbstract && !type.IsInterface && !typeof(Delegate).IsAssignableFrom(type)
            && type.Assembly != typeof(object).Assembly && !(type.Namespace ?? "").StartsWith("System")
            && ((type.Attributes & TypeAttributes.Serializable) != 0 || (type.IsValueType && type.Assembly == typeof(Object).Assembly));

        static void WriteFields(JsonWriter writer, object obj, int depth)
        {
            writer.WriteStartObject();
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                writer.WritePropertyName(f.Name);
                WriteValue(writer, f.GetValue(obj), f.FieldType, depth);
            }
            writer.WriteEndObject();
        }

        static void WriteValue(JsonWriter writer, object value, Type type, int depth)
        {
            if (type == typeof(string))
            {
                writer.WriteValue((string)value ?? "");
            }
            else if (type.IsEnum)
            {
                writer.WriteValue(Convert.ToInt64(value));
            }
            else if (type.IsPrimitive)
            {
                writer.WriteValue(value);
            }
            else if (typeof(Object).IsAssignableFrom(type))
            {
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(IdOf((Object)value));
                writer.WriteEndObject();
            }
            else if (IsList(type))
            {
                writer.WriteStartArray();
                foreach (object item in (IEnumerable)value ?? Array.Empty<object>())
                {
                    WriteValue(writer, item, ElementType(type), depth);
                }
                writer.WriteEndArray();
            }
            else if (depth >= MaxDepth)
            {
                writer.WriteStartObject();
                writer.WriteEndObject();
            }
            else
            {
                WriteFields(writer, value ?? Create(type), depth + 1);
            }
        }

        static void ReadFields(JObject json, object target)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (json.TryGetValue(f.Name, out JToken token))
                {
                    try
                    {
                        f.SetValue(target, ReadValue(token, f.FieldType, f.GetValue(target)));
                    }
                    catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException || e is OverflowException || e is JsonException)
                    {
                        // A value of the wrong kind leaves the field as it was.
                    }
                }
            }
        }

        static object ReadValue(JToken token, Type type, object current)
        {
            if (type == typeof(string))
            {
                return token.Type == JTokenType.Null ? "" : token.ToString();
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, token.ToObject<long>());
            }
            if (type.IsPrimitive)
            {
                return token.ToObject(type);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object found = token is JObject reference && reference["instanceID"] != null ? FromId((int)reference["instanceID"]) : null;
                return type.IsInstanceOfType(found) ? found : null;
            }
            if (IsList(type))
            {
                if (!(token is JArray array))
                {
                    return current;
                }
                Type element = ElementType(type);
                IList items = type.IsArray ? Array.CreateInstance(element, array.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < array.Count; i++)
                {
                    object item = ReadValue(array[i], element, null);
                    if (type.IsArray)
                    {
                        items[i] = item;
                    }
                    else
                    {
                        items.Add(item);
                    }
                }
                return items;
            }
            if (!(token is JObject obj))
            {
                return current;
            }
            object target = current ?? Create(type);
            ReadFields(obj, target);
            return target;
        }

        static object Create(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        static int IdOf(Object obj)
        {
            if (obj == null)
            {
                return 0;
            }
            objects[obj.GetInstanceID()] = new WeakReference<Object>(obj);
            return obj.GetInstanceID();
        }

        static Object FromId(int id) => objects.TryGetValue(id, out WeakReference<Object> reference) && reference.TryGetTarget(out Object obj) ? obj : null;
    }
}
