namespace Privito.Discovering.Hif1;

/// <summary>
/// Bit 0 marks local support and bit 4 marks remote support, so both gives 0x11.
/// </summary>
public enum AyalonModeCapabilitiesStatus : byte
{
    BothSidesNotSupport,
    LocalSupportOnly,
    RemoteSupportOnly = 0b0001_0000,
    BothSidesSupport = 0b0001_0001,
}
