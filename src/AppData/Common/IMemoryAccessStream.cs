using System;
using System.Runtime.InteropServices;

namespace ZALRELIN.AppData.Common
{ 
    /// <summary>
	/// IMemoryAccessStream class.
	/// </summary>
	[ComImport]
	[ComVisible(true)]
	[Guid("C381AFBD-ACF1-43DB-B5EE-A69F42DB0863")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IMemoryAccessStream
	{
		/// <summary>
		/// Reads data from the memory block.
		/// </summary>		
		/// <param name="buf">
		/// An array of bytes to overwrite the data from memory.
		/// </param>
		/// <param name="len">
		/// The number of bytes to be read.
		/// </param>
		/// <returns>The total number of bytes read from the memory block.</returns>
        int Read([In] IntPtr buf, [In] int len);

		/// <summary>
		/// Writes data to the memory block.
		/// </summary>		
		/// <param name="buf">
		/// A byte array that contains the data to be saved in memory.
		/// </param>
		/// <param name="len">
		/// The number of bytes to be written.
		/// </param>	
        int Write([In] IntPtr buf, [In] int len);
	}
}
