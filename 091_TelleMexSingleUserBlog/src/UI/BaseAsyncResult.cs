/*
 * Base IAsyncResult whose subclasses supply the work in DoWork, while other code in the assembly
 * fills the internal fields for the callback, state, wait handle and running thread. Complete
 * marks the operation done, signals the wait handle and invokes the callback, and Cancel aborts
 * the recorded thread if the work has not completed.
 */
using System;
using System.Threading;


namespace TelleMex.SingleUserBlog.UI
{
    public abstract class BaseAsyncResult : IAsyncResult
    {
        protected BaseAsyncResult()
        {
        }

        #region Private variables.
        internal AsyncCallback callback = null;
        internal object asyncState = null;
        internal bool completedSynchronously = false;
        internal bool complete = false;
        internal ManualResetEvent waitHandle = null;
        internal Thread currentThread = null;
        internal bool cancelled = false;
        #endregion

        #region Abstract operation.
        /// <summary>
        /// Perform the actual operation.
        /// </summary>
        public abstract void DoWork();
        #endregion

        #region IAsyncResult Members
        public object AsyncState
        {
            get
            {
                return asyncState;
            }
        }

        public bool CompletedSynchronously
        {
            get
            {
                return completedSynchronously;
            }
        }

        public bool IsCompleted
        {
            get
            {
                return complete;
            }
        }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                return waitHandle;
            }
        }

        /// <summary>
        /// Returns false once complete; otherwise it returns true whether or not a thread was
        /// recorded, and cancelled is set only when a thread is aborted.
        /// </summary>
        public bool Cancel()
        {
            if (complete)
            {
                return false; // Task has already completed.
            }
            else
            {
                if (currentThread != null)
                {
                    cancelled = true;
                    currentThread.Abort();
                }

                return true;
            }
        }
        #endregion

        /// <summary>
        /// Its body runs once, since later calls see IsCompleted and do nothing; waitHandle must be
        /// assigned before the first call.
        /// </summary>
        internal void Complete()
        {
            if (!IsCompleted)
            {
                complete = true;
                waitHandle.Set();

                if (callback != null)
                {
                    callback(this);
                }
            }
        }
    }
}
