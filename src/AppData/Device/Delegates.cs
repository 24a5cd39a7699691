namespace ZALRELIN.AppData.Device
{
	/// <summary>    
	/// AsyncTaskWorkCallback class.
	/// </summary>	
	public delegate bool AsyncTaskWorkCallback(AsyncTask sender, object userState);
}
