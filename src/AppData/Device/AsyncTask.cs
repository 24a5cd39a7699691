/*
 * Runs a unit of work either inline or on a thread-pool thread, reports progress weighted by
 * steps, and can wait on or run child tasks. Start moves the state from None to Waiting and calls
 * DoWork. DoWork runs OnWork (the work callback by default), reports 100 percent, completes
 * through the base class and finally sets End. While a child is waited on or executed, childTasks
 * holds it so that Cancel reaches it too. The child's progress is rescaled into this task's steps
 * through OnStepProgressChanged, and its error details are copied back afterwards.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.Diagnostics;

namespace ZALRELIN.AppData.Device
{
    public class AsyncTask : BaseAsyncTask, IAsyncTask
    {
        #region Fields
        /// <summary>
        /// Called with this task from OnCompleted, before the base class runs its
        /// SyncCompletedHandler callbacks.
        /// </summary>
        private AsyncCallback asyncCompleted;
        private AsyncTaskWorkCallback workCallback;
        private object workUserState;
        /// <summary>
        /// stepCount is the number of equal progress slices and stepIndex the number already
        /// finished; Start resets both to zero.
        /// </summary>
        private int stepCount;
        private int stepIndex;

        /// <summary>
        /// Set by ExecuteTask on the child. A sub-task does not report its own 0 and 100 percent
        /// from DoWork.
        /// </summary>
        private bool isSubTask;
        /// <summary>
        /// Tasks currently being waited on or executed, which Cancel passes cancellation to; each
        /// wait clears it when it ends.
        /// </summary>
        private IAsyncTask[] childTasks;
        #endregion

        #region Constructors
        public AsyncTask()
            : base()
        {

        }

        public AsyncTask(object userState)
            : base()
        {
            this.userState = userState;
        }

        public AsyncTask(AsyncCallback callback, object userState)
            : base()
        {
            this.userState = userState;
            asyncCompleted = callback;
        }

        public AsyncTask(bool synchronous, AsyncCallback callback, object userState)
            : base()
        {
            this.synchronous = synchronous;
            this.userState = userState;
            asyncCompleted = callback;
        }

        public AsyncTask(SyncCompletedHandler complete, object userState)
            : base(complete, userState)
        {

        }

        public AsyncTask(AsyncTaskWorkCallback workCallback, object workUserState)
            : this(workCallback, workUserState, (SyncCompletedHandler)null, null)
        {
        }

        public AsyncTask(AsyncTaskWorkCallback workCallback, object workUserState, SyncCompletedHandler complete, object completeUserState)
            : base(complete, completeUserState)
        {
            this.workCallback = workCallback;
            this.workUserState = workUserState;
        }

        /// <summary>
        /// Unlike the other work-callback constructors, this one uses the base parameterless
        /// constructor, so no SyncCompletedHandler is set.
        /// </summary>
        public AsyncTask(AsyncTaskWorkCallback workCallback, object workUserState, AsyncCallback complete, object completeUserState)
        {
            this.workCallback = workCallback;
            this.workUserState = workUserState;
            this.asyncCompleted = complete;
            this.userState = completeUserState;
        }
        #endregion

        /// <summary>
        /// Clears only the state and the completion flag, so Start can run again. Success, cancel
        /// and error fields keep their values.
        /// </summary>
        protected void Reset()
        {
            taskState = AsyncTaskState.None;
            isCompleted = false;
        }

        public override void Cancel()
        {
            // The array is read once into a local, so a finally block clearing childTasks during
            // the loop cannot null it partway through.
            IAsyncTask[] children = this.childTasks;
            if (children != null)
            {
                foreach (var item in children)
                {
                    item.Cancel();
                }
                childTasks = null;
            }
            base.Cancel();
        }

        protected override void OnCanceling(EventArgs e)
        {
            base.OnCanceling(e);
            // An unstarted task has no worker to call DoComplete, so an asynchronous one queues a
            // Complete call through the delegate's BeginInvoke. base.Cancel also completes it
            // directly. Complete runs OnCompleted only once, so the extra call only re-signals the
            // event.
            if (taskState == AsyncTaskState.None && !synchronous)
            {
                WaitCallback completeCallback = Complete;
                completeCallback.BeginInvoke(null, null, null);
            }
        }

        private void Complete(object state)
        {
            Complete();
        }

        #region WaitDone
        public bool WaitTaskDone(IAsyncTask task, int millisecondsTimeout)
        {
            return this.WaitTaskDone(task, new IAsyncTask[] { task }, millisecondsTimeout);
        }

        public bool WaitTaskDone(IAsyncTask task, IAsyncTask[] childrens)
        {
            return WaitTaskDone(task, childrens, Timeout.Infinite);
        }

        /// <summary>
        /// Returns false at once when this task is cancelled or task is null. The child's progress
        /// feeds into this task's steps only when stepCount is positive. The -= before += keeps the
        /// handler from being attached twice. childrens becomes the cancel target for the wait, or
        /// the task alone when childrens is null.
        /// </summary>
        public bool WaitTaskDone(IAsyncTask task, IAsyncTask[] childrens, int millisecondsTimeout)
        {
            bool result;

            if (!IsCancelled && task != null)
            {
                if (stepCount > 0)
                {
                    task.ProgressChanged -= new ProgressChangedEventHandler(OnStepProgressChanged);
                    task.ProgressChanged += new ProgressChangedEventHandler(OnStepProgressChanged);
                }
                if (childrens != null)
                {
                    this.childTasks = childrens;
                }
                else
                {
                    this.childTasks = new IAsyncTask[] { task };
                }
                try
                {
                    result = task.WaitDone(millisecondsTimeout);
                }
                finally
                {
                    task.ProgressChanged -= new ProgressChangedEventHandler(OnStepProgressChanged);
                    // Errors are copied only once the child has finished. After a timeout, this
                    // task's error fields keep their earlier values.
                    if (task.IsCompleted)
                    {
                        IAsyncTask2 task2 = task as IAsyncTask2;
                        if (task2 != null)
                        {
                            this.errorCode = task2.ErrorCode;
                            this.errorText = task2.ErrorText;
                            this.error = task2.Error;
                        }
                    }
                    this.childTasks = null;
                }
            }
            else
            {
                return false;
            }
            return result;
        }

        public bool WaitTaskDone(IAsyncTask task)
        {
            return this.WaitTaskDone(task, Timeout.Infinite);
        }

        public bool WaitAll(params IAsyncTask[] tasks)
        {
            return WaitAll(tasks, Timeout.Infinite);
        }

        /// <summary>
        /// Gathers each task's wait handle and waits for all of them, with exitContext set to true.
        /// Returns false on a timeout or when this task is already cancelled.
        /// </summary>
        public bool WaitAll(IAsyncTask[] tasks, int millisecondsTimeout)
        {
            if (this.IsCancelled)
            {
                return false;
            }
            this.childTasks = tasks;
            try
            {
                WaitHandle[] array = new WaitHandle[tasks.Length];
                int index=0;
                foreach (var item in tasks)
                {
                    array[index] = item.AsyncWaitHandle;
                    index++;
                }
                return WaitHandle.WaitAll(array, millisecondsTimeout, true);
            }
            finally
            {
                this.childTasks = null;

            }
        }

        public IAsyncTask WaitAny(params IAsyncTask[] tasks)
        {
            return WaitAny(tasks, Timeout.Infinite);
        }

        /// <summary>
        /// Returns the first task whose handle is signalled, or null on a timeout or when this task
        /// is cancelled. Example: with three tasks where the second finishes first,
        /// WaitHandle.WaitAny returns 1 and tasks[1] is returned.
        /// </summary>
        public IAsyncTask WaitAny(IAsyncTask[] tasks, int millisecondsTimeout)
        {
            int num;
            if (this.IsCancelled)
            {
                return null;
            }
            this.childTasks = tasks;
            try
            {
                WaitHandle[] array = new WaitHandle[tasks.Length];
                int index = 0;
                foreach (var item in tasks)
                {
                    array[index]= item.AsyncWaitHandle;
                    index++;
                }
                num = WaitHandle.WaitAny(array, millisecondsTimeout, true);
                // Any index outside the array counts as no task.
                if ((num >= 0) && (num < tasks.Length) && (num != WaitHandle.WaitTimeout))
                {
                    return tasks[num];
                }
            }
            finally
            {
                this.childTasks = null;
            }
            return null;

        }

        #endregion

        #region Start/Execute  
        /// <summary>
        /// Only a task still in None runs. A second call instead blocks in WaitDone until the first
        /// run ends, then returns its success. A synchronous run returns IsSuccessCompleted after
        /// DoWork; an asynchronous one returns true as soon as the work is queued.
        /// </summary>
        public bool Start(bool synchronous, object workUserState)
        {
            if (this.taskState == AsyncTaskState.None)
            {
                stepCount = 0;
                stepIndex = 0;
                taskState = AsyncTaskState.Waiting;
                this.synchronous = synchronous;
                this.workUserState = workUserState;
                if (synchronous)
                {
                    DoWork(workUserState);
                    return this.IsSuccessCompleted;
                }
                else
                {
                    ThreadPool.QueueUserWorkItem(DoWork, workUserState);
                }
                return true;
            }
            else
            {
                return this.WaitDone();
            }
        }

        public bool Start(bool synchronous)
        {
            return Start(synchronous, this.workUserState);
        }

        /// <summary>
        /// isSuccess is combined with AND, so a preset failure cannot be turned back into success.
        /// The error fields are taken only when the given isSuccess is false. Returns false without
        /// starting once the task has left None.
        /// </summary>
        public bool StartWithStatus(bool synchronous, bool isSuccess, bool isCancelled, int errorCode, string errorText, Exception error)
        {
            if (taskState == AsyncTaskState.None)
            {
                this.isSuccess &= isSuccess;
                this.isCancelled = isCancelled;
                if (!isSuccess)
                {
                    this.errorCode = errorCode;
                    this.errorText = errorText;
                    this.error = error;
                }
                return Start(synchronous);
            }
            else
            {
                return false;
            }
        }

        public bool Start()
        {
            return Start(false);
        }


        /// <summary>
        /// An unstarted AsyncTask is run inline as a sub-task. Anything else, including an
        /// AsyncTask that has already started, is only waited on.
        /// </summary>
        public bool ExecuteTask(IAsyncTask task, object workUserState)
        {
            AsyncTask asyncTask = task as AsyncTask;
            if (asyncTask != null && !asyncTask.IsStarted)
            {
                return this.ExecuteTask(asyncTask, workUserState);
            }
            return this.WaitTaskDone(task);
        }

        public bool ExecuteTask(IAsyncTask task)
        {
            return this.ExecuteTask(task, null);
        }

        public bool ExecuteTask(AsyncTask task)
        {
            if (task != null)
            {
                return this.ExecuteTask(task, task.WorkUserState);
            }
            return false;
        }

        /// <summary>
        /// Runs the child synchronously on the calling thread as a sub-task, so its progress fills
        /// the current step instead of jumping to 0 and 100. A non-null workUserState replaces the
        /// child's own; null keeps the child's.
        /// </summary>
        public bool ExecuteTask(AsyncTask task, object workUserState)
        {
            if (task != null && !IsCancelled)
            {
                task.isSubTask = true;
                task.ProgressChanged -= new ProgressChangedEventHandler(OnStepProgressChanged);
                task.ProgressChanged += new ProgressChangedEventHandler(OnStepProgressChanged);
                try
                {
                    childTasks = new IAsyncTask[] { task };
                    if (workUserState != null)
                    {
                        return task.Start(true, workUserState);
                    }

                    return task.Start(true);

                }
                finally
                {
                    // Error fields are copied from the child whatever the outcome, overwriting
                    // this task's own values.
                    task.ProgressChanged -= new ProgressChangedEventHandler(OnStepProgressChanged);
                    childTasks = null;
                    errorCode = task.ErrorCode;
                    errorText = task.ErrorText;
                    error = task.Error;
                }
            }
            return false;
        }
        #endregion

        #region Work

        /// <summary>
        /// The run starts from the current isSuccess. A failure preset by StartWithStatus therefore
        /// makes the result false even if OnWork returns true.
        /// </summary>
        private void DoWork(object workUserState)
        {
            taskState = AsyncTaskState.Working;
            if (!IsCancelled && LastPercent == 0 && !isSubTask)
            {
                OnProgress(0);
            }
            bool result = this.isSuccess;
            try
            {
                if (IsCancelled)
                {
                    result = false;
                }
                else
                {
                    result &= OnWork(workUserState);

                }

            }
            catch (Exception ex)
            {
                // An exception from the work is stored as this task's error and turns the result
                // into a failure instead of leaving the worker thread.
                error = ex;
                this.errorText = ex.Message;
                Trace.WriteLine(ex.Message);
                Trace.Write(ex.StackTrace);
                result = false;

            }
            finally
            {
                if (result && LastPercent < 100 && !IsCancelled && !isSubTask)
                {
                    OnProgress(100);
                }
                taskState = AsyncTaskState.Completed;
                DoComplete(result);

                // End is set only after DoComplete and the completion handlers it calls have
                // returned.
                taskState = AsyncTaskState.End;
            }
        }

        /// <summary>
        /// Without a work callback the task just reports its current success, so it completes at
        /// once with that value.
        /// </summary>
        protected virtual bool OnWork(object workUserState)
        {
            taskState = AsyncTaskState.Working;
            if (workCallback != null)
            {
                return workCallback(this, workUserState);
            }
            return isSuccess;
        }

        protected override void OnCompleted(SyncCompletedEventArgs e)
        {
            taskState = AsyncTaskState.Completed;
            if (asyncCompleted != null)
            {
                asyncCompleted(this);
            }
            base.OnCompleted(e);
        }
        #endregion

        #region ChangedEvent
        public void OnStepProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            ReportStepProgress(e.ProgressPercentage);
        }
        #endregion

        #region Progress
        /// <summary>
        /// Maps a step's own percentage onto the whole task. Example: with stepCount 4, stepIndex 1
        /// and the step at 50 percent, the result is (100 + 50) / 4 = 37. With no steps the value
        /// passes through, capped at 100.
        /// </summary>
        public void ReportStepProgress(int percent)
        {
            int stepPercent = Math.Min(100, percent);
            int overallPercent;
            if (stepCount > 0)
            {
                overallPercent = Math.Min(100, (stepIndex * 100 + stepPercent) / stepCount);

            }
            else
            {
                overallPercent = stepPercent;
            }
            OnProgress(overallPercent);
        }

        /// <summary>
        /// Advances one step and reports its boundary only when that is higher than the last
        /// percent, so progress does not move backward here. Example: with stepCount 3, stepIndex
        /// becomes 2 and the report is 200 / 3 = 66. With stepCount 0 the guard also avoids
        /// division by zero.
        /// </summary>
        public void IncStep()
        {
            if (stepIndex < stepCount)
            {
                stepIndex++;
                int result = Math.Min(100, stepIndex * 100 / stepCount);
                if (result > LastPercent)
                {
                    OnProgress(result);
                }
            }

        }

        public void IncStepCount(int inc)
        {
            stepCount += inc;
        }

        public void IncStepCount()
        {
            stepCount++;
        }

        /// <summary>
        /// Start resets this to zero, so setting it before Start has no effect on the run.
        /// </summary>
        public int StepCount
        {
            get { return stepCount; }
            set { stepCount = value; }
        }

        public int StepIndex
        {
            get { return stepIndex; }
        }

        #endregion

        #region Properties
        public object WorkUserState
        {
            get { return workUserState; }
        }

        /// <summary>
        /// True from Start onward, including after completion.
        /// </summary>
        public bool IsStarted
        {
            get { return taskState != AsyncTaskState.None; }
        }

        #endregion
    }


}
