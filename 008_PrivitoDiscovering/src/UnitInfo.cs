/*
 * Groups chips under one network address as a unit and exposes the unit through IChip. The main
 * constructor links VProXxt chips to a parent and checks that top-level chip addresses are unique.
 * It then requires one top-level chip to have the unit's address and copies IsLocal and Firmware
 * from that chip.
 */
using System;
using System.Linq;
using Privito.Abstractions;

namespace Privito.Discovering
{
    public class UnitInfo : IChip
    {
        public UnitType Type { get; set; } = UnitType.VCon;
        public ChipInfo[] Chips { get; set; } = new ChipInfo[0];

        public UnitInfo()
        { }

        /// <summary>
        /// A VProXgen chip makes a VPro unit, and a chip of any other family makes a VCon unit.
        /// </summary>
        public UnitInfo(ChipInfo chip)
            : this(chip.Address, chip.Family == ChipFamily.VProXgen ? UnitType.VPro : UnitType.VCon, new ChipInfo[] { chip }) { }

        public UnitInfo(UnitType type, ChipInfo chip)
            : this(chip.Address, type, new ChipInfo[] { chip }) { }

        /// <summary>
        /// Type is left as Unspecified.
        /// </summary>
        public UnitInfo(NetworkAddress address, params ChipInfo[] chips)
            : this(address, UnitType.Unspecified, chips) { }

        public UnitInfo(NetworkAddress address, UnitType type, params ChipInfo[] chips)
        {
            Type = type;
            Address = address;
            // Chips is a shallow copy of the array, so ResolveParents sets Parent on the same chip
            // objects that the unit holds.
            Chips = chips.ToArray();
            ResolveParents(chips);

            ChipInfo[] topLevelChips = Chips.Where(x => x.IsTopLevel).ToArray();

            // Two top-level chips at the same address throw. For example, chips at X, X and Y fail
            // with count 2 for X.
            foreach (var chipGroup in topLevelChips.GroupBy(x => x.Address))
            {
                var chipCount = chipGroup.Count();
                if (chipCount > 1)
                {
                    throw new Exception($"Multiple chips ({chipCount}) with same address: {chipGroup.Key}.");
                }
            }

            // Requires a top-level chip at the unit address. The duplicate check above already
            // rules out more than one, so only the case of zero reaches the throw below.
            var chipWithUnitAddress = topLevelChips.SingleOrDefault(x => x.Address == Address);
            if (chipWithUnitAddress == null)
            {
                throw new Exception("There is no chip with address equal to unit address.");
            }
            IsLocal = chipWithUnitAddress.IsLocal;
            Firmware = chipWithUnitAddress.Firmware;
        }

        public byte ChainNumber { get; set; }
        public NetworkAddress Address { get; set; }
        public bool IsLocal { get; set; }
        public IFirmware Firmware { get; set; }

        /// <summary>
        /// Each VProXxt chip gets as Parent the first chip, in array order, whose family is not
        /// VProXxt, or null if every chip is VProXxt.
        /// </summary>
        private static void ResolveParents(ChipInfo[] chips)
        {
            foreach (var chip in chips)
            {
                if (chip.Family == ChipFamily.VProXxt)
                {
                    chip.Parent = chips.FirstOrDefault(x => x.Family != ChipFamily.VProXxt);
                }
            }
        }

        #region [IChip]
        /// <summary>
        /// Only Address, IsLocal and Firmware come from the unit. Every other IChip member returns
        /// a fixed empty, unspecified, zero or null value.
        /// </summary>
        string IChip.Name => string.Empty;

        string IChip.FullName => string.Empty;

        NetworkAddress IChip.Address => Address;

        bool IChip.IsLocal => IsLocal;

        ChipFamily IChip.Family => ChipFamily.Unspecified;

        ChipType IChip.Type => ChipType.Unspecified;

        byte IChip.Revision => 0;

        ChipSide IChip.Side => ChipSide.Unspecified;

        ChipGender IChip.Gender => ChipGender.Unspecified;

        IFirmware IChip.Firmware => Firmware;

        IAPhyApp IChip.APhyApp => APhyAppInfo.Empty;

        ChipIdentity IChip.UniqueId => ChipIdentity.Empty;

        UsbMode IChip.Usb2Mode => UsbMode.Unspecified;

        UsbMode IChip.Usb3Mode => UsbMode.Unspecified;

        IFlash IChip.Flash => null;

        IChip IChip.HdbtPartner => null;

        IChip IChip.APhyPartner => null;

        ushort? IChip.APhyPartnerPortId => null;
        #endregion
    }
}
