/*
 * Swaps numbers between host order and big-endian order through IPAddress.HostToNetworkOrder. On a
 * big-endian host, every method returns its input unchanged.
 */
using System.Net;

namespace System
{
	/// <summary>
	/// Converts numbers between the host's byte order and network (big-endian) order.
	/// </summary>
	public static class BitUtils
	{
		public static short HostToNetworkOrder(short value)
		{
			return IPAddress.HostToNetworkOrder(value);
		}

		public static int HostToNetworkOrder(int value)
		{
			return IPAddress.HostToNetworkOrder(value);
		}

		public static long HostToNetworkOrder(long value)
		{
			return IPAddress.HostToNetworkOrder(value);
		}

		public static ushort HostToNetworkOrder(ushort value)
		{
			// Unsigned values are reinterpreted as signed of the same width and back, keeping
			// every bit. For example, 0xFEDC becomes 0xDCFE on a little-endian host.
			return (ushort)IPAddress.HostToNetworkOrder((short)value);
		}

		public static uint HostToNetworkOrder(uint value)
		{
			return (uint)IPAddress.HostToNetworkOrder((int)value);
		}

		public static ulong HostToNetworkOrder(ulong value)
		{
			return (ulong)IPAddress.HostToNetworkOrder((long)value);
		}

		public static float HostToNetworkOrder(float value)
		{
			// The float's 4 bytes are read as an int, swapped, and turned back into a float.
			return BitConverter.ToSingle(BitConverter.GetBytes(HostToNetworkOrder(BitConverter.ToInt32(BitConverter.GetBytes(value), 0))), 0);
		}

		public static double HostToNetworkOrder(double value)
		{
			// The double's 64 bits are swapped as a long and turned back into a double.
			return BitConverter.Int64BitsToDouble(HostToNetworkOrder(BitConverter.DoubleToInt64Bits(value)));
		}

		/// <summary>
		/// A byte swap is its own inverse, so each NetworkToHostOrder calls the matching
		/// HostToNetworkOrder.
		/// </summary>
		public static short NetworkToHostOrder(short value)
		{
			return HostToNetworkOrder(value);
		}

		public static int NetworkToHostOrder(int value)
		{
			return HostToNetworkOrder(value);
		}

		public static long NetworkToHostOrder(long value)
		{
			return HostToNetworkOrder(value);
		}

		public static ushort NetworkToHostOrder(ushort value)
		{
			return HostToNetworkOrder(value);
		}

		public static uint NetworkToHostOrder(uint value)
		{
			return HostToNetworkOrder(value);
		}

		public static ulong NetworkToHostOrder(ulong value)
		{
			return HostToNetworkOrder(value);
		}
	}
}
