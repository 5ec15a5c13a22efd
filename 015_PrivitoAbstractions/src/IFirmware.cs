/*
 * Firmware image bytes plus chip family, side, version and three mode flags;
 * ResolveSubProductFamily is the only method and takes a ChipType.
 */
namespace Privito.Abstractions
{
    public interface IFirmware
    {
        byte[] Bytes { get; }
        ChipFamily Family { get; }
        ChipSide Side { get; }
        FirmwareVersion Version { get; }
        bool IsWaitState { get; }
        bool IsWaitForHost { get; }
        bool IsSwProtocol { get; }
        void ResolveSubProductFamily(ChipType type);
    }
}
