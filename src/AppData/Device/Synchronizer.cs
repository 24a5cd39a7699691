using System;
using System.Collections;
using System.Threading;
using System.ComponentModel;
using System.Security;
using System.Security.Permissions;

namespace ZALRELIN.AppData.Device
{
	/// <summary>
	/// 命令执行前的事件参数
	/// </summary>
	public class CommadExecuteArgs : EventArgs
	{
		// 是否取消执行
		private bool cancel;
		// 要执行的命令
		private ICommand command;

		internal CommadExecuteArgs(ICommand cmd)
		{
			cancel = false;
			command = cmd;
		}

		internal CommadExecuteArgs(bool cancel, ICommand cmd)
		{
			this.cancel = cancel;
			command = cmd;
		}

		/// <summary>
		/// 取得或设置是否取消执行命令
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
		/// 取得要执行的命令
		/// </summary>
		public ICommand Commmad
		{
			get
			{
				return command;
			}
		}
	}

	/// <summary>
	/// 表示将方法调用封送到UI线程上。它允许安全的从非UI线程调用TextBox的Text属性。
	/// 类似于System.ComponentModel.ISynchronizeInvoke
	/// </summary>
	public class Synchronizer : ISynchronizeInvoke, IDisposable
	{
		#region 内部类：WorkThread

		/// <summary>
		/// Runs queued commands one at a time, either on one dedicated background thread or on a
		/// thread-pool thread that drains the queue and then exits.
		/// </summary>
		private class WorkThread : IDisposable
		{
			// 工作线程
			private Thread workingThread;

			private ApartmentState threadApartment;
			// 线程停止标志
			private bool isEndLoop;
			// 事件通知栓
			protected AutoResetEvent resetEvent;
			// 工作项目列表
			private Queue workItemQueue;
			// 所属者
			private Synchronizer owner;

			private bool useThreadPool;
			private object syncRoot;
			// 线程池方式下正在执行队列的线程
			private int drainThreadId;

			// 线程等待结束标志访问同步栓
			private readonly object endLoopSyncRoot = new Object();

			public WorkThread(Synchronizer owner, ApartmentState state, bool autoStart, bool useThreadPool, object syncRoot)
			{
				this.owner = owner;
				isEndLoop = true;

				this.syncRoot = syncRoot;
				if (syncRoot == null)
				{
					this.syncRoot = new object();
				}

				// 线程列表
				workingThread = null;
				// 通知重置
				resetEvent = new AutoResetEvent(false);
				// 工作队列
				workItemQueue = new Queue();

				threadApartment = state;

				this.useThreadPool = useThreadPool;
				// Non-pooled mode starts the dedicated thread here only when autoStart is true.
				// Synchronizer passes false, so Start must be called before queued commands run.
				if (!useThreadPool & autoStart)
				{
					//启动线程
					Start();
				}
			}

			~WorkThread()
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
					Stop();
				}
			}

			public void Start()
			{
				if (!useThreadPool)
				{
					EndLoop = false;
					if (workingThread == null)
					{
						CreateWorkingThread();
					}
					workingThread.Start();
				}
				else
				{
					ThreadPool.QueueUserWorkItem(new WaitCallback(ThreadProc));
				}
			}

			public void Stop()
			{
				if (!useThreadPool)
				{
					// A thread that never started or has already finished needs no signal or join.
					if (workingThread == null || !workingThread.IsAlive)
					{
						return;
					}
					EndLoop = true;
					resetEvent.Set();
					// 等得线程退出
					workingThread.Join();

					if (resetEvent != null)
					{
						resetEvent.Close();
					}
				}
				else
				{
					EndLoop = true;
				}
			}

			/// <summary>
			/// 创建线程
			/// </summary>
			private	void CreateWorkingThread()
			{
				workingThread = new Thread(new ParameterizedThreadStart(ThreadProc));
				workingThread.IsBackground = true;
				workingThread.SetApartmentState(threadApartment);
				workingThread.Name = "Synchronizer Worker Thread";
			}

