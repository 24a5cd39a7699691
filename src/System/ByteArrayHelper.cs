using ZALRELIN.AppData.Common;

namespace System
{
	/// <summary>
	/// byte[] Type Extensions
	/// </summary>
	public static class ByteArrayHelper
	{
		/// <summary>
		/// 两个byte数组是否内容相等
		/// </summary>
		public static bool ContentEquals(this byte[] b1, byte[] b2)
		{
			// Returns false when either side is null, even when both are null.
			if (b1 == null || b2 == null)
			{
				return false;
			}
			if (b1.Length != b2.Length)
			{
				return false;
			}
			// Only reached once the lengths match; the same array needs no byte scan.
			if (b1 == b2)
			{
				return true;
			}
			for (int i = 0; i < b1.Length; i++)
			{
				if (b1[i] != b2[i])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 转化成HEX字符串
		/// </summary>
		public static string ToHexString(this byte[] This)
		{
			return ToHexString(This, false);
		}

		/// <summary>
		/// 转化成HEX字符串
		/// </summary>
		public static string ToHexString(this byte[] This, bool upperCase)
		{
			return ToHexString(This, 0, This == null ? 0 : This.Length, upperCase);
		}

		/// <summary>
		/// count works as an end index: bytes from offset up to, not including, count are encoded,
		/// two digits each, e.g. {0x0A, 0xFF} gives "0aff".
		/// </summary>
		public static string ToHexString(this byte[] This, int offset, int count, bool upperCase)
		{
			if (This == null)
			{
				return null;
			}
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			string format;
			if (upperCase)
			{
				format = "X2";
			}
			else
			{
				format = "x2";
			}
			for (int i = offset; i < count; i++)
			{
				sb.Append(This[i].ToString(format));
			}
			return sb.ToString();
		}

		/// <summary>
		/// 从Hex字符串转化成byte[]
		/// </summary>
		public static byte[] FromHex(string value)
		{
			if (value != null)
			{
				// Each pair of characters becomes one byte, e.g. "0aff" gives {0x0A, 0xFF}.
				byte[] buf = new byte[value.Length / 2];
				for (int i = 0; i * 2 < value.Length; i++)
				{
					buf[i] = Convert.ToByte(value.Substring(i * 2, 2), 16);
				}
				return buf;
			}
			else
			{
				// A null string gives an empty array, not null.
				return new byte[0];
			}
		}

		/// <summary>
		/// 从byte[]转化成指定的类型的struct
		/// </summary>
		public static unsafe object ToStructure(this byte[] This, int startIndex, Type type)
		{
			int len = System.Runtime.InteropServices.Marshal.SizeOf(type);
			// Throws when the struct would read past the end of the array.
			if (len > This.Length - startIndex)
			{
				throw new IndexOutOfRangeException();
			}
			else
			{
				fixed (byte* ptr = This)
				{
					// A negative startIndex reads from the start of the array.
					return System.Runtime.InteropServices.Marshal.PtrToStructure(new IntPtr(ptr + Math.Max(startIndex, 0)), type);
				}
			}
		}

		public static void ReplaceControlChars(this byte[] This, int index, int maxCount, byte replaceChar)
		{
			if (This != null)
			{
				// maxCount limits how many bytes are replaced, not how many are scanned.
				for (int i = index, count = 0; i < This.Length && count < maxCount; i++)
				{
					byte b = This[i];
					// Tab, LF and CR are kept; every other byte below 32 is replaced.
					if (b < 32 && b != '\t' && b != '\n' && b != '\r')
					{
						This[i] = replaceChar;
						count++;
					}
				}
			}
		}

		/// <summary>
		/// Fills memory with zeros
		/// </summary>
		/// <param name="p">The memory to fill</param>
		/// <param name="start">The first position to fill</param>
		/// <param name="count">The position at which filling stops</param>
		public static unsafe void ZeroFill(byte* p, int start, int count)
		{
			Fill(p, start, count, 0);
		}

		/// <summary>
		/// Fills memory with the given value
		/// </summary>
		/// <param name="p">The memory to fill</param>
		/// <param name="start">The first position to fill</param>
		/// <param name="count">The position at which filling stops</param>
		/// <param name="value">The value with which to fill the data</param>
		public static unsafe void Fill(byte* p, int start, int count, byte value)
		{
			// count is the end position, so nothing is written when count <= start.
			for (int i = start; i < count; i++)
			{
				p[i] = value;
			}
		}

		#region 新增的内存复制操作
		/// <summary>
		/// 拷贝内存
		/// </summary>
		public static void Copy(IntPtr src, IntPtr dest, int size)
		{
			NativeMethods.MoveMemory(dest, src, size);
		}
		#endregion
	}
}
