/*
 * Creates tasks that are already complete when constructed, for callers that need an IAsyncTask
 * without doing any work. Because isCompleted starts true, WaitDone returns IsSuccessCompleted at
 * once. The constructors taking a SyncItemCompletedHandler or a SyncCompletedHandler call it
 * inside the constructor with a null sender and no item. The AsyncCallback variant passes the task
 * itself. One constructor only stores an item handler, for use from OnCompleted.
 */
using System;

namespace ZALRELIN.AppData.Device
{
    public class DummyAsyncTask : BaseAsyncTask, IAsyncTask
    {
        private SyncItemCompletedHandler itemCompleted;


        public DummyAsyncTask(bool result, SyncItemCompletedHandler completed, object userState)
        {
            this.isSuccess = result;
            this.userState = userState;
            if (completed != null)
            {
                SyncResult sr = result ? SyncResult.Success : SyncResult.Failed;
                // Only the result is meaningful here; the sender, item and error fields are empty.
                completed(null, new SyncItemCompletedEventArgs(null, null, sr, 0, string.Empty, SyncItemAction.None));
            }
            this.isCompleted = true;
        }

        public DummyAsyncTask(SyncItemCompletedHandler completed, object userState)
        {
            this.itemCompleted = completed;
            this.userState = userState;
            // isSuccess keeps its default of true, so this task reports success.
            this.isCompleted = true;
        }

        public DummyAsyncTask(bool result, SyncCompletedHandler completed, object userState)
            : this(result, String.Empty, completed, userState)
        { }

        public DummyAsyncTask(bool result, string errorText, SyncCompletedHandler completed, object userState)
        {
            this.isSuccess = result;
            this.userState = userState;
            this.isCompleted = true;
            if (completed != null)
            {
                SyncResult sr = result ? SyncResult.Success : SyncResult.Failed;
                completed(null, new SyncCompletedEventArgs(null, null, sr, 0, errorText, null));
            }
        }

        public DummyAsyncTask(bool result, AsyncCallback callback, object userState)
        {
            this.isSuccess = result;
            this.userState = userState;
            this.isCompleted = true;
            if (callback != null)
            {
                callback(this);
            }
        }

        protected override void OnCompleted(SyncCompletedEventArgs e)
        {
            if (itemCompleted != null)
            {
                // Success comes first, then Cancelled, otherwise Failed, the same order the
                // SyncResult property uses.
                SyncResult sr = isSuccess ? SyncResult.Success : (IsCancelled ? SyncResult.Cancelled : SyncResult.Failed);
                itemCompleted(null, new SyncItemCompletedEventArgs(null, null, sr, 0, string.Empty, SyncItemAction.None));
            }

            base.OnCompleted(e);
        }
    }
}
