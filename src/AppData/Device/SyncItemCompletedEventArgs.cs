/*
 * Completion args for one synced item that add the SyncItemAction performed. Through the base
 * constructor, the exception and extra result are null and the percentage is 100.
 */
using System;

namespace ZALRELIN.AppData.Device
{
    /// <summary>
    /// 传递用来同步用户数据的事件参数
    /// </summary>
    public class SyncItemCompletedEventArgs : SyncCompletedEventArgs
    {
        private SyncItemAction action;

        public SyncItemCompletedEventArgs(object userState, object syncObject, SyncResult result, int errorCode, string errorText, SyncItemAction action)
            : base(userState, syncObject, result, errorCode, errorText, null)
        {
            this.action = action;
        }

        /// <summary>
        /// 操作
        /// </summary>
        public SyncItemAction Action
        {
            get { return action; }
        }
    }
}
