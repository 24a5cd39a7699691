using System;

namespace ZALRELIN.AppData.Device
{
    /// <summary>
    /// 提供正在更改的记录相关的数据
    /// </summary>
    public class DataItemChangeEventArgs : EventArgs
    {
        /// <summary>
        /// The list raises one event with this action before the item's records change
        /// (ItemChanging) and one after (ItemChanged).
        /// </summary>
        private readonly DataItemAction action;
        private readonly IDataItem row;

        /// <summary>
        /// 初始化一个 DataItemChangeEventArgs 类的新实例。
        /// </summary>
        /// <param name="row">正在更改的行。</param>
        /// <param name="action">引发事件的记录的操作id。</param>
        public DataItemChangeEventArgs (IDataItem row, DataItemAction action)
        {
            this.row = row;
            this.action = action;
        }
        /// <summary>
        /// 获取执行的操作
        /// </summary>
        public DataItemAction Action
        {
            get
            {
                return this.action;
            }
        }
        /// <summary>
        /// 获取有更改的 DataItem。
        /// </summary>
        public IDataItem DataItem
        {
            get
            {
                return this.row;
            }
        }
    }
}
