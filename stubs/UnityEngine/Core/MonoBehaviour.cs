// Stand-in for UnityEngine.MonoBehaviour, written for this project.
// Lifecycle messages (Awake, OnEnable, Start, Update, ...) are found by name and sent by UnityStandIn.Host;
// coroutines and Invoke run on the Host's frame loop (see Coroutines.cs).
using System;
using System.Collections;
using System.Reflection;
using UnityStandIn;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_EnableCalled;
        internal bool m_Started;
        internal bool m_StartQueued;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Scheduler.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, value == null ? -1 : 1);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            if (!gameObject.activeInHierarchy)
            {
                return Scheduler.Start(this, null, methodName);
            }
            object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
            IEnumerator routine;
            try
            {
                routine = (IEnumerator)m.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            return Scheduler.Start(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) => Scheduler.Stop(this, routine);

        public void StopCoroutine(Coroutine routine) => Scheduler.Stop(this, routine);

        public void StopCoroutine(string methodName) => Scheduler.Stop(this, methodName);

        public void StopAllCoroutines() => Scheduler.StopAll(this);

        /// <summary>Calls the named method after time seconds of scaled time.</summary>
        public void Invoke(string methodName, float time) => Scheduler.AddInvoke(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            // A small nonzero rate such as 0.000001 only logs this error here and schedules
            // nothing, unlike Unity, which throws a UnityException with this message.
            if (repeatRate <= 0.00001f)
            {
                Debug.LogError("Invoke repeat rate has to be larger than 0.00001F");
                return;
            }
            Scheduler.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke() => Scheduler.CancelInvoke(this, null);

        public void CancelInvoke(string methodName) => Scheduler.CancelInvoke(this, methodName);

        public static void print(object message) => Debug.Log(message);
    }
}
