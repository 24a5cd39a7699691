/*
 * Combines several child tasks into one task whose outcome is decided in WaitDone. With All, it
 * waits for every child and fails if any did not succeed. With OneSuccess or OneFailure, it takes
 * the first child to finish; when oneTask is given, it succeeds only if that child is, or is not,
 * oneTask. Result then returns the deciding child's result.
 */
using System.Threading;

namespace ZALRELIN.AppData.Device
{
    public class ParallelAsyncTask : AsyncTask, ISEMultiAsyncTask
    {
        public enum ParallelResult
        {
            All,
            OneSuccess,
            OneFailure,
        }

        private IAsyncTask[] tasks;
        private ParallelResult parallelResult;

        private IAsyncTask oneTask;

        private IAsyncTask resultTask;


        public ParallelAsyncTask(IAsyncTask[] tasks, ParallelResult parallelResult, IAsyncTask oneTask, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.tasks = tasks;
            this.parallelResult = parallelResult;
            this.oneTask = oneTask;
        }


        /// <summary>
        /// Cancels every child before this task's own disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.tasks != null)
            {
                foreach (var item in this.tasks)
                {
                    item.Cancel();
                }
            }
            tasks = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Completion happens inside this waiting call. A timeout under All leaves the task
        /// incomplete. Under the other modes, an infinite wait that yields no task completes it as
        /// failed.
        /// </summary>
        public override bool WaitDone(int millisecondsTimeout)
        {
            if (parallelResult == ParallelResult.All)
            {
                if (this.WaitAll(tasks, millisecondsTimeout))
                {
                    foreach (var item in tasks)
                    {
                        if (!item.IsSuccessCompleted)
                        {
                            isSuccess = false;
                        }
                    }
                    this.Complete();
                }
            }
            else
            {
                var task = this.WaitAny(tasks, millisecondsTimeout);
                if (task != null)
                {
                    resultTask = task;
                    bool result = task.IsSuccessCompleted;
                    if (oneTask != null)
                    {
                        if (this.parallelResult == ParallelResult.OneSuccess)
                        {
                            // Example: under OneSuccess with oneTask set, if a different child
                            // finishes first and succeeds, the result is true & false = false.
                            result &= task == oneTask;
                        }
                        else
                        {
                            result &= task != oneTask;
                        }
                        if (!result)
                        {
                            // Error details come from the deciding child only when oneTask is set
                            // and the result is a failure.
                            IAsyncTask2 task2 = task as IAsyncTask2;
                            if (task2 != null)
                            {
                                this.errorText = task2.ErrorText;
                                this.errorCode = task2.ErrorCode;
                                this.error = task2.Error;
                            }
                        }
                    }
                    this.DoComplete(result);
                }

                else if (millisecondsTimeout == Timeout.Infinite)
                {
                    this.DoComplete(false);
                }
            }
            return this.IsSuccessCompleted;
        }

        public override object Result
        {
            get
            {
                if (resultTask != null && IsSuccessCompleted)
                {
                    IAsyncTask2 task = resultTask as IAsyncTask2;
                    if (task != null)
                    {
                        return task.Result;
                    }
                }
                return base.Result;
            }
        }

        public IAsyncTask[] Tasks
        {
            get { return tasks; }
        }
    }
}
