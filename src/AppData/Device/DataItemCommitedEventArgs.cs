using System;

namespace ZALRELIN.AppData.Device
{
    /// <summary>
    /// 表示一个 DataItem 的已认可更改。
    /// </summary>
    public class DataItemCommitedEventArgs : EventArgs
    {
        private IDataItem item;
        /// <summary>
        /// This is the state before the commit, because by the time the event is raised the item
        /// already reads Unchanged. Deleted means the item is removed from its list right after.
        /// </summary>
        private DataItemState state;
        /// <summary>
        /// 初始化 DataItemCommitedEventArgs 类的新实例。
        /// </summary>
        /// <param name="item">认可前的完整数据项。</param>
        /// <param name="state">认可前的数据项状态。</param>
        public DataItemCommitedEventArgs (IDataItem item, DataItemState state)
        {
            this.item = item;
            this.state = state;
        }
        /// <summary>
        /// 获取认可更改前的 DataItem。
        /// </summary>
        public IDataItem DataItem
        {
            get
            {
                return this.item;
            }
        }
        /// <summary>
        /// 获取认可前的记录状态。
        /// </summary>
        public DataItemState ItemState
        {
            get
            {
                return this.state;
            }
        }
    }
}
