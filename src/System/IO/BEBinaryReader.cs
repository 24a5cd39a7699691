/*
 * Reads big-endian binary data by wrapping a BinaryReader. Integer reads take the inner reader's
 * little-endian value and pass it through BitUtils.NetworkToHostOrder. Floating-point reads take
 * raw bytes and decode them with BEBitConverter. Single-byte, boolean, character and string reads
 * pass straight through. Close and Dispose both close the inner reader, which also closes the
 * stream.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using ZALRELIN.AppData.Common;

namespace System.IO
{
	public class BEBinaryReader : IDisposable
	{
		private BinaryReader reader;

		public BEBinaryReader(Stream input)
		{
			reader = new BinaryReader(input);
		}

		public BEBinaryReader(Stream input, Encoding encoding)
		{
			reader = new BinaryReader(input, encoding);
		}

		#region IDisposable Members
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		#endregion

		public void Close()
		{
			reader.Close();
		}

		/// <summary>
		/// The disposing flag is not checked, so both paths close the reader.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			reader.Close();
		}

		public virtual int PeekChar()
		{
			return reader.PeekChar();
		}

		public virtual int Read()
		{
			return reader.Read();
		}

		public virtual int Read(byte[] buffer, int index, int count)
		{
			return reader.Read(buffer, index, count);
		}

		public virtual int Read(char[] buffer, int index, int count)
		{
			return reader.Read(buffer, index, count);
		}

		public virtual bool ReadBoolean()
		{
			return reader.ReadBoolean();
		}

		public virtual byte ReadByte()
		{
			return reader.ReadByte();
		}

		public virtual byte[] ReadBytes(int count)
		{
			return reader.ReadBytes(count);
		}

		public virtual char ReadChar()
		{
			return reader.ReadChar();
		}

		public virtual char[] ReadChars(int count)
		{
			return reader.ReadChars(count);
		}

		public virtual float ReadSingle()
		{
			// Marshal.SizeOf gives 4 here. At end of stream ReadBytes returns fewer bytes instead
			// of throwing, unlike ReadInt32.
			byte[] buf = reader.ReadBytes(Marshal.SizeOf(typeof(float)));
			return BEBitConverter.ToSingle(buf, 0);
		}

		public virtual double ReadDouble()
		{
			byte[] buf = reader.ReadBytes(Marshal.SizeOf(typeof(double)));
			return BEBitConverter.ToDouble(buf, 0);
		}

		public virtual short ReadInt16()
		{
			return BitUtils.NetworkToHostOrder(reader.ReadInt16());
		}

		public virtual int ReadInt32()
		{
			// BinaryReader reads little-endian, so the bytes 00 00 01 02 arrive as 0x02010000
			// before the conversion.
			return BitUtils.NetworkToHostOrder(reader.ReadInt32());
		}

		public virtual long ReadInt64()
		{
			return BitUtils.NetworkToHostOrder(reader.ReadInt64());
		}

		public virtual sbyte ReadSByte()
		{
			return reader.ReadSByte();
		}

		public virtual string ReadString()
		{
			// Strings keep BinaryReader's own format, a 7-bit-encoded length prefix, with no byte
			// swapping.
			return reader.ReadString();
		}

		public virtual ushort ReadUInt16()
		{
			return BitUtils.NetworkToHostOrder(reader.ReadUInt16());
		}

		public virtual uint ReadUInt32()
		{
			return BitUtils.NetworkToHostOrder(reader.ReadUInt32());
		}

		public virtual ulong ReadUInt64()
		{
			return BitUtils.NetworkToHostOrder(reader.ReadUInt64());
		}

		public virtual Stream BaseStream
		{
			get
			{
				return reader.BaseStream;
			}
		}
	}
}
