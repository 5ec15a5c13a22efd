/*
 * Detailed chip properties gathered during discovery, covering memory, identity, flash role, link
 * and USB settings, firmware and gender. The nullable members, such as VendorId, the description
 * strings, Flash, Firmware and AieConfiguration, can be null.
 */
using Privito.Abstractions;

namespace Privito.Discovering;

public interface IChipDetails
{
    bool SupportsSafeBurn { get; }
    uint AyalonMemorySize { get; }
    /// <summary>
    /// e.g. 256-Gbit MLC NAND
    /// </summary>
    string AyalonMemoryType { get; }
    VendorId? VendorId { get; }
    string? DeviceDescriptionString { get; }
    ProductType? ProductType { get; }
    string? UserDeviceDescriptionString { get; }
    IFlash? Flash { get; }
    ChipIdentity UniqueChipId { get; }
    FlashAccessRole FlashRole { get; }
    RifDbgSelectorMode? RifDbgSelector { get; }
    bool HdbtEnabled { get; }
    bool FiberEnabled { get; }
    LinkRole LinkRole { get; }
    UsbMode Usb2Mode { get; }
    UsbMode Usb3Mode { get; }
    bool IsHdbtSingleLaneEnabled { get; }
    IFirmware? Firmware { get; }
    ChipGender Gender { get; }
    AieConfiguration? AieConfiguration { get; }
}