			/// <summary>
			/// 线程执行
			/// </summary>
            public void ThreadProc(object param)
			{
				ICommand invoker;
				drainThreadId = Thread.CurrentThread.ManagedThreadId;
				while (!EndLoop)
				{
					// 从工作项目列表中取命令
					while (!QueueEmpty)
					{
						if (EndLoop)
						{
							return;
						}
						invoker = null;
						lock (workItemQueue.SyncRoot)
						{
							// RemoveTask may have emptied the queue since the check above.
							if (workItemQueue.Count > 0)
							{
								invoker = (ICommand)workItemQueue.Dequeue();
							}
						}
						// 执行命令
						lock (syncRoot)
						{
							if (invoker != null)
							{
								CommadExecuteArgs args = new CommadExecuteArgs(invoker);
								owner.OnTaskExecuting(args);
								if (!args.Cancel)
								{
									// A command that throws is traced, and the worker goes on
									// with the rest of the queue.
									try
									{
										invoker.Execute();
									}
									catch (Exception e)
									{
										System.Diagnostics.Trace.WriteLine("Synchronizer execute exception: " + e.Message);
										System.Diagnostics.Trace.Write(e.StackTrace);
									}
								}
							}
						}
						if (QueueEmpty)
						{
							// 空时触发
							owner.OnQueueEmpty(EventArgs.Empty);
						}
					}

					// 线程等待通知
					if (useThreadPool)
					{
						// The drain ends only while the queue is still empty under its lock, so
						// EnqueueTask either sees it running or starts a new one.
						lock (workItemQueue.SyncRoot)
						{
							if (workItemQueue.Count == 0)
							{
								drainThreadId = 0;
								EndLoop = true;
							}
						}
					}
					else
					{
						resetEvent.WaitOne();
					}
				}
			}

			/// <summary>
			/// 插入任务
			/// </summary>
			/// <param name="task"></param>
			public void EnqueueTask(ICommand task)
			{
				lock (workItemQueue.SyncRoot)
				{
					workItemQueue.Enqueue(task);
					// In pool mode a new drain is started only when none is running. Otherwise the
					// waiting dedicated thread is woken.
					if (useThreadPool && EndLoop)
					{
						EndLoop = false;
						Start();
					}
					else
					{
						resetEvent.Set();
					}
				}
			}

			/// <summary>
			/// 移出任务
			/// </summary>
			/// <param name="task"></param>
			/// <returns></returns>
			public bool RemoveTask(ICommand task)
			{
				lock (workItemQueue.SyncRoot)
				{
					if (!workItemQueue.Contains(task))
					{
						return false;
					}
					bool isHave = false;
					// The non-generic Queue cannot remove from the middle, so it is refilled
					// without every reference-equal entry, including duplicates. The same queue
					// object is kept, so every thread goes on locking the same SyncRoot.
					System.Collections.Queue tempQueue = new Queue();
					while (workItemQueue.Count > 0)
					{
						object one = workItemQueue.Dequeue();
						if (one != task)
						{
							tempQueue.Enqueue(one);
						}
						else
						{
							isHave = true;
						}
					}
					foreach (object one in tempQueue)
					{
						workItemQueue.Enqueue(one);
					}

					return isHave;
				}
			}

			/// <summary>
			/// 线程执行是否结束
			/// </summary>
			bool EndLoop
			{
				get
				{
					lock (endLoopSyncRoot)
					{
						return isEndLoop;
					}
				}
				set
				{
					lock (endLoopSyncRoot)
					{
						isEndLoop = value;
					}
				}
			}

			/// <summary>
			/// 检查队列是否为空
			/// </summary>
			public bool QueueEmpty
			{
				get
				{
					lock (workItemQueue.SyncRoot)
					{
						if (workItemQueue.Count > 0)
						{
							return false;
						}
						return true;
					}
				}
			}

			/// <summary>
			/// 是否活动
			/// </summary>
			public bool IsStart
			{
				get
				{
					if (useThreadPool || (workingThread != null && workingThread.IsAlive))
					{
						return true;
					}
					return false;
				}
			}

