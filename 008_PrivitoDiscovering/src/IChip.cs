/*
 * Read-only view of one discovered chip: its identity, address, type, side, firmware and services.
 * Flash, both partner chips and the APhy partner port id can be null.
 */
using Privito.Abstractions;
using Privito.Communication;

namespace Privito.Discovering;

public interface IChip
{
    string Name { get; }
    string FullName { get; }
    NetworkAddress Address { get; }
    bool IsLocal { get; }
    ChipFamily Family { get; }
    ChipType Type { get; }
    byte Revision { get; }
    ChipSide Side { get; }
    ChipGender Gender { get; }
    IFirmware Firmware { get; }
    IAPhyApp APhyApp { get; }
    ChipIdentity UniqueId { get; }
    UsbMode Usb2Mode { get; }
    UsbMode Usb3Mode { get; }
    IFlash? Flash { get; }
    IChip? HdbtPartner { get; }
    IChip? APhyPartner { get; }
    ushort? APhyPartnerPortId { get; }
}
