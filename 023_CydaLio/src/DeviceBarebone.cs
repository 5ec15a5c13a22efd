/*
 * Minimal IChip that carries a network address plus discovery results set after construction.
 * Explicit interface members expose the settable data and return fixed placeholders for everything
 * else: empty names and identities, not local, unknown gender and USB modes, revision 0 and empty
 * APhyApp info.
 */
using Privito.Abstractions;
using Privito.Discovering;

namespace CydaLio
{
    /// <summary>
    /// Because the placeholders are explicit interface implementations, they are only visible
    /// through IChip. Code holding the concrete type sees just the settable properties.
    /// </summary>
    public class DeviceBarebone : IChip
    {
        #region Construction and Destruction

        public DeviceBarebone(NetworkAddress address)
        {
            Address = address;
        }

        #endregion

        public NetworkAddress Address { get; }

        public string PortName { get; set; }

        public ChipFamily ChipFamily { get; set; }

        public ChipSide ChipSide { get; set; }

        public ChipType ChipType { get; set; }

        public FirmwareInfo Firmware { get; set; }

        /// <summary>
        /// Holds the exception raised while discovering this device, if any.
        /// </summary>
        public System.Exception DiscoveryError { get; set; }

        public IFlash Flash { get; set; }

        string IChip.Name
        {
            get { return string.Empty; }
        }

        string IChip.FullName
        {
            get { return string.Empty; }
        }

        NetworkAddress IChip.Address
        {
            get { return Address; }
        }

        bool IChip.IsLocal
        {
            get { return false; }
        }

        ChipFamily IChip.Family
        {
            get { return ChipFamily; }
        }

        ChipType IChip.Type
        {
            get { return ChipType; }
        }

        ChipSide IChip.Side
        {
            get { return ChipSide; }
        }

        ChipGender IChip.Gender
        {
            get { return ChipGender.Unknown; }
        }

        IFirmware IChip.Firmware
        {
            // Returns the stored FirmwareInfo as IFirmware, so it stays null until it is assigned.
            get { return Firmware; }
        }

        ChipIdentity IChip.UniqueId
        {
            get { return ChipIdentity.Empty; }
        }

        UsbMode IChip.Usb2Mode => UsbMode.Unknown;

        UsbMode IChip.Usb3Mode => UsbMode.Unknown;

        byte IChip.Revision => 0;

        IAPhyApp IChip.APhyApp
        {
            get { return APhyAppInfo.Empty; }
        }

        IFlash IChip.Flash
        {
            get { return Flash; }
        }

        /// <summary>
        /// Both partner links and the partner port are always null for this type.
        /// </summary>
        IChip IChip.HdbtPartner
        {
            get { return null; }
        }

        IChip IChip.APhyPartner
        {
            get { return null; }
        }

        ushort? IChip.APhyPartnerPortId
        {
            get { return null; }
        }
    }
}
