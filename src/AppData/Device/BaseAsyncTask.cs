/*
 * Keeps a task's success, cancel, error and progress state and turns it into a single completion.
 * Complete sets isCompleted under invokeSyncObject and runs OnCompleted only for the caller that
 * first set it. It then signals the wait event, so completion handlers run before waiters on the
 * event are released. OnCompleted calls the single completed handler and then every handler added
 * through AddCompleteEvent. Cancel, DoComplete and FireCompleted each lead to Complete, and
 * WaitDone blocks on the wait handle before reporting IsSuccessCompleted.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.ComponentModel;

namespace ZALRELIN.AppData.Device
{
    public class BaseAsyncTask : AsyncResult, IAsyncTask2
    {
        /// <summary>
        /// Lifecycle order: None before Start, Waiting once queued, Working during the work,
        /// Completed while completion runs, then End.
        /// </summary>
        protected enum AsyncTaskState : int
        {
            None,
            Waiting,
            Working,
            Completed,
            End
        }
        protected bool isCancelled;
        private int lastPercent;
        /// <summary>
        /// Starts true, so a task with no work succeeds unless something clears the flag.
        /// </summary>
        protected bool isSuccess = true;

        internal int errorCode;
        internal string errorText;
        internal Exception error;

        internal SyncCompletedHandler completed;

        private object syncObject;

        /// <summary>
        /// Handlers are keyed by delegate, each with the user state that is passed back to it. A
        /// handler added twice keeps its first state.
        /// </summary>
        private Dictionary<SyncCompletedHandler, object> completedCallbacks = new Dictionary<SyncCompletedHandler, object>();
        protected AsyncTaskState taskState;

        public BaseAsyncTask()
        {

        }

        public BaseAsyncTask(SyncCompletedHandler completed, object userState)
        {
            this.completed = completed;
            this.userState = userState;
        }


        /// <summary>
        /// Disposing an unfinished task cancels it first, so its waiters and handlers are released
        /// before the event is closed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !IsCompleted)
            {
                Cancel();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Ignored once the task has completed or been cancelled. Running asynchronous work is not
        /// completed here: its worker finishes, and DoComplete records it as cancelled. An
        /// unstarted or synchronous task completes at once.
        /// </summary>
        public virtual void Cancel()
        {
            if (!IsCompleted && !isCancelled)
            {
                isCancelled = true;
                isSuccess = false;
                OnCanceling(EventArgs.Empty);
                if (synchronous || taskState == AsyncTaskState.None)
                {
                    Complete();
                }
            }
        }

        #region WaitDone
        /// <summary>
        /// Waits up to the timeout but returns early on completion or cancellation. Longer waits
        /// are split into 500 millisecond slices so IsCancelled is checked between them. The
        /// subtraction of TickCount values still gives the elapsed time across wrap-around.
        /// </summary>
        public void Sleep(int millisecondsTimeout)
        {
            if (millisecondsTimeout <= 500)
            {
                WaitDoneInternal(millisecondsTimeout);
            }
            else
            {
                int ticks = Environment.TickCount;
                while (!IsCancelled && !IsCompleted)
                {
                    if (Environment.TickCount - ticks >= millisecondsTimeout)
                    {
                        break;
                    }
                    WaitDoneInternal(500);
                }
            }
        }

        public bool WaitDone()
        {
            return WaitDone(Timeout.Infinite);
        }

        public virtual bool WaitDone(int millisecondsTimeout)
        {
            OnWaiting(EventArgs.Empty);
            return WaitDoneInternal(millisecondsTimeout);
        }

        public object WaitResult(int millisecondsTimeout)
        {
            if (WaitDone(millisecondsTimeout))
            {
                return Result;
            } return null;
        }

        /// <summary>
        /// The handle is fetched under the lock only while the task is pending, so a finished or
        /// cancelled task returns at once without creating an event. The result of the wait itself
        /// is ignored. The return value reflects the state afterwards, which is false after a
        /// timeout.
        /// </summary>
        private bool WaitDoneInternal(int millisecondsTimeout)
        {
            WaitHandle handle = null;
            lock (invokeSyncObject)
            {
                if (!IsCompleted && !IsCancelled)
                {
                    handle = this.AsyncWaitHandle;
                }
            }
            if (handle != null)
            {
                handle.WaitOne(millisecondsTimeout, false);
            }
            return IsSuccessCompleted;
        }
        #endregion

        #region Event
        protected virtual void OnCanceling(EventArgs e)
        {
            if (this.Canceling != null)
            {
                Canceling(this, e);
            }
        }

        public void ReportProgress(ProgressChangedEventArgs e)
        {
            OnProgress(e);
        }

        public void OnProgress(int percent)
        {
            OnProgress(percent, userState);
        }

        /// <summary>
        /// A handler can set Cancel on these arguments to cancel the task from inside a progress
        /// report.
        /// </summary>
        public void OnProgress(int percent, object userState)
        {
            CancelableProgressChangedEventArgs e = new CancelableProgressChangedEventArgs(percent, userState);
            OnProgress(e);
            if (e.Cancel)
            {
                Cancel();
            }
        }

        protected virtual void OnProgress(ProgressChangedEventArgs e)
        {
            // Stored before the handlers run, so LastPercent already holds the new value inside
            // them.
            lastPercent = e.ProgressPercentage;
            if (this.ProgressChanged != null)
            {
                this.ProgressChanged(this, e);
            }
        }

        protected virtual void OnCompleted(SyncCompletedEventArgs e)
        {
            if (this.completed != null)
            {
                this.completed(this, e);
            }
            this.FireCompletedCallbacks();
        }

        protected virtual void OnWaiting(EventArgs e)
        {
            if (this.Waiting != null)
            {
                Waiting(this, e);
            }
        }
        #endregion

        #region Complete

        public void FireCompleted(bool isSuccess)
        {
            this.DoComplete(isSuccess);
        }

        public void FireCompleted(Exception exception)
        {
            this.DoComplete(false, exception);
        }

        /// <summary>
        /// Takes its outcome from the arguments and is ignored once the task has completed.
        /// </summary>
        public void FireCompleted(SyncCompletedEventArgs e)
        {
            if (!this.IsCompleted)
            {
                this.SyncResult = e.Result;
                this.error = e.Error;
                this.errorCode = e.ErrorCode;
                this.errorText = e.ErrorText;
                Complete();
            }
        }

        protected void DoComplete(bool isSucceed)
        {
            // A worker that finishes after Cancel still completes as cancelled, not as a success.
            this.isSuccess = isSucceed && !isCancelled;
            Complete();
        }

        protected void DoComplete(bool isSucceed, Exception exception)
        {
            this.isSuccess = isSucceed && !isCancelled;
            if (exception != null)
            {
                this.ErrorText = exception.Message;
            }
            this.error = exception;
            Complete();
        }

        protected void Complete(SyncCompletedEventArgs e)
        {
            // The flag is switched under the lock while OnCompleted runs outside it. The event is
            // set on every call, not only the first.
            bool wasCompleted;
            lock (invokeSyncObject)
            {
                wasCompleted = this.IsCompleted;
                this.isCompleted = true;
            }
            if (!wasCompleted)
            {
                OnCompleted(e);
            }
            lock (invokeSyncObject)
            {
                if (resetEvent != null)
                {
                    resetEvent.Set();
                }
            }
        }

        protected void Complete()
        {
            Complete(GetCompltedEventArgs(this.isSuccess));
        }

        public SyncCompletedEventArgs GetCompltedEventArgs()
        {
            return GetCompltedEventArgs(this.SyncResult);
        }

        /// <summary>
        /// Cancellation takes priority over the given flag: a cancelled task yields Cancelled even
        /// when isSucceed is true.
        /// </summary>
        public SyncCompletedEventArgs GetCompltedEventArgs(bool isSucceed)
        {
            SyncResult result = isCancelled ? SyncResult.Cancelled : (isSucceed ? SyncResult.Success : SyncResult.Failed);
            return GetCompltedEventArgs(result);
        }

        public SyncCompletedEventArgs GetCompltedEventArgs(SyncResult syncResult)
        {
            return new SyncCompletedEventArgs(userState, syncObject, syncResult, errorCode, errorText, error, lastPercent, Result);
        }

        public void AddCompleteEvent(SyncCompletedHandler completed, object userState)
        {
            if (completed != null)
            {
                lock (invokeSyncObject)
                {
                    if (!this.completedCallbacks.ContainsKey(completed))
                    {
                        this.completedCallbacks.Add(completed, userState);
                    }
                }

                // A handler added after completion is also called at once, on the calling thread,
                // with its own user state.
                if (this.isCompleted)
                {
                    completed(this, new SyncCompletedEventArgs(userState, syncObject, this.SyncResult, errorCode, errorText, error, lastPercent, Result));
                }
            }
        }

        public void RemoveCompleteEvent(SyncCompletedHandler completed)
        {
            if (completed != null)
            {
                lock (invokeSyncObject)
                {
                    this.completedCallbacks.Remove(completed);
                }
            }
        }

        /// <summary>
        /// Calls each entry of a copy taken under the lock, so handlers can add or remove entries
        /// while they are being called. Each handler gets its stored user state and a percentage of
        /// 100.
        /// </summary>
        public void FireCompletedCallbacks()
        {
            Dictionary<SyncCompletedHandler, object> clone;
            lock (invokeSyncObject)
            {
                clone = new Dictionary<SyncCompletedHandler,object>(this.completedCallbacks);
            }

            foreach (var item in clone)
            {
                if (item.Key != null)
                {
                    item.Key(this, new SyncCompletedEventArgs(item.Value, syncObject, this.SyncResult, errorCode, errorText, error, 100, Result));
                }
            }
        }
        #endregion

        #region Events
        public event ProgressChangedEventHandler ProgressChanged;

        public event SyncCompletedHandler Completed
        {
            // Adding a handler after completion calls it at once instead of storing it, and that
            // call runs while invokeSyncObject is held.
            add
            {
                lock (invokeSyncObject)
                {
                    if (!isCompleted)
                    {
                        completed += value;
                    }
                    else if (value != null)
                    {
                        value(this, GetCompltedEventArgs(isSuccess));
                    }
                }
            }
            remove
            {
                lock (invokeSyncObject)
                {
                    completed -= value;
                }
            }
        }

        public event EventHandler Canceling;
        public event EventHandler Waiting;
        #endregion

        #region Properties

        public SyncResult SyncResult
        {
            get
            {
                // Success takes priority, then Cancelled, otherwise Failed; the getter never
                // returns Timeout.
                if (isSuccess)
                {
                    return SyncResult.Success;
                }
                else if (isCancelled)
                {
                    return SyncResult.Cancelled;
                }
                return SyncResult.Failed;
            }
            set
            {
                switch (value)
                {
                    case SyncResult.Cancelled:
                        this.isCancelled = true;
                        this.isSuccess = false;
                        break;
                    case SyncResult.Failed:
                        this.isSuccess = false;
                        break;
                    // Timeout is stored as a plain failure, so reading the property afterwards
                    // gives Failed.
                    case SyncResult.Timeout:
                        this.isSuccess = false;
                        break;
                    case SyncResult.Success:
                        this.isSuccess = true;
                        break;
                    default:
                        break;
                }
            }
        }

        public object SyncObject
        {
            get { return syncObject; }
            protected set { syncObject = value; }
        }

        public bool IsSuccess
        {
            get { return isSuccess; }
            protected set { isSuccess = value; }
        }

        public bool IsSuccessCompleted
        {
            get { return isCompleted && isSuccess; }
        }

        public int LastPercent
        {
            get { return lastPercent; }
        }

        public bool IsCancelled
        {
            get { return isCancelled; }
        }

        /// <summary>
        /// Boxes isSuccess by default. ParallelAsyncTask overrides it to return a child's result.
        /// </summary>
        public virtual object Result
        {
            get { return isSuccess; }
        }

        public string ErrorText
        {
            // Never returns null.
            get { return errorText == null ? string.Empty : errorText; }
            set { errorText = value; }
        }

        public int ErrorCode
        {
            get { return errorCode; }
            set { errorCode = value; }
        }

        public Exception Error
        {
            get { return error; }
            protected set { error = value; }
        }
        #endregion
    }


}
