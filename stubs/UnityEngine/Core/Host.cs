// Host control class of the Unity stand-in (not a Unity API), written for this project: the frame loop,
// object registries, lifecycle messages (Awake/OnEnable/Start/OnDisable/OnDestroy...), deferred Destroy,
// scene registration and loading, quit/pause/focus. No game file imports UnityStandIn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UnityStandIn
{
    public static partial class Host
    {
        internal static readonly List<Transform> s_Roots = new List<Transform>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
        static readonly List<MonoBehaviour> s_PendingStarts = new List<MonoBehaviour>();
        static readonly List<KeyValuePair<UnityEngine.Object, double>> s_PendingDestroys = new List<KeyValuePair<UnityEngine.Object, double>>();
        static int s_SceneDepth;
        [ThreadStatic] internal static GameObject s_ConstructingFor;

        sealed class SceneEntry
        {
            internal int index;
            internal string name;
            internal Action build;
        }

        static readonly List<SceneEntry> s_Scenes = new List<SceneEntry>();
        static readonly List<KeyValuePair<SceneEntry, AsyncOperation>> s_PendingLoads = new List<KeyValuePair<SceneEntry, AsyncOperation>>();
        internal static string s_ActiveSceneName;
        internal static int s_ActiveSceneIndex = -1;

        /// <summary>Time advanced, before Starts and Update (input edge flags).</summary>
        internal static event Action FrameStarted;
        /// <summary>After FixedUpdate (physics trigger step).</summary>
        internal static event Action FixedStepped;
        /// <summary>After Update and coroutines, before LateUpdate (tweens, animations advance here).</summary>
        internal static event Action AfterUpdate;
        /// <summary>Raised by Reset after everything is cleared; libraries clear their static state.</summary>
        internal static event Action Resetting;
        /// <summary>Raised by Quit after OnApplicationQuit (PlayerPrefs save here).</summary>
        internal static event Action Quitting;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// While the application is paused (another screen, such as a full-screen ad, covers it) a step runs no frame:
        /// only the real-time clock advances and WhilePaused is raised.
        /// </summary>
        internal static bool s_Paused;
        internal static event Action<float> WhilePaused;

        // ================= frame loop =================

        /// <summary>Runs one frame of dt seconds (unscaled).</summary>
        public static void Step(float dt = 0.02f)
        {
            if (s_Paused)
            {
                Time.s_Realtime += dt;
                WhilePaused?.Invoke(dt);
                return;
            }
            Time.Advance(dt);
            Raise(FrameStarted);
            RunSceneLoads();
            RunStarts();
            // FixedUpdate runs exactly once per Step, whatever dt is. Unity runs it zero or more
            // times per frame to keep pace with Time.fixedDeltaTime.
            RunMessage("FixedUpdate");
            Raise(FixedStepped);
            RunMessage("Update");
            Scheduler.RunCoroutines();
            Scheduler.RunInvokes();
            Raise(AfterUpdate);
            RunMessage("LateUpdate");
            RunDestroys();
            Scheduler.RunEndOfFrame();
        }

        public static void RunFrames(int n, float dt = 0.02f)
        {
            for (int i = 0; i < n; i++)
            {
                Step(dt);
            }
        }

        /// <summary>Runs frames of dt until the given number of seconds has passed.</summary>
        public static void Run(float seconds, float dt = 0.02f)
        {
            int n = (int)Math.Ceiling(seconds / dt - 1e-4);
            RunFrames(Math.Max(n, 0), dt);
        }

        static void Raise(Action handlers)
        {
            if (handlers == null)
            {
                return;
            }
            foreach (Action a in handlers.GetInvocationList())
            {
                try
                {
                    a();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        static void RunStarts()
        {
            for (int round = 0; round < 100 && s_PendingStarts.Count > 0; round++)
            {
                MonoBehaviour[] list = s_PendingStarts.ToArray();
                s_PendingStarts.Clear();
                foreach (MonoBehaviour mb in list)
                {
                    mb.m_StartQueued = false;
                    if (mb.m_Destroyed || mb.m_Started || !mb.m_EnableCalled || IsDestroyQueued(mb))
                    {
                        continue;
                    }
                    mb.m_Started = true;
                    MethodInfo m = Messages.Find(mb.GetType(), "Start", 0);
                    if (m != null && Messages.Call(mb, m, null) is IEnumerator routine)
                    {
                        Scheduler.Start(mb, routine, null);
                    }
                }
            }
        }

        /// <summary>True when Destroy (without delay) was called on the behaviour or its GameObject or an ancestor: no Start then.</summary>
        static bool IsDestroyQueued(MonoBehaviour mb)
        {
            if (mb.m_DestroyQueued)
            {
                return true;
            }
            for (Transform t = mb.m_GameObject.m_Transform; !(t is null); t = t.m_Parent)
            {
                if (t.m_GameObject.m_DestroyQueued)
                {
                    return true;
                }
            }
            return false;
        }

        static void RunMessage(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_Started || !mb.m_EnableCalled)
                {
                    continue;
                }
                MethodInfo m = Messages.Find(mb.GetType(), message, 0);
                if (m != null)
                {
                    Messages.Call(mb, m, null);
                }
            }
        }

        // ================= scenes =================

        /// <summary>Objects built between BeginScene and EndScene get Awake/OnEnable only at EndScene.</summary>
        public static void BeginScene()
        {
            s_SceneDepth++;
        }

        /// <summary>Sends Awake and OnEnable to everything built since BeginScene (all of them before any Start).</summary>
        public static void EndScene()
        {
            if (s_SceneDepth == 0 || --s_SceneDepth > 0)
            {
                return;
            }
            foreach (Transform root in s_Roots.ToArray())
            {
                RefreshTree(root);
            }
        }

        /// <summary>Registers the builder that SceneManager.LoadScene runs for this build index or name.</summary>
        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            s_Scenes.RemoveAll(s => s.index == buildIndex || s.name == name);
            s_Scenes.Add(new SceneEntry { index = buildIndex, name = name, build = build });
        }

        internal static bool RequestSceneLoad(int index, string name, AsyncOperation op)
        {
            SceneEntry entry = s_Scenes.Find(s => name != null ? s.name == name : s.index == index);
            if (entry == null)
            {
                Debug.LogError("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been added to the build settings.");
                return false;
            }
            s_PendingLoads.Add(new KeyValuePair<SceneEntry, AsyncOperation>(entry, op));
            return true;
        }

        static void RunSceneLoads()
        {
            if (s_PendingLoads.Count == 0)
            {
                return;
            }
            foreach (KeyValuePair<SceneEntry, AsyncOperation> load in s_PendingLoads.ToArray())
            {
                if (load.Value != null && !load.Value.allowSceneActivation)
                {
                    load.Value.m_Progress = 0.9f;
                    continue;
                }
                s_PendingLoads.Remove(load);
                LoadSceneNow(load.Key);
                load.Value?.Complete();
            }
        }

        static void LoadSceneNow(SceneEntry scene)
        {
            foreach (Transform root in s_Roots.ToArray())
            {
                if (!root.m_GameObject.m_DontDestroyOnLoad)
                {
                    DestroyNow(root.m_GameObject, true);
                }
            }
            s_ActiveSceneName = scene.name;
            s_ActiveSceneIndex = scene.index;
            BeginScene();
            try
            {
                scene.build?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                EndScene();
            }
        }

        // ================= components and activation =================

        internal static void AddRoot(GameObject go) => s_Roots.Add(go.m_Transform);

        /// <summary>Creates a component of the type for go; the Component constructor already sees its GameObject.</summary>
        internal static Component CreateComponent(GameObject go, Type type)
        {
            GameObject previous = s_ConstructingFor;
            s_ConstructingFor = go;
            try
            {
                Component c = (Component)Activator.CreateInstance(type, true);
                c.m_GameObject = go;
                return c;
            }
            finally
            {
                s_ConstructingFor = previous;
            }
        }

        /// <summary>Adds a created component to its GameObject's list and the Update registry.</summary>
        internal static void Attach(GameObject go, Component c)
        {
            go.m_Components.Add(c);
            if (c is MonoBehaviour mb)
            {
                s_Behaviours.Add(mb);
            }
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go.m_Destroyed)
            {
                Debug.LogError("Cannot add a component to a destroyed GameObject.");
                return null;
            }
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return type.IsInstanceOfType(go.m_Transform) ? go.m_Transform : null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                // Only the first type of each RequireComponent attribute is added here. Unity also
                // adds the second and third types that the attribute can name.
                Type t = req.m_Type0;
                if (t != null && !t.IsAbstract && !typeof(Transform).IsAssignableFrom(t) && go.GetComponent(t) == null)
                {
                    AddComponent(go, t);
                }
            }
            Component c = CreateComponent(go, type);
            FieldSerializer.FillDefaults(c);
            Attach(go, c);
            if (c is MonoBehaviour mb && s_SceneDepth == 0 && go.activeInHierarchy)
            {
                RefreshOne(mb);
            }
            return c;
        }

        /// <summary>Brings the subtree's behaviours in line with the active state (Awake, OnEnable, OnDisable).</summary>
        internal static void RefreshHierarchy(GameObject go)
        {
            if (s_SceneDepth == 0 && !go.m_Destroyed)
            {
                RefreshTree(go.m_Transform);
            }
        }

        internal static void RefreshBehaviour(Behaviour b)
        {
            if (s_SceneDepth == 0 && b is MonoBehaviour mb && !mb.m_Destroyed && mb.m_GameObject != null)
            {
                RefreshOne(mb);
            }
        }

        static void RefreshTree(Transform t)
        {
            GameObject go = t.m_GameObject;
            if (go.m_Destroyed)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    RefreshOne(mb);
                }
            }
            foreach (Transform child in t.m_Children.ToArray())
            {
                if (ReferenceEquals(child.m_Parent, t))
                {
                    RefreshTree(child);
                }
            }
        }

        static void RefreshOne(MonoBehaviour mb)
        {
            if (mb.m_Destroyed)
            {
                return;
            }
            bool active = mb.m_GameObject.activeInHierarchy;
            if (active && !mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Messages.Send(mb, "Awake");
                if (mb.m_Destroyed)
                {
                    return;
                }
                active = mb.m_GameObject.activeInHierarchy;
            }
            bool wanted = active && mb.m_Enabled && mb.m_Awoken;
            if (wanted && !mb.m_EnableCalled)
            {
                mb.m_EnableCalled = true;
                if (!mb.m_Started && !mb.m_StartQueued)
                {
                    mb.m_StartQueued = true;
                    s_PendingStarts.Add(mb);
                }
                Messages.Send(mb, "OnEnable");
            }
            else if (!wanted && mb.m_EnableCalled)
            {
                mb.m_EnableCalled = false;
                Messages.Send(mb, "OnDisable");
            }
            if (!mb.m_GameObject.activeInHierarchy)
            {
                Scheduler.StopAll(mb);
            }
        }

        internal static void RegisterScriptableObject(ScriptableObject so)
        {
            s_ScriptableObjects.Add(so);
            Messages.Send(so, "Awake");
            Messages.Send(so, "OnEnable");
        }

        // ================= destroy =================

        internal static void QueueDestroy(UnityEngine.Object obj, float t)
        {
            if (obj is null || obj.m_Destroyed)
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
                return;
            }
            if (t <= 0f)
            {
                if (obj.m_DestroyQueued)
                {
                    return;
                }
                obj.m_DestroyQueued = true;
            }
            s_PendingDestroys.Add(new KeyValuePair<UnityEngine.Object, double>(obj, Time.s_Time + Math.Max(0f, t)));
        }

        static void RunDestroys()
        {
            for (int round = 0; round < 10 && s_PendingDestroys.Count > 0; round++)
            {
                List<UnityEngine.Object> due = new List<UnityEngine.Object>();
                s_PendingDestroys.RemoveAll(p =>
                {
                    if (p.Value <= Time.s_Time + Scheduler.TimeEpsilon)
                    {
                        due.Add(p.Key);
                        return true;
                    }
                    return false;
                });
                if (due.Count == 0)
                {
                    break;
                }
                foreach (UnityEngine.Object o in due)
                {
                    DestroyNow(o, false);
                }
            }
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
        }

        /// <summary>Destroys at once: OnDisable then OnDestroy, coroutines and invokes stopped, removed from the hierarchy.</summary>
        internal static void DestroyNow(UnityEngine.Object obj, bool purge)
        {
            if (obj is null || obj.m_Destroyed)
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    Debug.LogError("Can't destroy Transform component of '" + t.name + "'.");
                    return;
                case Component c:
                    DestroyComponent(c);
                    break;
                case ScriptableObject so:
                    Messages.Send(so, "OnDisable");
                    Messages.Send(so, "OnDestroy");
                    so.m_Destroyed = true;
                    s_ScriptableObjects.Remove(so);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
            if (purge)
            {
                s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
            }
        }

        static void CollectTree(Transform t, List<GameObject> list)
        {
            list.Add(t.m_GameObject);
            foreach (Transform child in t.m_Children)
            {
                CollectTree(child, list);
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            List<GameObject> all = new List<GameObject>();
            CollectTree(go.m_Transform, all);
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.m_EnableCalled && !mb.m_Destroyed)
                    {
                        mb.m_EnableCalled = false;
                        Messages.Send(mb, "OnDisable");
                    }
                }
            }
            foreach (GameObject g in all)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed)
                    {
                        Messages.Send(mb, "OnDestroy");
                    }
                }
            }
            go.m_Transform.SiblingList().Remove(go.m_Transform);
            foreach (GameObject g in all)
            {
                MarkDestroyed(g);
            }
        }

        static void MarkDestroyed(GameObject g)
        {
            g.m_Destroyed = true;
            foreach (Component c in g.m_Components)
            {
                c.m_Destroyed = true;
                if (c is MonoBehaviour mb)
                {
                    mb.m_EnableCalled = false;
                    Scheduler.ForgetOwner(mb);
                }
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.m_EnableCalled)
                {
                    mb.m_EnableCalled = false;
                    Messages.Send(mb, "OnDisable");
                }
                if (mb.m_Awoken)
                {
                    Messages.Send(mb, "OnDestroy");
                }
                Scheduler.ForgetOwner(mb);
            }
            c.m_GameObject?.m_Components.Remove(c);
            c.m_Destroyed = true;
        }

        // ================= find and messages =================

        /// <summary>Live objects of the type: components and GameObjects of active objects (all when includeInactive), and ScriptableObjects.</summary>
        internal static IEnumerable<UnityEngine.Object> EnumerateLiveObjects(Type type, bool includeInactive)
        {
            List<UnityEngine.Object> result = new List<UnityEngine.Object>();
            foreach (Transform root in s_Roots.ToArray())
            {
                CollectObjects(root, type, includeInactive, result);
            }
            foreach (ScriptableObject so in s_ScriptableObjects)
            {
                if (!so.m_Destroyed && type.IsInstanceOfType(so))
                {
                    result.Add(so);
                }
            }
            return result;
        }

        static void CollectObjects(Transform t, Type type, bool includeInactive, List<UnityEngine.Object> result)
        {
            GameObject go = t.m_GameObject;
            if (go.m_Destroyed || (!includeInactive && !go.m_ActiveSelf))
            {
                return;
            }
            if (type.IsInstanceOfType(go))
            {
                result.Add(go);
            }
            go.CollectComponents(type, result);
            foreach (Transform child in t.m_Children)
            {
                CollectObjects(child, type, includeInactive, result);
            }
        }

        internal static GameObject FindGameObject(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (name.IndexOf('/') < 0)
            {
                foreach (UnityEngine.Object o in EnumerateLiveObjects(typeof(GameObject), false))
                {
                    if (o.m_Name == name)
                    {
                        return (GameObject)o;
                    }
                }
                return null;
            }
            bool rooted = name[0] == '/';
            string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
            IEnumerable<UnityEngine.Object> candidates = rooted ? RootObjects() : EnumerateLiveObjects(typeof(GameObject), false);
            foreach (UnityEngine.Object o in candidates)
            {
                GameObject g = (GameObject)o;
                if (g.m_Name != parts[0] || !g.activeInHierarchy)
                {
                    continue;
                }
                Transform found = parts.Length > 1 ? g.m_Transform.Find(parts[1]) : g.m_Transform;
                if (found != null && found.m_GameObject.activeInHierarchy)
                {
                    return found.m_GameObject;
                }
            }
            return null;
        }

        static IEnumerable<UnityEngine.Object> RootObjects()
        {
            foreach (Transform t in s_Roots.ToArray())
            {
                yield return t.m_GameObject;
            }
        }

        internal static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (UnityEngine.Object o in EnumerateLiveObjects(typeof(GameObject), false))
            {
                if (((GameObject)o).tag == tag)
                {
                    return (GameObject)o;
                }
            }
            return null;
        }

        /// <summary>Calls the named method on every MonoBehaviour of the GameObject (private methods too).</summary>
        internal static bool SendMessage(GameObject go, string methodName, object value, bool hasValue, SendMessageOptions options)
        {
            bool found = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed)
                {
                    continue;
                }
                Type t = mb.GetType();
                MethodInfo m = hasValue
                    ? Messages.Find(t, methodName, 1) ?? Messages.Find(t, methodName, 0)
                    : Messages.Find(t, methodName, 0) ?? Messages.Find(t, methodName, 1);
                if (m == null)
                {
                    continue;
                }
                found = true;
                Messages.Call(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            if (!found && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
            return found;
        }

        // ================= application =================

        /// <summary>OnApplicationQuit to every behaviour, the Quitting event, then OnDisable/OnDestroy of everything.</summary>
        public static void Quit()
        {
            SendToAll("OnApplicationQuit", null);
            Raise(Quitting);
            foreach (Transform root in s_Roots.ToArray())
            {
                DestroyNow(root.m_GameObject, false);
            }
            foreach (ScriptableObject so in s_ScriptableObjects.ToArray())
            {
                DestroyNow(so, false);
            }
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
        }

        public static void SendApplicationPause(bool paused) => SendToAll("OnApplicationPause", paused);

        public static void SendApplicationFocus(bool focused) => SendToAll("OnApplicationFocus", focused);

        static void SendToAll(string message, object arg)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_Awoken || !mb.m_GameObject.activeInHierarchy)
                {
                    continue;
                }
                MethodInfo m = Messages.Find(mb.GetType(), message, arg == null ? 0 : 1);
                if (m != null)
                {
                    Messages.Call(mb, m, arg == null ? null : new[] { arg });
                }
            }
        }

        /// <summary>Destroys every object at once (no messages), clears the registries and the log, Time back to 0.</summary>
        public static void Reset()
        {
            foreach (Transform root in s_Roots.ToArray())
            {
                List<GameObject> all = new List<GameObject>();
                CollectTree(root, all);
                foreach (GameObject g in all)
                {
                    MarkDestroyed(g);
                }
            }
            foreach (ScriptableObject so in s_ScriptableObjects)
            {
                so.m_Destroyed = true;
            }
            s_Roots.Clear();
            s_Behaviours.Clear();
            s_ScriptableObjects.Clear();
            s_PendingStarts.Clear();
            s_PendingDestroys.Clear();
            s_PendingLoads.Clear();
            s_Scenes.Clear();
            Scheduler.Clear();
            s_SceneDepth = 0;
            s_ActiveSceneName = null;
            s_ActiveSceneIndex = -1;
            QuitRequested = false;
            s_Paused = false;
            Time.ResetClock();
            LogMessages.Clear();
            Raise(Resetting);
        }
    }

    /// <summary>Finds message methods by name (private too; the most-derived declaration wins) and calls them.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>argCount -1 accepts 0 or 1 parameters (0 preferred).</summary>
        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (s_Cache.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                MethodInfo any = null;
                foreach (MethodInfo m in t.GetMethods(flags))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    int n = m.GetParameters().Length;
                    if (n == argCount)
                    {
                        found = m;
                        break;
                    }
                    if (argCount < 0 && n <= 1 && (any == null || n == 0))
                    {
                        any = m;
                    }
                }
                found = found ?? any;
            }
            s_Cache[key] = found;
            return found;
        }

        internal static void Send(UnityEngine.Object target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, 0);
            if (m != null)
            {
                Call(target, m, null);
            }
        }

        /// <summary>Invokes the method; an exception is logged with Debug.LogException, not thrown.</summary>
        internal static object Call(object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }
    }
}
