// Stand-in for UnityEngine's coroutine types (Coroutine, YieldInstruction, WaitForSeconds, WaitForSecondsRealtime,
// WaitForEndOfFrame, WaitUntil, WaitWhile, CustomYieldInstruction, AsyncOperation), written for this project,
// plus the scheduler that runs coroutines and Invoke calls on UnityStandIn.Host's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>Handle of a running coroutine; yielding it waits until it finishes.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Finished;
        internal bool m_Running;
        // What the coroutine waits for: 0 next frame, 1 scaled seconds, 2 end of frame, 3 another coroutine, 4 async operation.
        internal int m_WaitKind;
        internal double m_ResumeTime;
        internal int m_YieldFrame;
        internal Coroutine m_WaitingOn;
        internal AsyncOperation m_WaitingOp;
        internal readonly List<Coroutine> m_Waiters = new List<Coroutine>();

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A yieldable that keeps the coroutine waiting while keepWaiting is true (checked once a frame).</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting => m_Predicate();
    }

    /// <summary>Waits in unscaled time (Time.realtimeSinceStartup).</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_WaitTime;
        double m_WaitUntil = -1;

        public WaitForSecondsRealtime(float time)
        {
            m_WaitTime = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0)
                {
                    m_WaitUntil = Time.s_Realtime + m_WaitTime;
                }
                // Waiting ends once real time is within TimeEpsilon of the target, whereas Unity
                // waits until real time reaches it: a 1 s wait begun at 2.0 sets the target to 3.0
                // and ends here at 2.99999.
                bool wait = Time.s_Realtime + UnityStandIn.Scheduler.TimeEpsilon < m_WaitUntil;
                if (!wait)
                {
                    m_WaitUntil = -1;
                }
                return wait;
            }
        }

        public override void Reset() => m_WaitUntil = -1;
    }

    /// <summary>An operation that finishes later (scene loads); yielding it waits until isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;
        Action<AsyncOperation> m_Completed;

        public bool isDone => m_IsDone;

        public float progress => m_Progress;

        /// <summary>
        /// Nothing in this file reads this value, so false holds nothing back here, whereas in
        /// Unity false keeps a scene load at progress 0.9 until it is set back to true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;

        /// <summary>Raised when the operation finishes; a handler added after that is called at once.</summary>
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_IsDone)
                {
                    value?.Invoke(this);
                }
                else
                {
                    m_Completed += value;
                }
            }
            remove => m_Completed -= value;
        }

        /// <summary>Finishes the operation: isDone, progress 1, then the completed event.</summary>
        internal void Complete()
        {
            if (m_IsDone)
            {
                return;
            }
            m_IsDone = true;
            m_Progress = 1f;
            Action<AsyncOperation> handler = m_Completed;
            m_Completed = null;
            try
            {
                handler?.Invoke(this);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}

namespace UnityStandIn
{
    /// <summary>Runs coroutines and Invoke/InvokeRepeating calls for the frame loop.</summary>
    internal static class Scheduler
    {
        internal const double TimeEpsilon = 1e-5;
        const int MaxStepsPerResume = 100000;

        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static List<Coroutine> s_EndOfFrame = new List<Coroutine>();
        static readonly List<InvokeCall> s_Invokes = new List<InvokeCall>();

        sealed class InvokeCall
        {
            internal MonoBehaviour owner;
            internal string methodName;
            internal MethodInfo method;
            internal double fireTime;
            internal float repeatRate;
            internal bool cancelled;
        }

        internal static void Clear()
        {
            s_Coroutines.Clear();
            s_EndOfFrame.Clear();
            s_Invokes.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner is null ? "" : owner.name) + "' is inactive!");
                return null;
            }
            if (routine == null)
            {
                Debug.LogError("Coroutine couldn't be started: the routine is null.");
                return null;
            }
            Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Resume(c);
            return c;
        }

        /// <summary>Runs the coroutine until it waits for something or ends.</summary>
        static void Resume(Coroutine c)
        {
            if (c.m_Finished || c.m_Running)
            {
                return;
            }
            c.m_Running = true;
            int steps = 0;
            try
            {
                while (true)
                {
                    if (c.m_Finished)
                    {
                        return;
                    }
                    if (++steps > MaxStepsPerResume)
                    {
                        Debug.LogError("Coroutine of '" + c.m_Owner.name + "' resumed too often in one frame; it waits for the next frame.");
                        Wait(c, 0);
                        return;
                    }
                    IEnumerator top = c.m_Stack.Peek();
                    bool more;
                    try
                    {
                        more = top.MoveNext();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        Finish(c);
                        return;
                    }
                    if (c.m_Finished)
                    {
                        return;
                    }
                    if (!more)
                    {
                        c.m_Stack.Pop();
                        if (c.m_Stack.Count == 0)
                        {
                            Finish(c);
                            return;
                        }
                        continue;
                    }
                    object y = top.Current;
                    switch (y)
                    {
                        case null:
                            Wait(c, 0);
                            return;
                        case WaitForSeconds w:
                            Wait(c, 1);
                            c.m_ResumeTime = Time.s_Time + w.m_Seconds;
                            return;
                        case WaitForEndOfFrame _:
                            Wait(c, 2);
                            s_EndOfFrame.Add(c);
                            return;
                        case Coroutine inner:
                            if (inner.m_Finished)
                            {
                                continue;
                            }
                            Wait(c, 3);
                            c.m_WaitingOn = inner;
                            inner.m_Waiters.Add(c);
                            return;
                        case AsyncOperation op:
                            Wait(c, 4);
                            c.m_WaitingOp = op;
                            return;
                        case IEnumerator nested:
                            c.m_Stack.Push(nested);
                            continue;
                        default:
                            Wait(c, 0);
                            return;
                    }
                }
            }
            finally
            {
                c.m_Running = false;
            }
        }

        static void Wait(Coroutine c, int kind)
        {
            c.m_WaitKind = kind;
            c.m_YieldFrame = Time.frameCount;
            c.m_WaitingOn = null;
            c.m_WaitingOp = null;
        }

        static void Finish(Coroutine c)
        {
            if (c.m_Finished)
            {
                return;
            }
            c.m_Finished = true;
            s_Coroutines.Remove(c);
            Coroutine[] waiters = c.m_Waiters.ToArray();
            c.m_Waiters.Clear();
            foreach (Coroutine w in waiters)
            {
                if (!w.m_Finished && w.m_WaitingOn == c)
                {
                    w.m_WaitingOn = null;
                    Resume(w);
                }
            }
        }

        /// <summary>Stops without resuming anything that waits for it.</summary>
        static void Kill(Coroutine c)
        {
            c.m_Finished = true;
            c.m_Waiters.Clear();
            s_Coroutines.Remove(c);
        }

        internal static void Stop(MonoBehaviour owner, Coroutine c)
        {
            if (c != null && ReferenceEquals(c.m_Owner, owner))
            {
                Kill(c);
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (ReferenceEquals(c.m_Owner, owner) && ReferenceEquals(c.m_Routine, routine))
                {
                    Kill(c);
                }
            }
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (ReferenceEquals(c.m_Owner, owner) && c.m_MethodName == methodName)
                {
                    Kill(c);
                }
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            if (s_Coroutines.Count == 0)
            {
                return;
            }
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (ReferenceEquals(c.m_Owner, owner))
                {
                    Kill(c);
                }
            }
        }

        /// <summary>Resumes every coroutine whose wait (null, seconds, nested enumerator, async operation) is over.</summary>
        internal static void RunCoroutines()
        {
            int frame = Time.frameCount;
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Finished || c.m_YieldFrame >= frame)
                {
                    continue;
                }
                switch (c.m_WaitKind)
                {
                    case 0:
                        Resume(c);
                        break;
                    case 1:
                        if (Time.s_Time + TimeEpsilon >= c.m_ResumeTime)
                        {
                            Resume(c);
                        }
                        break;
                    case 4:
                        if (c.m_WaitingOp == null || c.m_WaitingOp.isDone)
                        {
                            Resume(c);
                        }
                        break;
                }
            }
        }

        internal static void RunEndOfFrame()
        {
            List<Coroutine> list = s_EndOfFrame;
            s_EndOfFrame = new List<Coroutine>();
            foreach (Coroutine c in list)
            {
                if (!c.m_Finished && c.m_WaitKind == 2)
                {
                    Resume(c);
                }
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time, float repeatRate)
        {
            MethodInfo m = Messages.Find(owner.GetType(), methodName, 0);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            s_Invokes.Add(new InvokeCall
            {
                owner = owner,
                methodName = methodName,
                method = m,
                fireTime = Time.s_Time + Math.Max(0f, time),
                repeatRate = repeatRate
            });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string methodName)
        {
            foreach (InvokeCall call in s_Invokes)
            {
                if (ReferenceEquals(call.owner, owner) && (methodName == null || call.methodName == methodName))
                {
                    call.cancelled = true;
                }
            }
            s_Invokes.RemoveAll(call => call.cancelled);
        }

        /// <summary>Calls every Invoke whose time has come (at most once per frame for a repeating one).</summary>
        internal static void RunInvokes()
        {
            foreach (InvokeCall call in s_Invokes.ToArray())
            {
                if (call.cancelled)
                {
                    continue;
                }
                if (call.owner.m_Destroyed)
                {
                    call.cancelled = true;
                    continue;
                }
                if (Time.s_Time + TimeEpsilon < call.fireTime)
                {
                    continue;
                }
                if (call.repeatRate > 0f)
                {
                    call.fireTime += call.repeatRate;
                }
                else
                {
                    call.cancelled = true;
                }
                Messages.Call(call.owner, call.method, null);
            }
            s_Invokes.RemoveAll(call => call.cancelled);
        }

        internal static void ForgetOwner(MonoBehaviour owner)
        {
            StopAll(owner);
            CancelInvoke(owner, null);
        }
    }
}
