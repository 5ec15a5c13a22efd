/*
 * Each method reads from offset 0 or writes into a fresh array. For example, ToUInt16 on 01 02
 * gives 0x0102, and an array that is too short throws ArgumentOutOfRangeException.
 */
namespace Privito.Common.Bytes
{
  /// <summary>
  /// Extension forms of the big-endian ByteConverter members.
  /// </summary>
  public static class ByteExtensions
  {
    public static ushort ToUInt16(this byte[] bytes) => ByteConverter.ToUInt16(bytes);
    public static uint ToUInt32(this byte[] bytes) => ByteConverter.ToUInt32(bytes);
    public static byte[] GetBytes(this ushort value) => ByteConverter.GetBytes(value);
    public static byte[] GetBytes(this uint value) => ByteConverter.GetBytes(value);
  }
}
