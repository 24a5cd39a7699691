/*
 * P/Invoke declarations for CoreFoundation string functions, used to create, measure, read and
 * release native strings.
 */
using System;
using System.Runtime.InteropServices;

namespace GALTENEX.Optimization.IOS.COM
{
	/// <summary>
	/// Calls into Apple's CoreFoundation library.
	/// </summary>
	public static class CoreFoundation
	{
		/// <summary>
		/// Two sequential longs mirror CFRange's location and length as CFIndex values on a 64-bit
		/// process.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct CFRange
		{
			public long Location;
			public long Length;
		}

		/// <summary>
		/// CharSet.Unicode passes the text as UTF-16, so length counts UTF-16 code units.
		/// </summary>
		[DllImport(Constants.CoreFoundationLibrary, CharSet = CharSet.Unicode)]
		public static extern IntPtr CFStringCreateWithCharacters(IntPtr allocator, string chars, long length);

		[DllImport(Constants.CoreFoundationLibrary)]
		internal static extern long CFStringGetLength(IntPtr theString);

		[DllImport(Constants.CoreFoundationLibrary)]
		internal static extern void CFRelease(IntPtr cf);

		/// <summary>
		/// The [Out] attribute makes the filled characters copy back into the managed buffer.
		/// </summary>
		[DllImport(Constants.CoreFoundationLibrary, CharSet = CharSet.Unicode)]
		internal static extern void CFStringGetCharacters(IntPtr theString, CFRange range, [Out] char[] buffer);
	}
}
