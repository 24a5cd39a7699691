/*
 * Runs the work for one data item and, after the normal completion handlers, raises an item-level
 * completion carrying the item and its sync action. On success it first accepts the item's
 * changes. The item is also the task's SyncObject, so it travels in every SyncCompletedEventArgs.
 */
using System;

namespace ZALRELIN.AppData.Device
{
    public class SESyncItemAsyncTask : AsyncTask
    {
        private SyncItemAction action;
        private IDataItem dataItem;
        private SyncItemCompletedHandler itemCompleted;

        public event SyncItemCompletedHandler ItemCompleted
        {
            add { this.itemCompleted += value; }
            remove { this.itemCompleted -= value; }
        }

        public SESyncItemAsyncTask(AsyncTaskWorkCallback workCallback, object workUserState, SyncCompletedHandler completed, object completeUserState, SyncItemCompletedHandler itemCompleted, SyncItemAction action, IDataItem dataItem)
            : base(workCallback, workUserState, completed, completeUserState)
        {
            this.itemCompleted = itemCompleted;
            this.action = action;
            this.dataItem = dataItem;
            this.SyncObject = dataItem;
        }

        public SESyncItemAsyncTask(AsyncTaskWorkCallback workCallback, object workUserState, SyncCompletedHandler completed, object completeUserState, SyncItemCompletedHandler itemCompleted, IDataItem dataItem)
            : base(workCallback, workUserState, completed, completeUserState)
        {
            this.dataItem = dataItem;
            this.itemCompleted = itemCompleted;
            this.SyncObject = dataItem;
            // The action follows the item's state: Added maps to Add, Modified to Change and
            // Deleted to Delete. Any other state, or a null item, leaves the default value.
            if (dataItem != null)
            {
                switch (dataItem.ItemState)
                {
                    case DataItemState.Added:
                        action = SyncItemAction.Add;
                        break;
                    case DataItemState.Modified:
                        action = SyncItemAction.Change;
                        break;
                    case DataItemState.Deleted:
                        action = SyncItemAction.Delete;
                        break;
                    default:
                        break;
                }
            }
        }

        protected override void OnCompleted(SyncCompletedEventArgs e)
        {
            // Base handlers run first, so they see the item before AcceptChanges is applied.
            base.OnCompleted(e);
            if (dataItem != null && e.Result == SyncResult.Success)
            {
                // Only a Success result commits the item; Failed or Cancelled leave its state as
                // it was.
                dataItem.AcceptChanges();
            }
            if (itemCompleted != null)
            {
                // The arguments are rebuilt from the base event args, so the item handler gets the
                // same user state, result and error.
                itemCompleted(this, new SyncItemCompletedEventArgs(e.UserState, dataItem, e.Result, e.ErrorCode, e.ErrorText, action));
            }
        }

        public IDataItem DataItem
        {
            get { return dataItem; }
        }

        public SyncItemAction Action
        {
            get { return action; }
        }
    }
}
