using System.ComponentModel;

namespace ZALRELIN.AppData.Common
{
	/// <summary>
	/// StreamBufferedLevel class.
	/// </summary> 	
	public enum StreamBufferedLevel
	{
		/// <value>
		/// 无缓冲.
		/// </value>		
		None
			,
		/// <value>
		/// 块缓冲.
		/// </value>
		Block
			,
		/// <value>
		/// 完全缓冲.
		/// </value>	
		Full,

		/// <summary>
		/// NoNeed comes after Full, so its implicit value is 3.
		/// </summary>
		NoNeed
	}

	/// <summary>
	/// IBufferedStream interface.
	/// </summary> 	
	public interface IBufferedStream
	{
		/// <summary>
		/// Gets bufferlevel property.
		/// </summary>		
		/// <value>
		/// StreamBufferedLevel.
		/// </value>
		StreamBufferedLevel BufferedLevel
		{
			get;
		}

		/// <summary>
		/// Defines the buffered progress changed event.
		/// </summary>	
		event ProgressChangedEventHandler BufferedProgressChanged;
	}
}
