/*
 * Extension methods on Stream, placed in System.IO so that any file importing that namespace sees
 * them. They cover buffered copying to a stream or file, a UTF-8 check over the whole stream,
 * SHA-1 and MD5 digests, and reads and writes split into chunks of at most SOCKET_SEND_RECV_SIZE
 * bytes. Copying and hashing start at the stream's current position, while IsUTF8Encoding scans
 * from the start and restores the position. The CopyTo overloads all end in one validating
 * overload and InternalCopyTo, and ReadBytes wraps FixSizeRead.
 */
using System;
using System.IO;
using System.Security.Cryptography;
namespace System.IO
{
	public static class StreamHelper
	{
		/// <summary>256K</summary>
		public const int DefaultBufferSize = 262144;
		/// <summary>64K </summary>
		public const int SOCKET_SEND_RECV_SIZE = 65536;
		/// <summary>256M </summary>
		public const int SOCKET_SEND_RECV_MAX_SIZE = 268435456;
		#region Copy
		/// <summary>
		/// Copy Stream to destination Stream With Default Buffer(StreamHelper.DefaultBufferSize)
		/// </summary>
		/// <param name="This">Source Stream</param>
		/// <param name="destination">Destination Stream</param>
		public static void CopyTo(this Stream This, Stream destination)
		{
			// Where Stream defines its own CopyTo, a call such as stream.CopyTo(dest) binds to
			// that instance method, since instance methods win over extensions; this body runs
			// when called as StreamHelper.CopyTo.
			CopyTo(This, destination, DefaultBufferSize);
		}
		/// <summary>
		/// Copy the Stream content to a destination file With Default Buffer(StreamHelper.DefaultBufferSize)
		/// </summary>
		/// <param name="This">Source Stream</param>
		/// <param name="destinationPath">Destination file path</param>
		public static void CopyTo(this Stream This, string destinationPath)
		{
			CopyTo(This, destinationPath, DefaultBufferSize);
		}
		/// <summary>
		/// File.Create creates or truncates the file, and the using closes it even when the copy
		/// throws; copying starts at the source's current position.
		/// </summary>
		public static void CopyTo(this Stream This, string destinationPath, int bufferSize)
		{
			using (Stream destination = File.Create(destinationPath))
			{
				CopyTo(This, destination, bufferSize);
			}
		}
		/// <summary>
		/// Copy Stream to destination Stream With the given buffer size.
		/// </summary>
		/// <param name="This">Source Stream</param>
		/// <param name="destination">Destination Stream</param>
		/// <param name="bufferSize">buffer size</param>
		public static void CopyTo(this Stream This, Stream destination, int bufferSize)
		{
			// Checks run in this order, so a non-positive buffer size is reported before a null
			// destination. A stream that can neither read nor write is treated as closed and
			// reported as ObjectDisposedException before the plain capability checks.
			if (bufferSize <= 0) throw new ArgumentOutOfRangeException("bufferSize", "Argument Out Of Range NeedPosNum");
			if (destination == null) throw new ArgumentNullException("destination");
			if (!This.CanRead && !This.CanWrite) throw new ObjectDisposedException("Source", "Stream Closed");
			if (!destination.CanRead && !destination.CanWrite) throw new ObjectDisposedException("destination", "Stream Closed");
			if (!This.CanRead) throw new NotSupportedException("Not Supported Unreadable Stream");
			if (!destination.CanWrite) throw new NotSupportedException("Not Supported Unwritable Stream");
			StreamHelper.InternalCopyTo(This, destination, bufferSize);
		}
		/// <summary>
		/// Reads until Read returns 0 and writes exactly the bytes each read returned. For example,
		/// 600 KiB left in the source with the default buffer is written as 256 KiB, 256 KiB and 88
		/// KiB if each read fills the buffer. Nothing is flushed and neither position is reset.
		/// </summary>
		private static void InternalCopyTo(Stream sourceStream, Stream destStream, int bufferSize)
		{
			int read;
			byte[] buffer = new byte[bufferSize];
			while ((read = sourceStream.Read(buffer, 0, buffer.Length)) > 0)
			{
				destStream.Write(buffer, 0, read);
			}
		}
		#endregion
		#region IsUTF8Encoding 判断输入流是否为UTF8编码
		/// <summary>
		/// 判断输入流是否为UTF8编码 
		/// </summary>
		/// <param name="inputStream"></param>
		/// <returns></returns>
		public static bool IsUTF8Encoding(this Stream inputStream)
		{
			// isUTF8Body turns false as soon as any byte has its high bit set, so it tracks
			// whether every byte is ASCII; the method returns its negation.
			bool isUTF8Body = true;
			// The stream must be seekable, since its position is read here and set to 0; the
			// finally restores it even on an early return.
			long lastPosition = inputStream.Position;
			try
			{
				inputStream.Position = 0;
				int leftToRead = 0;
				byte[] readByte = new byte[1];
				// Reads one byte per step; leftToRead counts the continuation bytes still owed by
				// the current multi-byte sequence.
				for (int i = 0; i < inputStream.Length; i++)
				{
					inputStream.Read(readByte, 0, 1);
					var c = readByte[0];
					if ((c & 0x80) == 0x80)
					{
						isUTF8Body = false;
					}
					// A lead byte from 0xC0 to 0xDF owes one continuation byte, 0xE0 to 0xEF owes
					// two, and 0xF0 to 0xF4 owes three; any other byte with the high bit set
					// cannot start a sequence and ends the check with false.
					if (leftToRead == 0)
					{
						if ((c & 0x80) == 0x0)
						{
							continue;
						}
						else if (CHARBetween(c, 0xC0, 0xdf))
						{
							leftToRead = 1;
							c = (byte)(c << 2);
							while ((c & 0x80) == 0x80)
							{
								c = (byte)(c << 1);
								leftToRead++;
							}
							continue;
						}
						else if (CHARBetween(c, 0xe0, 0xef))
						{
							leftToRead = 2;
							continue;
						}
						else if (CHARBetween(c, 0xf0, 0xf4))
						{
							leftToRead = 3;
							continue;
						}
						return false;
					}
					else
					{
						// While a sequence is open, each byte must fall between 0x80 and 0xBF;
						// e.g. 0xC3 followed by 0x41 returns false.
						if (CHARBetween(c, 0x80, 0xbf))
						{
							leftToRead--;
						}
						else
						{
							return false;
						}
					}
				}
				// A stream that ends inside a sequence fails, e.g. one whose last byte is a lone
				// 0xE2.
				if (leftToRead != 0)
				{
					return false;
				}
			}
			finally
			{
				inputStream.Position = lastPosition;
			}
			// Only lead-byte ranges and continuation counts are checked. Traces: 0x41 0xC3 0xA9
			// returns true; 0x41 0x42 returns false because no byte is non-ASCII; an empty stream
			// also returns false.
			return !isUTF8Body;
		}
		private static bool CHARBetween(byte ch, byte min, byte max)
		{
			return (ch >= min) && (ch <= max);
		}
		#endregion
		#region 摘要算法
		#region 计算SHA1
		/// <summary>
		/// 计算SHA1
		/// </summary>
		/// <param name="This"></param>
		/// <returns></returns>
		public static Byte[] ComputeSHA1(this Stream This)
		{
			// ComputeHash reads from the current position to the end, so rewind first to hash the
			// whole stream; the result is the 20-byte SHA-1 digest.
			using (var sha1 = new SHA1Managed())
			{
				return sha1.ComputeHash(This);
			}
		}
		/// <summary>
		/// 计算SHA1
		/// </summary>
		/// <param name="This"></param>
		/// <param name="upperCase"></param>
		/// <returns></returns>
		public static string ComputeSHA1(this Stream This, bool upperCase)
		{
			// Hex formatting, including letter case, is left to ByteArrayHelper.ToHexString.
			var buffer = ComputeSHA1(This);
			return ByteArrayHelper.ToHexString(buffer, upperCase);
		}
		#endregion
		#region 计算MD5
		/// <summary>
		/// 计算MD5
		/// </summary>
		/// <param name="This"></param>
		/// <returns></returns>
		public static Byte[] ComputeMD5(this Stream This)
		{
			// Follows the same position rule as ComputeSHA1 and returns the 16-byte MD5 digest.
			using (var md5 = MD5.Create())
			{
				return md5.ComputeHash(This);
			}
		}
		/// <summary>
		/// 计算MD5
		/// </summary>
		/// <param name="This"></param>
		/// <param name="upperCase"></param>
		/// <returns></returns>
		public static string ComputeMD5(this Stream This, bool upperCase)
		{
			var buffer = ComputeMD5(This);
			return ByteArrayHelper.ToHexString(buffer, upperCase);
		}
		#endregion
		#endregion
		#region FixSizeRead FixSizeWrite
		/// <summary>
		/// From This stream read bytes.
		/// </summary>
		/// <param name="This"></param>
		/// <param name="count"></param>
		/// <returns></returns>
		public static byte[] ReadBytes(this Stream This, int count)
		{
			// A negative count throws; a count of zero reads nothing and so returns null.
			if (count < 0) throw new ArgumentOutOfRangeException("count");
			byte[] buffer = new byte[count];

			var read = FixSizeRead(This, buffer, 0, count);
			// Returns null when nothing was read, at end of stream or for a null stream
			// (FixSizeRead gives 0 or -1). A short read is copied into a smaller array, e.g. count
			// 10 with 4 bytes left yields a 4-byte array.
			if (read > 0)
			{
				if (read == count) return buffer;

				byte[] rt = new byte[read]; Array.Copy(buffer, rt, read);
				return rt;
			}
			return null;
		}
		/// <summary>
		/// 每次最多读SOCKET_SEND_RECV_SIZE字节，返回读取到的字节数，返回-1表示发生异常。
		/// </summary>
		/// <param name="This"></param>
		/// <param name="buffer">读入缓冲区</param>
		/// <param name="offset">缓冲区 buffer 的偏移量，从该位置开始将字节读入当前流。</param>
		/// <param name="count">读取到此参数指定的字节数。但如果读入缓冲区时达到流的末尾或只读取了一部分可用字节，则读取的字节数可能小于该字节数。</param>
		/// <returns>返回读取到的字节数，返回-1表示发生异常。</returns>
		public static Int32 FixSizeRead(this Stream This, Byte[] buffer, Int32 offset, Int32 count)
		{
			// Each Read asks for at most 64 KiB, and the loop stops at count or when Read returns
			// 0. Example: count 150000 requests 65536, 65536 and 18928 bytes if each read fills
			// its request.
			int bufferLen = count;
			if (count > SOCKET_SEND_RECV_SIZE) bufferLen = SOCKET_SEND_RECV_SIZE;
			int totlen = 0; int current;
			// -1 is returned only for a null stream; exceptions thrown by Read are not caught and
			// reach the caller.
			if (This != null)
			{
				while ((current = This.Read(buffer, offset + totlen, Math.Min(bufferLen, count - totlen))) > 0)
				{
					totlen += current;
					// Stopping here avoids one more Read call with a length of 0.
					if (totlen >= count) break;
				}
			}
			else
			{
				totlen = -1;
			}
			return totlen;
		}
		/// <summary>
		/// 每次最多写SOCKET_SEND_RECV_SIZE字节，返回写入的字节数，返回-1表示发生异常。
		/// </summary>
		/// <param name="This"></param>
		/// <param name="buffer">写入缓冲区</param>
		/// <param name="offset">缓冲区 buffer 的偏移量，从该位置开始将字节读写到当前流。</param>
		/// <param name="count">写入缓冲区时达到流的末尾或只写入了一部分可用字节，则写入的字节数可能小于该字节数。</param>
		/// <returns>返回写入的字节数，返回-1表示发生异常。</returns>
		public static Int32 FixSizeWrite(this Stream This, Byte[] buffer, Int32 offset, Int32 count)
		{
			int bufferLen = count;
			// Above 256 MiB nothing is written and -1 is returned; a null stream, or a zero or
			// negative count, returns 0.
			if (count > SOCKET_SEND_RECV_MAX_SIZE) return -1;  //最大只可以发送256M Bytes
			if (count > SOCKET_SEND_RECV_SIZE) bufferLen = SOCKET_SEND_RECV_SIZE;
			int totlen = 0; int current;
			if (This != null)
			{
				// Writes in chunks of at most 64 KiB, e.g. 150000 bytes as 65536, 65536 and 18928,
				// and returns count; exceptions from Write propagate to the caller.
				while ((current = Math.Min(bufferLen, count - totlen)) > 0)
				{
					This.Write(buffer, offset + totlen, current);
					totlen += current;
					if (totlen >= count) break;
				}
			}
			return totlen;
		}
		#endregion
	}
}
