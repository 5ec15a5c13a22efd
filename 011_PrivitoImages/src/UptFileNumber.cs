/*
 * Packs setup (bits 22–31), board (14–21), device (10–13) and file version (0–9) into one 32-bit
 * value. For example, setup 1, board 2, device 3 and version 4 give 0x408C04.
 */
namespace Privito.Images
{
  public struct UptFileNumber
  {
    readonly uint _value;

    public static readonly UptFileNumber Default;

    public UptFileNumber(uint value) => _value = value;

    public UptFileNumber(ushort setup, byte board, byte device, ushort fileVersion) =>
      _value = ((uint)setup << 22) | ((uint)board << 14) | ((uint)device << 10) | fileVersion;

    public uint Value => _value;

    public ushort Setup =>
      (ushort)((Value & 0xFFC00000u) >> 22);

    public byte Board =>
      (byte)((Value & 0x3FC000u) >> 14);

    public byte Device =>
      (byte)((Value & 0x3C00u) >> 10);

    public ushort FileVersion =>
      (ushort)(Value & 0x3FFu);
  }
}
