/*
 * Inspector-configured callbacks that call methods by name through reflection, with typed argument
 * values kept in serializable fields. A MultiCallback resolves a public method on its component's
 * type whose parameters match the stored argument categories. If none matches, it searches the
 * assembly for a method that takes the component as its first parameter and the arguments after
 * it. Methods returning IEnumerator are started as coroutines. MultiEvent runs its callbacks at
 * once, or one after another inside a coroutine on the lazily created MultiEventHost if any is
 * marked waitForIt; MultiButton forwards a Button's clicks to a MultiEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZenroVex.Events
{
    /// <summary>
    /// One stored argument: type holds a MultiType value as an int, and Object reads only the field
    /// that type selects.
    /// </summary>
    [Serializable]
    public class MultiArgument
    {
        public string name;
        public int type = 0;

        /// <summary>
        /// Matches exact types only, so a subclass such as BoxCollider falls through to Object.
        /// </summary>
        public static MultiType MultiTypeOf(Type value)
        {
            if (value == typeof(int)) return MultiType.Int;
            if (value == typeof(string)) return MultiType.String;
            if (value == typeof(bool)) return MultiType.Bool;
            if (value == typeof(float)) return MultiType.Float;
            if (value == typeof(double)) return MultiType.Double;
            if (value == typeof(Color)) return MultiType.Color;
            if (value == typeof(Vector2)) return MultiType.Vector2;
            if (value == typeof(Vector3)) return MultiType.Vector3;
            if (value == typeof(Vector4)) return MultiType.Vector4;
            if (value == typeof(GameObject)) return MultiType.GameObject;
            if (value == typeof(Transform)) return MultiType.Transform;
            if (value == typeof(Camera)) return MultiType.Camera;
            if (value == typeof(Light)) return MultiType.Light;
            if (value == typeof(Collider)) return MultiType.Collider;
            if (value == typeof(Renderer)) return MultiType.Renderer;
            if (value == typeof(Material)) return MultiType.Material;
            if (value == typeof(Texture)) return MultiType.Texture;
            return MultiType.Object;
        }

        /// <summary>
        /// Inverse of MultiTypeOf; Object and any value not listed map to UnityEngine.Object.
        /// </summary>
        public static Type TypeOf(MultiType type)
        {
            switch (type)
            {
                case MultiType.Int: return typeof(int);
                case MultiType.String: return typeof(string);
                case MultiType.Bool: return typeof(bool);
                case MultiType.Float: return typeof(float);
                case MultiType.Double: return typeof(double);
                case MultiType.Color: return typeof(Color);
                case MultiType.Vector2: return typeof(Vector2);
                case MultiType.Vector3: return typeof(Vector3);
                case MultiType.Vector4: return typeof(Vector4);
                case MultiType.GameObject: return typeof(GameObject);
                case MultiType.Transform: return typeof(Transform);
                case MultiType.Camera: return typeof(Camera);
                case MultiType.Light: return typeof(Light);
                case MultiType.Collider: return typeof(Collider);
                case MultiType.Renderer: return typeof(Renderer);
                case MultiType.Material: return typeof(Material);
                case MultiType.Texture: return typeof(Texture);
            }

            return typeof(UnityEngine.Object);
        }

        public Type Type
        {
            get { return TypeOf((MultiType)type); }
        }

        /// <summary>
        /// One value slot per category; the serializer keeps all of them, whichever type is
        /// selected.
        /// </summary>
        public int @int;
        public string @string;
        public bool @bool;
        public float @float;
        public double @double;
        public Color color;
        public Vector2 vector2;
        public Vector3 vector3;
        public Vector4 vector4;
        public UnityEngine.Object @object;

        public object Object
        {
            get
            {
                switch ((MultiType)type)
                {
                    case MultiType.Int: return @int;
                    case MultiType.String: return @string;
                    case MultiType.Bool: return @bool;
                    case MultiType.Float: return @float;
                    case MultiType.Double: return @double;
                    case MultiType.Color: return color;
                    case MultiType.Vector2: return vector2;
                    case MultiType.Vector3: return vector3;
                    case MultiType.Vector4: return vector4;
                    // Every reference category, including GameObject, Camera and Material, shares
                    // the single @object field.
                    default: return @object;
                }
            }
        }
    }

    /// <summary>
    /// One call: the method named method on component, called with arguments in order; waitForIt
    /// makes the owning MultiEvent run sequentially.
    /// </summary>
    [Serializable]
    public class MultiCallback
    {
        public GameObject target;
        public UnityEngine.Object component;
        public string method;
        public string fullMethodName;
        public MultiArgument[] arguments;
        public bool coroutine = false;
        public bool waitForIt = false;

        bool IsMethodMatches(MethodInfo mi)
        {
            // Matches by name, parameter count and each parameter's category, not its exact type.
            if (mi.Name != method) return false;

            ParameterInfo[] parameters = mi.GetParameters();
            if (arguments.Length != parameters.Length) return false;

            for (int i = 0; i < parameters.Length; ++i)
            {
                if (arguments[i].type != (int)MultiArgument.MultiTypeOf(parameters[i].ParameterType)) return false;
            }
            return true;
        }

        bool IsExtensionMethodMatches(Type ti, MethodInfo mi)
        {
            if (mi.Name != method) return false;

            ParameterInfo[] parameters = mi.GetParameters();
            // The extra leading parameter receives the component, so a method with 2 stored
            // arguments needs 3 parameters.
            if (arguments.Length + 1 != parameters.Length) return false;

            for (int i = 0; i < parameters.Length; ++i)
            {
                // The component must be of the first parameter's type or derive from it.
                if (i == 0) { if (!parameters[i].ParameterType.IsAssignableFrom(ti)) return false; }
                else
                {
                    // Offset by one because parameter 0 is the component.
                    if (arguments[i - 1].type != (int)MultiArgument.MultiTypeOf(parameters[i].ParameterType)) return false;
                }
            }
            return true;
        }

        MethodInfo GetMethodInfo()
        {
            Type[] types = new Type[arguments.Length];
            for (int i = 0; i < arguments.Length; ++i) types[i] = arguments[i].Type;

            // Tries an exact lookup first, using the Type that each argument category maps to.
            MethodInfo mi = component.GetType().GetMethod(method, types);

            if (mi == null)
            {
                // The fallback compares categories, so a BoxCollider parameter matches an argument
                // stored as Object, which the exact lookup asks for as UnityEngine.Object.
                MethodInfo[] imi = component.GetType().GetMethods();
                foreach (MethodInfo miInfo in imi)
                {
                    if (IsMethodMatches(miInfo)) { mi = miInfo; break; }
                }
            }

            return mi;
        }

        MethodInfo GetExtensionMethodInfo()
        {
            // Scans every type in the assembly holding MultiCallback on each call, with nothing
            // cached; the first match in GetTypes order wins.
            Type[] types = typeof(MultiCallback).Assembly.GetTypes();

            foreach (Type ts in types)
            {
                MethodInfo[] imi = ts.GetMethods();

                foreach (MethodInfo miInfo in imi)
                {
                    if (IsExtensionMethodMatches(component.GetType(), miInfo))
                    {
                        return miInfo;
                    }
                }
            }

            return null;
        }

        public void Invoke()
        {
            object[] args = new object[arguments.Length];
            // exargs has the component prepended for the extension-style call, where it is the
            // first argument.
            object[] exargs = new object[arguments.Length + 1];

            exargs[0] = component;
            for (int i = 0; i < arguments.Length; ++i) { args[i] = arguments[i].Object; exargs[i + 1] = arguments[i].Object; }

            MethodInfo mi = GetMethodInfo();

            if (mi != null)
            {
                // IEnumerator methods on a MonoBehaviour start as coroutines on that component;
                // anything else is invoked directly and its return value ignored.
                if (mi.ReturnType == typeof(IEnumerator) && component is MonoBehaviour)
                {
                    (component as MonoBehaviour).StartCoroutine((IEnumerator)mi.Invoke(component, args));
                }
                else
                {
                    mi.Invoke(component, args);
                }
            }
            else
            {
                // No matching method exists on the component's type; if there is no
                // extension-style match either, the call does nothing.
                MethodInfo emi = GetExtensionMethodInfo();

                if (emi != null)
                {
                    if (emi.ReturnType == typeof(IEnumerator) && component is MonoBehaviour)
                    {
                        (component as MonoBehaviour).StartCoroutine((IEnumerator)emi.Invoke(null, exargs));
                    }
                    else
                    {
                        // With a null target, the component travels as the first argument instead.
                        emi.Invoke(null, exargs);
                    }
                }
            }
        }

        public IEnumerator InvokeCoroutine()
        {
            object[] args = new object[arguments.Length];
            object[] exargs = new object[arguments.Length + 1];

            exargs[0] = component;
            for (int i = 0; i < arguments.Length; ++i) { args[i] = arguments[i].Object; exargs[i + 1] = arguments[i].Object; }

            MethodInfo mi = GetMethodInfo();

            if (mi != null)
            {
                if (mi.ReturnType == typeof(IEnumerator) && component is MonoBehaviour)
                {
                    // Yielding the started coroutine makes this step wait until the method's
                    // coroutine finishes.
                    yield return (component as MonoBehaviour).StartCoroutine((IEnumerator)mi.Invoke(component, args));
                }
                else
                {
                    mi.Invoke(component, args);
                }
            }
            else
            {
                MethodInfo emi = GetExtensionMethodInfo();

                if (emi != null)
                {
                    if (emi.ReturnType == typeof(IEnumerator))
                    {
                        // Unlike Invoke, an IEnumerator from a non-MonoBehaviour component runs
                        // here on the shared host.
                        MonoBehaviour behaviour = component is MonoBehaviour ? component as MonoBehaviour : MultiEventHost.Instance;
                        yield return behaviour.StartCoroutine((IEnumerator)emi.Invoke(null, exargs));
                    }
                    else
                    {
                        emi.Invoke(null, exargs);
                    }
                }
            }

            // Adds one frame after each callback, so sequential callbacks start at least a frame
            // apart.
            yield return null;
        }
    }

    [Serializable]
    public class MultiEvent
    {
        public List<MultiCallback> callbacks = new List<MultiCallback>();

        public void Invoke()
        {
            // A single waitForIt flag anywhere switches the whole event to sequential mode.
            bool waitForIt = false;
            foreach (MultiCallback callback in callbacks)
            {
                if (callback.waitForIt) waitForIt = true;
            }
            if (waitForIt)
            {
                // For example, with three callbacks and only the second flagged, all three run in
                // order and each is waited on, so the third starts only after the second's
                // coroutine, if it returns one, has finished.
                MultiEventHost.Instance.StartCoroutine(InvokeCoroutine());
            }
            else
            {
                foreach (MultiCallback callback in callbacks)
                {
                    // In immediate mode, callbacks run in list order within this frame, and any
                    // coroutines they start run alongside each other.
                    callback.Invoke();
                }
            }
        }

        IEnumerator InvokeCoroutine()
        {
            foreach (MultiCallback callback in callbacks)
            {
                yield return MultiEventHost.Instance.StartCoroutine(callback.InvokeCoroutine());
            }
        }
    }

    /// <summary>
    /// Helper component that hosts coroutines for MultiEvent and for callbacks whose component is
    /// not a MonoBehaviour.
    /// </summary>
    public class MultiEventHost : MonoBehaviour
    {
        static MultiEventHost instance;

        public static MultiEventHost Instance
        {
            get
            {
                // Unity's null check also treats a destroyed host as null, so a fresh GameObject
                // is created after the old one is destroyed, for example by a scene load.
                if (instance == null)
                {
                    GameObject go = new GameObject("MultiEventHost");
                    instance = go.AddComponent<MultiEventHost>();
                }

                return instance;
            }
        }
    }

    [RequireComponent(typeof(Button))]
    public class MultiButton : MonoBehaviour
    {
        [SerializeField] MultiEvent onClick;

        void Awake()
        {
            // Forwards each click of the required Button to the serialized MultiEvent.
            GetComponent<Button>().onClick.AddListener(() => { onClick.Invoke(); });
        }
    }

    /// <summary>
    /// RequireComponent makes Unity add an InputField alongside this component, so the lookup in
    /// Awake finds one.
    /// </summary>
    [RequireComponent(typeof(InputField))]
    public class MultiInputField : MonoBehaviour
    {
        [SerializeField] MultiEvent onEndEdit;
        [SerializeField] MultiEvent onValueChanged;

        void Awake()
        {
            InputField inputField = GetComponent<InputField>();
        }
    }

}
