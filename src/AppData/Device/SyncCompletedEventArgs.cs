/*
 * Carries the outcome of a sync operation: a SyncResult value, error code and text, an optional
 * exception, a percentage, user state, the synced object and optional extra result data. The
 * shorter constructors chain to the full one, defaulting syncObject and error to null, the
 * percentage to 100 and the extra result to null. Clone rebuilds the args with only the user state
 * replaced.
 */
using System;

namespace ZALRELIN.AppData.Device
{
    /// <summary>
    /// 传递同步操作完成后的事件参数
    /// </summary>
    public class SyncCompletedEventArgs : EventArgs
    {
        private object userState;
        private object syncObject;
        /// <summary>
        /// Extra result data exposed through the SyncResult property. It is separate from result,
        /// which holds the SyncResult enum value.
        /// </summary>
        private object syncResult;
        private SyncResult result;
        private int errorCode;
        private string errorText;
        private Exception error;
        /// <summary>
        /// Defaults to 100 when a shorter constructor is used.
        /// </summary>
        private int progressPercentage;

        /// <summary>
        /// 实例化
        /// </summary>
        /// <param name="userState"></param>
        /// <param name="result"></param>
        /// <param name="errorCode"></param>
        /// <param name="errorText"></param>
        public SyncCompletedEventArgs(object userState, SyncResult result, int errorCode, string errorText)
            : this(userState, null, result, errorCode, errorText, null)
        {
        }

        /// <summary>
        /// 实例化
        /// </summary>
        /// <param name="userState">应用程序设定的用户状态</param>
        /// <param name="result">返回执行结果</param>
        /// <param name="errorCode">错误码</param>
        /// <param name="errorText">错误文本</param>
        /// <param name="error">异常</param>
        public SyncCompletedEventArgs(object userState, object syncObject, SyncResult result, int errorCode, string errorText, Exception error)
            : this(userState, syncObject, result, errorCode, errorText, error, 100, null)
        {
        }

        /// <summary>
        /// 实例化
        /// </summary>
        /// <param name="userState"></param>
        /// <param name="syncObject"></param>
        /// <param name="result"></param>
        /// <param name="errorCode"></param>
        /// <param name="errorText"></param>
        /// <param name="error"></param>
        /// <param name="percent"></param>
        public SyncCompletedEventArgs(object userState, object syncObject, SyncResult result, int errorCode, string errorText, Exception error, int percent, object syncResult = null)
        {
            this.userState = userState;
            this.syncObject = syncObject;
            this.errorText = errorText;
            this.result = result;
            this.errorCode = errorCode;
            this.error = error;
            this.progressPercentage = percent;
            this.syncResult = syncResult;
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <param name="newUserState"></param>
        /// <returns></returns>
        public SyncCompletedEventArgs Clone(object newUserState)
        {
            // Reads ErrorText through its getter, so an empty text with an exception becomes that
            // exception's message in the clone's stored text. SyncObject is copied with its
            // current value.
            return new SyncCompletedEventArgs(newUserState, this.SyncObject, this.Result, this.ErrorCode,
                this.ErrorText, this.Error, progressPercentage, syncResult);
        }

        /// <summary>
        /// 指示异步任务是否被取消
        /// </summary>
        public bool Cancelled
        {
            get
            {
                // Fully qualified because inside this class the name SyncResult refers to the
                // object property, not to the enum type.
                return result == ZALRELIN.AppData.Device.SyncResult.Cancelled;
            }
        }

        /// <summary>
        /// 应用程序定义设定的状态
        /// </summary>
        public object UserState
        {
            get
            {
                return this.userState;
            }
        }

        /// <summary>
        /// 返回操作的执行结果
        /// </summary>
        public SyncResult Result
        {
            get
            {
                return this.result;
            }
        }

        /// <summary>
        /// 附加数据.TProfile
        /// </summary>
        public object SyncResult
        {
            get { return syncResult; }
            // The protected setter lets derived args attach the extra result after construction.
            protected set { syncResult = value; }
        }

        /// <summary>
        /// 如果发生异常则返回异常
        /// </summary>
        public Exception Error
        {
            get
            {
                return this.error;
            }
        }

        /// <summary>
        /// 同步的对象
        /// </summary>
        public object SyncObject
        {
            get { return this.syncObject; }
            // Writable after construction, unlike the other values.
            set { this.syncObject = value; }
        }

        /// <summary>
        /// 如果发生异常则返回错误代码
        /// </summary>
        public int ErrorCode
        {
            get
            {
                return this.errorCode;
            }
        }

        /// <summary>
        /// 如果发生异常则返回错误文本
        /// </summary>
        public string ErrorText
        {
            get
            {
                // Falls back to the exception's message when no text was given. An empty or null
                // text with no exception is returned as it is.
                if (string.IsNullOrEmpty(this.errorText) && error != null)
                {
                    return this.Error.Message;
                }
                return this.errorText;
            }
        }

        /// <summary>
        /// 异步任务进度的百分比
        /// </summary>
        public int ProgressPercentage
        {
            get { return this.progressPercentage; }
        }
    }
}
