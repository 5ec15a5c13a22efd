/*
 * Checks the byte helpers against hand-worked values: integers are written and read high byte
 * first, bit fields are taken by mask or by offset and length, and the reader walks a buffer from
 * front to back.
 */
using Privito.Common.Bytes;

namespace Privito.Base.Tests;

public class BytesTests
{
    [Fact]
    public void ByteConverterIsBigEndian()
    {
        Assert.Equal(new byte[] { 0x12, 0x34, 0x56, 0x78 }, ByteConverter.GetBytes(0x12345678u));
        Assert.Equal(new byte[] { 0xFF, 0xFE }, ByteConverter.GetBytes((ushort)0xFFFE));
        var data = new byte[] { 0, 0x80, 0x01, 0, 0, 0 };
        // Reading starts at index 1, so 0x80 is the high byte and 0x01 the low one, giving 0x8001.
        Assert.Equal(0x8001, ByteConverter.ToUInt16(data, 1));
        // The same four bytes as an Int32 give 0x80010000; its top bit makes it negative, hence
        // the unchecked cast.
        Assert.Equal(unchecked((int)0x80010000), ByteConverter.ToInt32(data, 1));
        // -2 as a short is 0xFFFE, written high byte first at indexes 4 and 5.
        ByteConverter.CopyBytes((short)-2, data, 4);
        Assert.Equal(new byte[] { 0, 0x80, 0x01, 0, 0xFF, 0xFE }, data);
        Assert.Equal(0x0000_0001_0000_0002ul, ByteConverter.ToUInt64(1, 2));
        // With true, the two bytes are padded at the front to a four-byte length.
        Assert.Equal(new byte[] { 0, 0, 0xAB, 0xCD }, ByteConverter.Align32(new byte[] { 0xAB, 0xCD }, true));
        var words = new byte[] { 1, 2, 3, 4, 5 };
        // Only the first full four-byte group is reversed; the fifth byte stays where it is.
        ByteConverter.Reverse32BitWords(words);
        Assert.Equal(new byte[] { 4, 3, 2, 1, 5 }, words);
    }

    [Fact]
    public void FieldsByMaskAndByOffset()
    {
        // 0xA5 & 0xF0 is 0xA0, and shifting it down to the mask's lowest bit gives 0xA.
        Assert.Equal((byte)0xA, ByteConverter.ExtractField((byte)0xA5, (byte)0xF0));
        Assert.Equal((byte)0x35, ByteConverter.ApplyField((byte)0xA5, (byte)0x3, (byte)0xF0));
        Assert.Equal(0x7u, ByteConverter.ExtractField(0x00000E00u, 9, 3));
        Assert.Equal(0xFFFF_FFFFu, ByteConverter.ExtractField(0xFFFF_FFFFu, 0, 32));
        // Bits 20 to 23 of 0x12345678 hold 3; writing 0xF there gives 0x12F45678.
        Assert.Equal(0x12F45678u, ByteConverter.ApplyField(0x12345678u, 0xFu, 20u, 4u));
    }

    [Fact]
    public void ByteReaderReadsInOrderAndStopsAtTheEnd()
    {
        var reader = new ByteReader(new byte[] { 1, 0x12, 0x34, (byte)'o', (byte)'k', 0, 0xFF, 0xFF });
        Assert.Equal(1, reader.ReadByte());
        Assert.Equal(0x1234, reader.ReadUInt16());
        Assert.Equal("ok", reader.ReadNullTerminatedString());
        Assert.Equal(6, reader.BytesRead);
        Assert.False(reader.CanRead(4));
        // Only 2 bytes are left, so the four-byte read throws and, as the next line shows,
        // BytesLeft stays at 2.
        Assert.Throws<System.IndexOutOfRangeException>(() => reader.ReadUInt32());
        Assert.Equal(2, reader.BytesLeft);
        Assert.Equal((short)-1, reader.ReadType(typeof(short)));
        Assert.False(reader.CanRead());
    }
}
