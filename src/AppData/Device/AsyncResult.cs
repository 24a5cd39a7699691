/*
 * Holds the completion state that the task classes share and exposes it through IAsyncResult. The
 * wait event is created lazily under invokeSyncObject. If isCompleted was already set, the event
 * is created signalled. Derived classes set isCompleted and signal resetEvent under that same
 * lock. Dispose closes the event and clears the field, so a later get creates a fresh one.
 */
using System;
using System.Threading;

namespace ZALRELIN.AppData.Device
{
    public class AsyncResult : IAsyncResult, IDisposable
    {
        internal ManualResetEvent resetEvent;
        internal bool isCompleted;
        internal object invokeSyncObject = new object();

        protected bool synchronous;
        protected object userState;

        public AsyncResult()
        {

        }
        /// <summary>
        /// In this class Dispose(false) releases nothing, so only an explicit Dispose() closes the
        /// event.
        /// </summary>
        ~AsyncResult()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.resetEvent != null)
                {
                    this.resetEvent.Close();
                    this.resetEvent = null;
                }
            }
        }

        WaitHandle IAsyncResult.AsyncWaitHandle
        {
            get { return AsyncWaitHandle; }
        }

        public EventWaitHandle AsyncWaitHandle
        {
            get
            {
                if (this.resetEvent == null)
                {
                    // The second null check inside the lock stops two racing threads from each
                    // creating an event.
                    lock (invokeSyncObject)
                    {
                        if (resetEvent == null)
                        {
                            resetEvent = new ManualResetEvent(false);
                            // Without this, a handle requested after completion would stay
                            // unsignalled, and a wait on it would block until its timeout.
                            if (this.isCompleted)
                            {
                                this.resetEvent.Set();
                            }
                        }
                    }
                }
                return this.resetEvent;
            }
        }

        public bool CompletedSynchronously
        {
            // True only when the task has finished and was also run with synchronous set.
            get { return this.isCompleted && this.synchronous; }
        }

        public bool Synchronous
        {
            get { return this.synchronous; }
        }

        public bool IsCompleted
        {
            get { return this.isCompleted; }
        }

        public object AsyncState
        {
            get { return this.userState; }
        }


        public object UserState
        {
            get { return userState; }
        }

        public object SyncRoot
        {
            get { return invokeSyncObject; }
        }
    }
}
