/*
 * Reads big-endian floats and doubles from a byte array. It copies the bytes and reverses them on
 * a little-endian host before BitConverter reads them.
 */
namespace System
{
	/// <summary>
	/// Reads numbers stored big-endian in a byte array.
	/// </summary>
	public static class BEBitConverter
	{
		public static float ToSingle(byte[] value, int startIndex)
		{
			return BitConverter.ToSingle(ToHostOrder(value, startIndex, 4), 0);
		}

		public static double ToDouble(byte[] value, int startIndex)
		{
			return BitConverter.ToDouble(ToHostOrder(value, startIndex, 8), 0);
		}

		/// <summary>
		/// Works on a copy, so the caller's array is never reversed in place.
		/// </summary>
		private static byte[] ToHostOrder(byte[] value, int startIndex, int count)
		{
			byte[] bytes = new byte[count];
			Array.Copy(value, startIndex, bytes, 0, count);
			if (BitConverter.IsLittleEndian)
				Array.Reverse(bytes);
			return bytes;
		}
	}
}
