namespace ZALRELIN.AppData.Device
{
	#region ICmdAsyncTask
	/// <summary>
	/// 异步任务接口
	/// </summary>
	public interface ICmdAsyncTask : ICommand
	{
		/// <summary>
		/// 线程操作功能接口
		/// </summary>
		object SyncRoot
		{
			get;
		}

		/// <summary>
		/// 取消
		/// </summary>
		void Cancel();

		/// <summary>
		/// 取得一个表示操作是否被取消的值
		/// </summary>
		bool UserAbort
		{
			get;
		}

		/// <summary>
		/// 取得一个表示对象是否已经完成操作的值
		/// </summary>
		bool IsSuccessCompleted
		{
			get;
		}

		/// <summary>
		/// 用于线程处理一个异步操作是否已完成的标志
		/// </summary>
		bool IsCompleted
		{
			get;
		}

		/// <summary>
		/// 取得一个表示异步操作是否完成的值
		/// </summary>
		bool CompletedSynchronously
		{
			get;
		}

		/// <summary>
		/// 取得当前操作的用户状态
		/// </summary>
		object AsyncState
		{
			get;
		}

		/// <summary>
		/// 说明该线程已被取消的属性
		/// </summary>
		bool IsCancelled
		{
			get;
		}

		#region IProgresser 成员

		/// <summary>
		/// 取得操作完成百分比.
		/// </summary>
		int ProgressPercentage
		{
			get;
		}

		#endregion
	}
	#region	ISyncCommand:同步命令接口
	/// <summary>
	/// 同步命令接口
	/// </summary>
	public interface ISyncCommand:ICommand
	{
		/// <summary>
		/// 同步命令执行的结果 
		/// </summary>
		SyncResult SyncResult
		{
			get;set;
		}

		/// <summary>
		/// 执行命令返回错误码
		/// </summary>
		int ErrorCode
		{
			get;set;
		}

		/// <summary>
		/// 执行命令返回的错误信息
		/// </summary>
		string ErrorText
		{
			get;set;
		}
	}

	#endregion
	#endregion

	/// <summary>
	/// 同步执行结果枚举类型
	/// </summary>
	public enum SyncResult 
	{
		/// <summary>
		/// 执行正在进行中
		/// </summary>
		InProgress = 0,

		/// <summary>
		/// 命令执行正常返回
		/// </summary>
		Success = 1,
		
		/// <summary>
		/// 命令执行时出错
		/// </summary>
		Error = 2,
		
		/// <summary>
		/// 执行过程中被用户取消
		/// </summary>
		Cancelled = 3,
	}
}
