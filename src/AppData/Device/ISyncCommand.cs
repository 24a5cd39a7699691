namespace ZALRELIN.AppData.Device
{
	#region ICmdAsyncTask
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
}
