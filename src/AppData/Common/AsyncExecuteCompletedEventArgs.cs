/*
 * Carries the string result of an asynchronous operation along with the standard error,
 * cancellation and user-state data; reading Result throws for a stored error or a cancellation
 * instead of returning the value.
 */
using System;
using System.ComponentModel;

namespace ZALRELIN.AppData.Common
{
    public class AsyncExecuteCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        #region Variables
        private string result;
        #endregion

        #region Constructor
        public AsyncExecuteCompletedEventArgs(Exception error, bool cancelled, object userState, string result) : base(error, cancelled, userState)
        {
            this.result = result;
        }
        #endregion

        #region Property
        public string Result
        {
            get
            {
                RaiseExceptionIfNecessary();
                return this.result;
            }
        }
        #endregion
    }
}