			public int ThreadId
			{
				get
				{
					// In pool mode workingThread stays null: this is then the thread-pool thread
					// draining the queue, or 0 while none is.
					return workingThread != null ? workingThread.ManagedThreadId : drainThreadId;
				}
			}

			public object SyncRoot
			{
				get
				{
					return syncRoot;
				}
			}
		}
		#endregion

		// 工作线程
		private WorkThread workThread;
		// 释放接收
		private bool disposed;

		/// <summary>
		/// 任务执行的方法
		/// </summary>
		public event CommadExecuteHandler TaskExecuting;
		/// <summary>
		/// 任务队列为空时触发
		/// </summary>
		public event EventHandler QueueEmpty;

		#region 构造析构部分

		/// <param name="apartment"></param>
		/// <param name="useThreadPool"></param>
		/// <param name="syncRoot"></param>
		public Synchronizer(ApartmentState apartment, bool useThreadPool,object syncRoot)
		{
			// 每提交一个工作项目就自动启动线程
			// 依用户类型(UI或线程池方式)采用不同的工作方式
			// 参数2 设置为true 表示采用线程池方式
			workThread = new WorkThread(this, apartment, false, useThreadPool, syncRoot);
		}

		~Synchronizer()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			workThread.Dispose();
			GC.SuppressFinalize(this);
			disposed = true;
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		#endregion

		#region		公开方法及属性
		/// <summary>
		/// 启动线程
		/// </summary>
		public void Start()
		{
			if (!workThread.IsStart)
			{
				//启动线程
				workThread.Start();
			}
		}

		/// <summary>
		/// 添加排队工作命令
		/// </summary>
		/// <param name="asyncTask">要执行的命令</param>
		public void BeginInvoke(ICommand asyncTask)
		{
			workThread.EnqueueTask(asyncTask);
		}

		/// <summary>
		/// 从排队列表中移除一个命令.
		/// </summary>
		/// <param name="asyncTask"></param>
		/// <returns>返回是否移除成功的标志值</returns>
		public bool RemoveInvoke(ICommand asyncTask)
		{
			return workThread.RemoveTask(asyncTask);
		}

		/// <summary>
		/// 添加排队工作命令
		/// </summary>
		/// <param name="method">方法代理</param>
		/// <param name="args">方法参数列表</param>
		/// <returns>异步状态对象</returns>
		public IAsyncResult BeginInvoke(Delegate method, object[] args,
			AsyncCallback callback, object asyncState)
		{
			DelegateAsyncTask task = new DelegateAsyncTask(method, args, asyncState, callback);
			workThread.EnqueueTask(task);
			return task;
		}

		/// <summary>
		/// 添加排队工作命令
		/// </summary>
		/// <param name="method">方法代理</param>
		/// <param name="args">方法参数列表</param>
		/// <returns>异步状态对象</returns>
		public IAsyncResult BeginInvoke(Delegate method, object[] args)
		{
			return BeginInvoke(method, args, null, null);
		}

		/// <summary>
		/// 等待与得到执行方法的返回值
		/// </summary>
		/// <param name="result">执行方法自动返回的异步状态对象</param>
		/// <returns>执行方法的返回值</returns>
		public object EndInvoke(IAsyncResult result)
		{
			// This blocks until the command has run. Calling it from the worker thread itself
			// would never return, because the command waits behind the caller.
			result.AsyncWaitHandle.WaitOne();
			return ((DelegateAsyncTask)result).MethodReturnedValue;
		}

		/// <summary>
		/// 添加命令，并等待返回
		/// </summary>
		/// <param name="method">方法代理</param>
		/// <param name="args">方法形参链</param>
		/// <returns></returns>
		public object Invoke(Delegate method, object[] args)
		{
			IAsyncResult result = BeginInvoke(method, args);
			return EndInvoke(result);
		}

		/// <summary>
		/// 取得当前线程是否为工作线程
		/// </summary>
		public bool InvokeRequired
		{
			get
			{
				// This is false only on the worker thread, where a command can run directly.
				return Thread.CurrentThread.ManagedThreadId != workThread.ThreadId;
			}
		}

		/// <summary>
		/// 是否已释放
		/// </summary>
		public bool Disposed
		{
			get
			{
				return disposed;
			}
		}

		/// <summary>
		/// 取得任务队列是否为空的标志值
		/// </summary>
		public bool IsQueueEmpty
		{
			get
			{
				return workThread.QueueEmpty;
			}
		}

		/// <summary>
		/// 取得线程工作状态
		/// </summary>
		public bool IsActive
		{
			get
			{
				return workThread.IsStart;
			}
		}

		/// <summary>
		/// 取得同步对象。
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return workThread.SyncRoot;
			}
		}

		protected virtual void OnQueueEmpty(EventArgs e)
		{
			if (QueueEmpty != null)
			{
				QueueEmpty(this, e);
			}
		}

		protected virtual void OnTaskExecuting(CommadExecuteArgs e)
		{
			if (TaskExecuting != null)
			{
				TaskExecuting(this, e);
			}
		}

		#endregion
	}

	/// <summary>
	/// 异步方法调用的异步状态自动创建
	/// </summary>
	public class DelegateAsyncTask : IAsyncResult, ICommand
	{
		// 异步方法列表
		private object[] args;
		// 异步任务返回值
		private object returnValue;
		// 异步方法指针
		private Delegate method;
		// 异步方法回调函数
		private AsyncCallback callBack;
		// 异步状态管理者
		private object asyncState;
		// 是否完成
		private bool isCompleted;

		/// <summary>
		/// 执行异步工作任务,在其中调用method,并收集相关参数
		/// </summary>
		public void Execute()
		{
			// The event is set even when the delegate throws, so EndInvoke returns. In that case
			// IsCompleted stays false and the callback is skipped.
			try
			{
				returnValue = method.DynamicInvoke(args);
				IsCompleted = true;
				if (callBack != null)
				{
					callBack(this);
				}
			}
			finally
			{
				resetEvent.Set();
			}
		}

		// 线程通知栓
		protected ManualResetEvent resetEvent = new ManualResetEvent(false);
		// 线程同步根
		private readonly object asyncRoot = new Object();

		/// <summary>
		/// 构造DelegateAsyncTask类的示例
		/// </summary>
		/// <param name="method">异步工作任务需要先的方法</param>
		/// <param name="args">方法的形参列表</param>
		/// <param name="asyncState">异步任务状态管理者</param>
		/// <param name="callBack">异步回调函数</param>
		/// <returns></returns>
		public DelegateAsyncTask(Delegate method, object[] args, object asyncState, AsyncCallback callBack)
		{
			AsyncState = asyncState;
			this.method = method;
			this.args = args;
			this.callBack = callBack;
		}

		/// <summary>
		/// 构造DelegateAsyncTask类的示例
		/// </summary>
		/// <param name="method">异步工作任务需要先的方法</param>
		/// <param name="args">方法的形参列表</param>
		/// <param name="asyncState">异步任务状态管理者</param>
		/// <returns></returns>
		public DelegateAsyncTask(Delegate method, object[] args, object asyncState)
			: this(method, args, asyncState, null)
		{

		}

		/// <summary>
		/// 获得异步方法的返回值
		/// </summary>
		public object MethodReturnedValue
		{
			get
			{
				return returnValue;
			}
		}

		#region IAsyncResult 成员

		/// <summary>
		/// 取得当前异步操作的用户自定义状态
		/// </summary>
		public object AsyncState
		{
			get
			{
				return asyncState;
			}
			protected set
			{
				asyncState = value;
			}
		}

		/// <summary>
		/// 得到当前异步工作任务的异步状态管理者
		/// </summary>
		public WaitHandle AsyncWaitHandle
		{
			get
			{
				return resetEvent;
			}
		}

		/// <summary>
		/// 返回表示异步操作是否同步完成的值
		/// </summary>
		public bool CompletedSynchronously
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// 返回表示异步操作是否已完成的值
		/// </summary>
		public bool IsCompleted
		{
			get
			{
				lock (asyncRoot)
				{
					return isCompleted;
				}
			}
			protected internal set
			{
				lock (asyncRoot)
				{
					isCompleted = value;
				}
			}
		}

		#endregion
	}
}
