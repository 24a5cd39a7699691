/*
 * Extends ProgressChangedEventArgs with two writable flags, Cancel and Pause, that a progress
 * handler can set and the code raising the event can read back once the handler returns. Both
 * flags start false, and nothing in this class acts on them.
 */
using System.ComponentModel;

namespace ZALRELIN.AppData.Device
{
    /// <summary>
    /// 异步任务进度变更事件参数
    /// </summary>
    public class CancelableProgressChangedEventArgs : ProgressChangedEventArgs
    {
        private bool cancel;
        private bool pause;

        /// <summary>
        /// 实例化
        /// </summary>
        /// <param name="progressPercentage"></param>
        /// <param name="userState"></param>
        public CancelableProgressChangedEventArgs(int progressPercentage, object userState)
            : base(progressPercentage, userState)
        {
        }

        /// <summary>
        /// 设置是否取消操作
        /// </summary>
        public bool Cancel
        {
            get
            {
                return cancel;
            }
            set
            {
                cancel = value;
            }
        }

        /// <summary>
        /// 设置是否暂停未完成的任务,如果不实现可以为空
        /// </summary>
        public bool Pause
        {
            get { return pause; }
            set { pause = value; }
        }
    }
}
