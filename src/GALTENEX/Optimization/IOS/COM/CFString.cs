/*
 * Wraps a native CoreFoundation string handle and copies its UTF-16 characters into a managed
 * string on ToString. The class itself never releases the handle.
 */
using System;

namespace GALTENEX.Optimization.IOS.COM
{
	/// <summary>
	/// A CoreFoundation string that native code owns.
	/// </summary>
	public class CFString
	{
		private IntPtr handle;

		public CFString(IntPtr handle)
		{
			this.handle = handle;
		}

		public override string ToString()
		{
			long length = CoreFoundation.CFStringGetLength(handle);
			char[] buffer = new char[length];
			// Location is left at 0, so the range covers the whole string.
			CoreFoundation.CFRange range = new CoreFoundation.CFRange();
			range.Length = length;
			CoreFoundation.CFStringGetCharacters(handle, range, buffer);
			return new string(buffer);
		}
	}
}
