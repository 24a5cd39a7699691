/*
 * Writes one value of each numeric type with BEBinaryWriter and checks some raw bytes. It then
 * reads the values back in the same order with BEBinaryReader.
 */
using System;
using System.IO;
using Xunit;

namespace Security.Tests
{
    public class BigEndianIOTests
    {
        [Fact]
        public void WriterAndReaderRoundTripEveryNumberBigEndian()
        {
            MemoryStream stream = new MemoryStream();
            BEBinaryWriter writer = new BEBinaryWriter(stream);
            writer.Write((short)-2);
            writer.Write(256);
            writer.Write(-3L);
            writer.Write((ushort)0xFEDC);
            writer.Write(0x89ABCDEFu);
            writer.Write(0x0102030405060708UL);
            writer.Write(1.5f);
            writer.Write(-2.25d);
            writer.Flush();

            byte[] bytes = stream.ToArray();
            // -2 as a short is FF FE, and 256 as an int is 00 00 01 00, most significant byte
            // first.
            Assert.Equal(new byte[] { 0xFF, 0xFE, 0x00, 0x00, 0x01, 0x00 }, new ArraySegment<byte>(bytes, 0, 6));
            // Offset 28 is 2+4+8+2+4+8 bytes in, where 1.5f is stored as 0x3FC00000.
            Assert.Equal(new byte[] { 0x3F, 0xC0, 0x00, 0x00 }, new ArraySegment<byte>(bytes, 28, 4));

            BEBinaryReader reader = new BEBinaryReader(new MemoryStream(bytes));
            Assert.Equal((short)-2, reader.ReadInt16());
            Assert.Equal(256, reader.ReadInt32());
            Assert.Equal(-3L, reader.ReadInt64());
            Assert.Equal((ushort)0xFEDC, reader.ReadUInt16());
            Assert.Equal(0x89ABCDEFu, reader.ReadUInt32());
            Assert.Equal(0x0102030405060708UL, reader.ReadUInt64());
            Assert.Equal(1.5f, reader.ReadSingle());
            Assert.Equal(-2.25d, reader.ReadDouble());
        }
    }
}
