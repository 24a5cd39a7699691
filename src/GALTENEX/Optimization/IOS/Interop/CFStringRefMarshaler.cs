/*
 * Lets interop calls pass .NET strings as CoreFoundation string references. The runtime gets the
 * shared marshaler from GetInstance, creates the native string in MarshalManagedToNative and frees
 * it in CleanUpNativeData.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using GALTENEX.Optimization.IOS.COM;

namespace GALTENEX.Optimization.IOS.Interop
{
	[Obfuscation(ApplyToMembers = false)]
	public sealed class CFStringRefMarshaler : ICustomMarshaler
	{
		private static CFStringRefMarshaler instance;

		public CFStringRefMarshaler()
		{
		}

		public IntPtr MarshalManagedToNative(object managedObj)
		{
			if (managedObj == null) return IntPtr.Zero;
			string s = managedObj as string;
			// An empty string maps to IntPtr.Zero, the same as null.
			if (string.IsNullOrEmpty(s)) return IntPtr.Zero;
			// s.Length counts UTF-16 code units, so "héllo" passes 5.
			return CoreFoundation.CFStringCreateWithCharacters(IntPtr.Zero, s, s.Length);
		}

		public object MarshalNativeToManaged(IntPtr pNativeData)
		{
			if (pNativeData == IntPtr.Zero) return null;
			CFString str = new CFString(pNativeData);
			return str.ToString();
		}

		public void CleanUpNativeData(IntPtr pNativeData)
		{
			// Releases the string that MarshalManagedToNative created.
			if (pNativeData != IntPtr.Zero)
			{
				CoreFoundation.CFRelease(pNativeData);
			}
		}

		public void CleanUpManagedData(object managedObj)
		{
		}

		public int GetNativeDataSize()
		{
			// -1 tells the runtime that the native data has no fixed size.
			return (-1);
		}

		[Obfuscation]
		public static ICustomMarshaler GetInstance(string cookie)
		{
			// The cookie is ignored, and every call shares one instance.
			if (instance == null)
			{
				instance = new CFStringRefMarshaler();
			}
			return instance;
		}
	}
}
