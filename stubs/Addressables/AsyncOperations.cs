// Stand-in for UnityEngine.ResourceManagement.AsyncOperations (Addressables package), written for this project:
// AsyncOperationHandle, AsyncOperationHandle<T>, AsyncOperationStatus and DownloadStatus.
// An operation finishes on the stand-in frame loop (the next Host.AfterUpdate), never at once. A handle is an
// IEnumerator (yield return it from a coroutine), its Task can be awaited, and Completed handlers added after the
// end are still called (at once).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityStandIn;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }

    public struct DownloadStatus
    {
        public long TotalBytes;
        public long DownloadedBytes;
        public bool IsDone;

        public float Percent => TotalBytes > 0 ? (float)DownloadedBytes / TotalBytes : (IsDone ? 1f : 0f);
    }

    internal abstract class AsyncOp
    {
        static readonly List<AsyncOp> s_Pending = new List<AsyncOp>();

        internal AsyncOperationStatus status;
        internal bool done;
        internal bool valid = true;
        internal Exception exception;

        static AsyncOp()
        {
            Host.AfterUpdate += FinishPending;
            Host.Resetting += s_Pending.Clear;
        }

        protected AsyncOp()
        {
            s_Pending.Add(this);
        }

        internal abstract object ResultObject { get; }

        internal abstract void Finish();

        static void FinishPending()
        {
            AsyncOp[] due = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (AsyncOp op in due)
            {
                op.Finish();
            }
        }
    }

    internal sealed class AsyncOp<T> : AsyncOp
    {
        readonly Func<T> m_Work;
        TaskCompletionSource<T> m_Task;
        internal T result;
        internal Action<AsyncOperationHandle<T>> completed;

        internal AsyncOp(Func<T> work)
        {
            m_Work = work;
        }

        internal override object ResultObject => result;

        internal Task<T> Task
        {
            get
            {
                if (m_Task == null)
                {
                    m_Task = new TaskCompletionSource<T>();
                    if (done)
                    {
                        m_Task.SetResult(result);
                    }
                }
                return m_Task.Task;
            }
        }

        internal override void Finish()
        {
            try
            {
                result = m_Work();
                status = AsyncOperationStatus.Succeeded;
            }
            catch (Exception e)
            {
                exception = e;
                status = AsyncOperationStatus.Failed;
                Debug.LogException(e);
            }
            done = true;
            Action<AsyncOperationHandle<T>> handlers = completed;
            completed = null;
            if (handlers != null)
            {
                foreach (Delegate handler in handlers.GetInvocationList())
                {
                    Call((Action<AsyncOperationHandle<T>>)handler);
                }
            }
            m_Task?.TrySetResult(result);
        }

        internal void Call(Action<AsyncOperationHandle<T>> handler)
        {
            try
            {
                handler(new AsyncOperationHandle<T>(this));
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator
    {
        internal readonly AsyncOp<TObject> m_Op;

        internal AsyncOperationHandle(AsyncOp<TObject> op)
        {
            m_Op = op;
        }

        public AsyncOperationStatus Status => m_Op?.status ?? AsyncOperationStatus.None;

        public TObject Result => m_Op != null ? m_Op.result : default;

        public bool IsDone => !IsValid() || m_Op.done;

        /// <summary>
        /// In this stub progress jumps from 0 to 1 when the operation finishes, unlike
        /// Addressables, which reports the fraction of the work done while it runs.
        /// </summary>
        public float PercentComplete => IsDone ? 1f : 0f;

        public Exception OperationException => m_Op?.exception;

        public Task<TObject> Task => m_Op.Task;

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                if (m_Op.done)
                {
                    m_Op.Call(value);
                }
                else
                {
                    m_Op.completed += value;
                }
            }
            remove => m_Op.completed -= value;
        }

        public bool IsValid() => m_Op != null && m_Op.valid;

        /// <summary>
        /// In this stub the status carries only IsDone, with TotalBytes and DownloadedBytes left at
        /// 0, so Percent reads 0 or 1; Addressables fills in the byte counts of the download.
        /// </summary>
        public DownloadStatus GetDownloadStatus() => new DownloadStatus { IsDone = IsDone };

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle) => new AsyncOperationHandle(handle.m_Op);

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext() => !IsDone;

        void IEnumerator.Reset()
        {
        }
    }

    public struct AsyncOperationHandle : IEnumerator
    {
        internal readonly AsyncOp m_Op;

        internal AsyncOperationHandle(AsyncOp op)
        {
            m_Op = op;
        }

        public AsyncOperationStatus Status => m_Op?.status ?? AsyncOperationStatus.None;

        public object Result => m_Op?.ResultObject;

        public bool IsDone => !IsValid() || m_Op.done;

        /// <summary>
        /// As in the typed handle, progress here is only 0 or 1.
        /// </summary>
        public float PercentComplete => IsDone ? 1f : 0f;

        public Exception OperationException => m_Op?.exception;

        public bool IsValid() => m_Op != null && m_Op.valid;

        /// <summary>
        /// Byte counts stay 0 here, as in the typed handle.
        /// </summary>
        public DownloadStatus GetDownloadStatus() => new DownloadStatus { IsDone = IsDone };

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext() => !IsDone;

        void IEnumerator.Reset()
        {
        }
    }
}
