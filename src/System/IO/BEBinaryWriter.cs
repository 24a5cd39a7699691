/*
 * Writes big-endian binary data through a wrapped BinaryWriter. Numeric values of two or more
 * bytes, floats and doubles included, go through BitUtils.HostToNetworkOrder before the inner
 * writer stores them. Bytes, booleans, characters, strings and byte or char arrays are written
 * unchanged. Close and Dispose both close the inner writer and with it the stream.
 */
using System;
using System.IO;
using System.Text;
using ZALRELIN.AppData.Common;

namespace System.IO
{
	public class BEBinaryWriter : IDisposable
	{
		private BinaryWriter writer;

		public BEBinaryWriter(Stream output)
		{
			writer = new BinaryWriter(output);
		}

		public BEBinaryWriter(Stream output, Encoding encoding)
		{
			writer = new BinaryWriter(output, encoding);
		}

		#region IDisposable Members
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

		public virtual void Close()
		{
			writer.Close();
		}

		/// <summary>
		/// disposing is ignored, so each path closes the writer, which flushes pending output.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			writer.Close();
		}

		public virtual void Flush()
		{
			writer.Flush();
		}

		public virtual long Seek(int offset, SeekOrigin origin)
		{
			// Only an int offset is accepted, so positions past 2 GB cannot be reached from here.
			return writer.Seek(offset, origin);
		}

		public virtual void Write(bool value)
		{
			writer.Write(value);
		}

		public virtual void Write(byte value)
		{
			writer.Write(value);
		}

		public virtual void Write(byte[] buffer)
		{
			writer.Write(buffer);
		}

		public virtual void Write(char[] chars)
		{
			writer.Write(chars);
		}

		public virtual void Write(sbyte value)
		{
			writer.Write(value);
		}

		public virtual void Write(char ch)
		{
			// A char goes through the writer's encoding, so with the default UTF-8 'é' takes two
			// bytes and is not swapped.
			writer.Write(ch);
		}

		public virtual void Write(float value)
		{
			writer.Write(BitUtils.HostToNetworkOrder(value));
		}

		public virtual void Write(double value)
		{
			writer.Write(BitUtils.HostToNetworkOrder(value));
		}

		public virtual void Write(short value)
		{
			writer.Write(BitUtils.HostToNetworkOrder(value));
		}

		public virtual void Write(int value)
		{
			writer.Write(BitUtils.HostToNetworkOrder(value));
		}

		public virtual void Write(long value)
		{
			writer.Write(BitUtils.HostToNetworkOrder(value));
		}

		public virtual void Write(string value)
		{
			// Strings are length-prefixed in BinaryWriter's 7-bit format, which matches
			// BEBinaryReader.ReadString.
			writer.Write(value);
		}

		public virtual void Write(ushort value)
		{
			writer.Write(BitUtils.HostToNetworkOrder(value));
		}

		public virtual void Write(uint value)
		{
			writer.Write(BitUtils.HostToNetworkOrder(value));
		}

		public virtual void Write(ulong value)
		{
			writer.Write(BitUtils.HostToNetworkOrder(value));
		}

		public virtual void Write(byte[] buffer, int index, int count)
		{
			writer.Write(buffer, index, count);
		}

		public virtual void Write(char[] chars, int index, int count)
		{
			writer.Write(chars, index, count);
		}

		public virtual Stream BaseStream
		{
			get
			{
				return writer.BaseStream;
			}
		}
	}
}
