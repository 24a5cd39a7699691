/*
 * Plain holder of progress, result, error and abort values that work code updates while a task
 * runs. OnProgress only stores the percentage. FireComplete marks completion, which fixes
 * ProgressPercentage at 100, and raises Complete. Empty is a single shared instance created by the
 * static constructor.
 */
using System;

namespace ZALRELIN.AppData.Device
{
    public class Progress : IProgress, ITaskProgresser
    {
        private static Progress empty;
        private string errorText;
        private SyncResult syncResult;
        private int errorCode;
        private bool userAbort;
        private object syncRoot;
        private int progressPercentage;
        private bool isComplete;

        public event EventHandler Complete;

        static Progress()
        {
            empty = new Progress();
        }

        #region ITaskProgresser
        public void OnProgress(int percent)
        {
            this.progressPercentage = percent;
        }

        public void FireComplete()
        {
            this.isComplete = true;
            OnComplete(EventArgs.Empty);
        }
        #endregion

        #region Event
        protected virtual void OnComplete(EventArgs e)
        {
            if (this.Complete != null)
            {
                this.Complete(this, e);
            }
        }
        #endregion

        #region IProgress
        public int ProgressPercentage
        {
            get
            {
                // Example: after FireComplete this reads 100 even if the last OnProgress stored
                // 40.
                return isComplete ? 100 : progressPercentage;
            }
        }

        public bool UserAbort
        {
            get { return userAbort; }
        }

        public object SyncRoot
        {
            get
            {
                // Only the first object stored is kept, so every thread receives the same one.
                if (syncRoot == null)
                {
                    System.Threading.Interlocked.CompareExchange(ref syncRoot, new object(), null);
                }
                return syncRoot;
            }
        }

        public string ErrorText
        {
            get
            {
                return errorText;
            }
            set
            {
                errorText = value;
            }
        }

        public SyncResult SyncResult
        {
            get { return syncResult; }
            set { syncResult = value; }
        }

        public int ErrorCode
        {
            get { return errorCode; }
            set { errorCode = value; }
        }

        /// <summary>
        /// The same instance is returned every time, so values written through it are seen by every
        /// user of Empty.
        /// </summary>
        public static Progress Empty
        {
            get { return empty; }
        }
        #endregion
    }
}
