/*
 * Describes one page delivered while a list is read in the background: its zero-based index, the
 * page count, the page size, the total number of records and the page's items. Values are stored
 * as given without checks, and the first-page and last-page flags are derived from the index and
 * the count.
 */
using System;
using System.Collections;

namespace ZALRELIN.AppData.Device
{
    /// <summary>
    /// 传递用来后台读取数据列表时分页的事件参数
    /// </summary>
    public class SyncPageReadEventArgs : EventArgs
    {
        private int pageIndex;
        private int pageCount;
        private int pageSize;
        private int total;
        /// <summary>
        /// Stored as passed, so later changes to the collection show through Items.
        /// </summary>
        private ICollection items;

        /// <summary>
        /// 实例化
        /// </summary>        
        /// <param name="pageIndex">页面索引，从0开始</param>
        /// <param name="pageCount">页数</param>
        /// <param name="total">总共的记录</param>
        /// <param name="items">记录所属的集合</param>
        public SyncPageReadEventArgs(int pageIndex, int pageCount, int pageSize, int total, ICollection items)
        {
            this.pageIndex = pageIndex;
            this.pageCount = pageCount;
            this.pageSize = pageSize;
            this.total = total;
            this.items = items;
        }

        /// <summary>
        /// 总页数
        /// </summary>
        public int PageCount
        {
            get
            {
                return pageCount;
            }
        }

        /// <summary>
        /// 当前的页面，0开始
        /// </summary>
        public int PageIndex
        {
            get
            {
                return pageIndex;
            }
        }

        /// <summary>
        /// 页面大小，及当前pageIndex的行数
        /// </summary>
        public int PageSize
        {
            get
            {
                return pageSize;
            }
        }

        /// <summary>
        /// 总共的行数
        /// </summary>
        public int Total
        {
            get { return total; }
        }

        /// <summary>
        /// 是否是第一页
        /// </summary>
        public bool IsFirstPage
        {
            get
            {
                return pageIndex == 0;
            }
        }

        /// <summary>
        /// 是否是最后一页
        /// </summary>
        public bool IsLastPage
        {
            get
            {
                // Example: with pageCount 3, only index 2 or above is the last page. With
                // pageCount 1, index 0 is both first and last, and pageCount 0 makes every page
                // the last.
                return pageCount == 0 || pageIndex >= pageCount - 1;
            }
        }

        /// <summary>
        /// 记录所属的集合
        /// </summary>
        public ICollection Items { get { return items; } }
    }
}
