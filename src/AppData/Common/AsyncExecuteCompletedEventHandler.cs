namespace ZALRELIN.AppData.Common
{
	/// <summary>
	/// AsyncExecuteCompletedEventHandler class.
	/// </summary>    
    public delegate void AsyncExecuteCompletedEventHandler(object sender, AsyncExecuteCompletedEventArgs e);
}
