/*
 * Two task classes run a command's OnExecute work and report its end through a Complete event, a
 * complete callback invoked with owner as sender, and a ManualResetEvent created on demand.
 * Execute marks the task as started under syncRoot, skips the work if it was already cancelled,
 * and raises Executing and Executed around OnExecute. FireComplete marks the task completed, runs
 * the callbacks and sets the wait handle last, so WaitDone returns only after the handlers have
 * run. AsyncExecuteTask completes on its first FireComplete call, while AsyncExecuteNewTask counts
 * TotalTasks down and completes when the count reaches zero.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.Diagnostics;

namespace ZALRELIN.AppData.Device
{
	#region AsyncExecuteTask

	/// <summary>
	/// Waiters on WaitDone stay blocked until FireComplete is called, so the work in OnExecute, or
	/// code it starts, has to call it; an exception thrown from OnExecute completes the task as
	/// failed instead.
	/// </summary>
	public class AsyncExecuteTask : ICmdAsyncTask, IAsyncTask, IAsyncResult, ICommand, IProgress, ITaskProgresser, IDisposable
	{
		/// <summary>
		/// Passed as the sender to the complete callback and not used anywhere else in the class.
		/// </summary>
		protected object owner;
		protected SyncCompletedHandler complete;
		// 执行结果
		protected SyncResult syncResult = SyncResult.Unknown;
		// 错误信息
		protected string errorText = string.Empty;
		private int errorCode = 0;

		// 进度值
		private int progressPercentage;

		// 进度改变事件
		public event ProgressChangedEventHandler ProgressChanged;
		// 完成事件
		public event EventHandler Complete;
		// 开始执行
		public event EventHandler Executing;
		// 结束执行
		public event EventHandler Executed;

		// 线程同步栓
		private readonly object syncRoot = new object();
		// 异步状态信息
		private object asyncState;
		// 是否完成
		private bool isCompleted = false;
		// 是否开始被执行
		private bool executed = false;
		// 是否用户取消
		private bool isCancelled = false;
		// 事件通知栓
		protected ManualResetEvent resetEvent;

		public AsyncExecuteTask(object owner, object asyncState, SyncCompletedHandler complete)
			: this(asyncState)
		{
			this.owner = owner;
			this.complete = complete;
		}

		public AsyncExecuteTask(object asyncState)
		{
			this.asyncState = asyncState;
		}

		/// <summary>
		/// Dispose(false) releases nothing, because the wait handle is only closed on an explicit
		/// Dispose.
		/// </summary>
		~AsyncExecuteTask()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Dispose of managed resources here.
				// 释放线程事件
				if (resetEvent != null)
				{
					// Setting the field to null means a later AsyncWaitHandle call makes a new
					// event, which is set at once if the task has already completed.
					resetEvent.Close();
					resetEvent = null;
				}
			}
		}

		public void Execute()
		{
			bool abort;
			lock (syncRoot)
			{
				executed = true;
				// The cancel state is read under the same lock that Cancel uses, which settles a
				// race: either Cancel ran first and already completed the task, so the work is
				// skipped, or Cancel sees executed and leaves completion to the running work.
				abort = UserAbort;
			}
			if (!abort)
			{
				// An exception from OnExecute is traced and, unless the task already completed,
				// completes it as failed so that waiters are released.
				try
				{
					OnExecuting(EventArgs.Empty);
					OnExecute();
					OnExecuted(EventArgs.Empty);
				}
				catch (Exception e)
				{
					System.Diagnostics.Trace.WriteLine("AsyncExecuteTask execute exception: " + e.Message);
					System.Diagnostics.Trace.Write(e.StackTrace);
					if (!IsCompleted)
					{
						syncResult = SyncResult.Failed;
						errorText = e.Message;
						FireComplete();
					}
				}
			}
		}

		protected virtual void OnExecuting(EventArgs e)
		{
			if (Executing != null)
			{
				Executing(this, e);
			}
		}

		protected virtual void OnExecuted(EventArgs e)
		{
			if (Executed != null)
			{
				Executed(this, e);
			}
		}

		protected virtual void OnExecute()
		{
		}

		public SyncResult SyncResult
		{
			get
			{
				return syncResult;
			}
			set
			{
				syncResult = value;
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

		public int ErrorCode
		{
			get
			{
				return errorCode;
			}
			set
			{
				errorCode = value;
			}
		}


		/// <summary>
		/// The task's asyncState goes out as the event's user state; once the task has completed,
		/// ProgressPercentage ignores the stored value and reads 100.
		/// </summary>
		public void OnProgress(int percent)
		{
			progressPercentage = percent;
			if (ProgressChanged != null)
			{
				ProgressChanged(this, new ProgressChangedEventArgs(percent, asyncState));
			}
		}

		protected void OnProgress(int percent, object userState)
		{
			progressPercentage = percent;
			if (ProgressChanged != null)
			{
				ProgressChanged(this, new ProgressChangedEventArgs(percent, userState));
			}
		}

		/// <summary>
		/// Before Execute runs, cancelling completes the task at once with result Cancelled. After
		/// Execute has started, only the result and flags change, and the task stays incomplete
		/// until the running work calls FireComplete.
		/// </summary>
		public virtual void Cancel()
		{
			lock (syncRoot)
			{
				if (!isCompleted)
				{
					isCancelled = true;
					syncResult = SyncResult.Cancelled;
					errorText = "UserAbort";
					if (!executed)
					{
						FireComplete();
					}
				}
			}
		}

		public bool WaitDone()
		{
			return WaitDone(Timeout.Infinite);
		}

		/// <summary>
		/// Returns false on timeout, and also on any result other than Success, including Unknown
		/// when the work never set one. The result is read after the wait, so a Cancelled or Failed
		/// completion also gives false.
		/// </summary>
		public bool WaitDone(int millisecondsTimeout)
		{
			if (!isCompleted)
			{
				AsyncWaitHandle.WaitOne(millisecondsTimeout, false);
			}
			return syncResult == SyncResult.Success;
		}

		/// <summary>
		/// isCompleted is set before the callbacks, so handlers already see IsCompleted and a
		/// ProgressPercentage of 100. The handle is set after them, so WaitDone callers resume only
		/// once every handler has returned. Each further call repeats all the callbacks.
		/// </summary>
		public void FireComplete()
		{
			isCompleted = true;
            OnProgress(100);
            OnComplete(EventArgs.Empty);
			SyncCompleted(new SyncCompletedEventArgs(
				asyncState, null, syncResult, ErrorCode, ErrorText, null, 100, null));
			if (resetEvent != null)
			{
				resetEvent.Set();
			}
		}

		/// <summary>
		/// 完成一个现有的任务
		/// </summary>
		/// <param name="changeProgress">是否改变进度</param>
		public void FireComplete(bool changeProgress)
		{
			// Runs the same sequence as FireComplete(), except that the 100 percent progress
			// report is optional.
			isCompleted = true;
			if (changeProgress)
			{
				OnProgress(100);
			}
			OnComplete(EventArgs.Empty);
			SyncCompleted(new SyncCompletedEventArgs(
				asyncState, null, syncResult, ErrorCode, ErrorText, null, 100, null));
			if (resetEvent != null)
			{
				resetEvent.Set();
			}
		}

		protected virtual void SyncCompleted(SyncCompletedEventArgs e)
		{
			if (complete != null)
			{
				complete(owner, e);
			}
		}

		protected virtual void OnComplete(EventArgs e)
		{
			if (Complete != null)
			{
				Complete(this, EventArgs.Empty);
			}
		}


		/// <summary>
		/// The event is created lazily under syncRoot; one made after completion is set at once, so
		/// a late waiter does not block.
		/// </summary>
		public WaitHandle AsyncWaitHandle
		{
			get
			{
				lock (syncRoot)
				{
					if (resetEvent == null)
					{
						resetEvent = new ManualResetEvent(false);
						if (isCompleted)
						{
							resetEvent.Set();
						}
					}
					return resetEvent;
				}
			}
		}

		/// <summary>
		/// Reports the same flag as IsCompleted.
		/// </summary>
		public bool CompletedSynchronously
		{
			get
			{
				lock (syncRoot)
				{
					return isCompleted;
				}
			}
		}

		public bool IsCompleted
		{
			get
			{
				lock (syncRoot)
				{
					return isCompleted;
				}
			}
		}

		public bool UserAbort
		{
			get
			{
				// True after Cancel, or when SyncResult has been set to Cancelled directly.
				return (isCancelled || syncResult == SyncResult.Cancelled);
			}
		}

		public bool IsSuccessCompleted
		{
			get
			{
				return (isCompleted && syncResult == SyncResult.Success);
			}
		}

		public bool IsCancelled
		{
			get
			{
				return UserAbort;
			}
		}

		public object AsyncState
		{
			get
			{
				return asyncState;
			}
		}

		public object SyncRoot
		{
			get
			{
				return syncRoot;
			}
		}

		public int ProgressPercentage
		{
			get
			{
				if (IsCompleted)
				{
					return 100;
				}
				return progressPercentage;
			}
		}
	}

	#endregion

	#region AsyncExecuteNewTask

	/// <summary>
	/// Has the same life cycle as AsyncExecuteTask, but Execute has no exception handling, so an
	/// exception reaches its caller, and completion waits for TotalTasks calls to FireComplete.
	/// </summary>
	public class AsyncExecuteNewTask : ICmdAsyncTask, IAsyncTask, IAsyncResult, ICommand, IProgress, ITaskProgresser, IDisposable
	{
		protected object owner;
		protected SyncCompletedHandler complete;
		// 执行结果
		protected SyncResult syncResult = SyncResult.Unknown;
		// 错误信息
		protected string errorText = string.Empty;
		private int errorCode = 0;

		// 进度值
		private int progressPercentage;

		// 进度改变事件
		public event ProgressChangedEventHandler ProgressChanged;
		// 完成事件
		public event EventHandler Complete;
		// 开始执行
		public event EventHandler Executing;
		// 结束执行
		public event EventHandler Executed;

		// 线程同步栓
		private readonly object syncRoot = new Object();
		// 异步状态信息
		private object asyncState;
		// 是否完成
		private bool isCompleted = false;
		// 是否开始被执行
		private bool executed = false;
		// 事件通知栓
		protected ManualResetEvent resetEvent;

		/// <summary>
		/// Number of FireComplete calls still needed before completion; if it is left at 0, the
		/// first call takes it to -1 and completes the task.
		/// </summary>
		private int totalTasks;

		public AsyncExecuteNewTask(object owner, object asyncState, SyncCompletedHandler complete)
			: this(asyncState)
		{
			this.owner = owner;
			this.complete = complete;
		}

		public AsyncExecuteNewTask(object asyncState)
		{
			this.asyncState = asyncState;
		}

		~AsyncExecuteNewTask()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Dispose of managed resources here.
				// 释放线程事件
				if (resetEvent != null)
				{
					resetEvent.Close();
					resetEvent = null;
				}
			}
		}

		public void Execute()
		{
			bool abort;
			lock (syncRoot)
			{
				executed = true;
				abort = UserAbort;
			}
			if (!abort)
			{
				OnExecuting(EventArgs.Empty);
				OnExecute();
				OnExecuted(EventArgs.Empty);
			}
		}

		protected virtual void OnExecuting(EventArgs e)
		{
			if (Executing != null)
			{
				Executing(this, e);
			}
		}

		protected virtual void OnExecuted(EventArgs e)
		{
			if (Executed != null)
			{
				Executed(this, e);
			}
		}

		protected virtual void OnExecute()
		{
		}

		public SyncResult SyncResult
		{
			get
			{
				return syncResult;
			}
			set
			{
				syncResult = value;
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

		public int ErrorCode
		{
			get
			{
				return errorCode;
			}
			set
			{
				errorCode = value;
			}
		}

		public void OnProgress(int percent)
		{
			progressPercentage = percent;
			if (ProgressChanged != null)
			{
				ProgressChanged(this, new ProgressChangedEventArgs(percent, asyncState));
			}
		}

		public int TotalTasks
		{
			get
			{
				return totalTasks;
			}
			set
			{
				totalTasks = value;
			}
		}

		public virtual void Cancel()
		{
			lock (syncRoot)
			{
				if (!isCompleted)
				{
					// Zeroing the count lets the FireComplete call below take it to -1 and
					// complete the task at once.
					totalTasks = 0;
					syncResult = SyncResult.Cancelled;
					errorText = "UserAbort";
					if (!executed)
					{
						FireComplete();
					}
				}
			}
		}

		public virtual bool WaitDone()
		{
			return WaitDone(Timeout.Infinite);
		}

		public virtual bool WaitDone(int millisecondsTimeout)
		{
			if (!isCompleted)
			{
				AsyncWaitHandle.WaitOne(millisecondsTimeout, false);
			}
			return syncResult == SyncResult.Success;
		}

		/// <summary>
		/// Each call counts down one sub-task. The callbacks happen on every call, but the task is
		/// completed and waiters are released only when the count reaches 0 or below. For example,
		/// with TotalTasks = 3 the third call sets the handle. No progress of 100 is reported here.
		/// </summary>
		public void FireComplete()
		{
			totalTasks--;
			if (totalTasks <= 0)
				isCompleted = true;
			OnComplete(EventArgs.Empty);
			// Unlike AsyncExecuteTask, the event args carry null instead of asyncState, and they
			// are sent for every sub-task, not only the last one.
			SyncCompleted(new SyncCompletedEventArgs(
				null, null, syncResult, ErrorCode, ErrorText, null, 100, null));
			if (resetEvent != null && totalTasks <= 0)
			{
				resetEvent.Set();
			}
		}

		protected virtual void SyncCompleted(SyncCompletedEventArgs e)
		{
			if (complete != null)
			{
				complete(owner, e);
			}
		}

		protected virtual void OnComplete(EventArgs e)
		{
			if (Complete != null)
			{
				Complete(this, EventArgs.Empty);
			}
		}


		public WaitHandle AsyncWaitHandle
		{
			get
			{
				lock (syncRoot)
				{
					if (resetEvent == null)
					{
						resetEvent = new ManualResetEvent(false);
						if (isCompleted)
						{
							resetEvent.Set();
						}
					}
					return resetEvent;
				}
			}
		}

		public bool CompletedSynchronously
		{
			get
			{
				lock (syncRoot)
				{
					return isCompleted;
				}
			}
		}

		public bool IsCompleted
		{
			get
			{
				lock (syncRoot)
				{
					return isCompleted;
				}
			}
		}

		public bool UserAbort
		{
			get
			{
				// There is no separate cancel flag here, so UserAbort reflects only SyncResult;
				// setting SyncResult to another value clears it.
				return syncResult == SyncResult.Cancelled;
			}
		}

		public bool IsSuccessCompleted
		{
			get
			{
				return (isCompleted && syncResult == SyncResult.Success);
			}
		}

		public bool IsCancelled
		{
			get
			{
				return UserAbort;
			}
		}

		public object AsyncState
		{
			get
			{
				return asyncState;
			}
		}

		public object SyncRoot
		{
			get
			{
				return syncRoot;
			}
		}

		/// <summary>
		/// Reads 100 once the countdown has finished; until then it returns the last value passed
		/// to OnProgress.
		/// </summary>
		public int ProgressPercentage
		{
			get
			{
				if (IsCompleted)
				{
					return 100;
				}
				return progressPercentage;
			}
		}
	}

	#endregion
}
