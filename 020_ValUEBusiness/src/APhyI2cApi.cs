/*
 * Reads and writes a chip port's I2C logical-to-physical address mapping table. Create chooses
 * between two variants based on the chip protocol. The app variant calls dedicated set and clear
 * commands. The register variant works directly on 43 consecutive 32-bit registers from a per-port
 * base address, and each register packs 10-bit slots: three in each of the first 42 registers and
 * two in the last, giving logical addresses 0 to 127. Both variants read the table through the
 * shared Parse, which turns each slot into a mapping entry in logical-address order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Common.Bytes;
using Privito.Communication;
using Privito.Discovering;
using Privito.Discovering.Acmp;
using Privito.Discovering.APhyApp;
using Privito.Regs;
using Acmp = Privito.Communication.Acmp;

namespace ValUE.Business
{
    public class APhyI2cAcmpApi : APhyI2cApi
    {
        private Acmp.AcmpApi _api;
        
        public APhyI2cAcmpApi(ChipPort port)
            : base(port)
        {
            _api = _port.Chip.Port.CreateAcmpApi();
        }

        public override void ClearMapping(APhyI2cMappingInfo mapping)
        {
            WriteMapping(mapping);
        }

        public override IEnumerable<APhyI2cMappingInfo> ReadMappings()
        {
            var regAdresses = new List<uint>();
            
            // Builds the 43 register addresses as base plus 4 times the index, so port 0 reads
            // 0x900110F0 through 0x90011198.
            for (var i = 0U; i < 43; i++)
            {
                if (regAdresses.Contains(i) == false)
                {
                    regAdresses.Add(this.ResolveStartAddress(_port.Id) + (i * 4));
                }
            }

            return Parse(_api.ReadRegs(_chip, regAdresses.ToArray()));
        }

        public override void WriteMapping(APhyI2cMappingInfo mapping)
        {
            // A read-modify-write of one register inside the API's unlock/lock wrapper, so the
            // other slots packed in the same register are preserved.
            _api.RunWithUnlockLock(_chip, () =>
                {
                    var regAddress = this.ResolveMappingRegisterAddress(mapping.LogicalAddress);
                    var value = _api.ReadReg(_chip, regAddress);
                    var offset = ResolveFieldOffset(mapping.LogicalAddress);
                    // Replaces only the 10-bit slot at the computed offset with the physical
                    // address and its flag and parity bits.
                    value = value.ApplyField(mapping.PhysicalAddressWithFilterAndParities, offset, I2C_SLV_MAP_REG_PHYS_ADDRESS_FIELD_LENGTH);
                    _api.WriteReg(_chip, regAddress, value);
                }
            );
        }
    }

    /// <summary>
    /// This class provides operation regarding I2C, also register access and watchdog handling.
    /// </summary>
    public abstract class APhyI2cApi
    {
        protected ChipPort _port;
        protected Chip _chip;
        protected const byte I2C_SLV_MAP_REG_PHYS_ADDRESS_FIELD_LENGTH = 10;
        protected const byte I2C_SLV_MAP_REG_PHYS_ADDRESS_FILTER_OFFSET = 7;
        protected const byte I2C_SLV_MAP_REG_PHYS_ADDRESS_FILTER_PARITY_OFFSET = 8;
        protected const byte I2C_SLV_I2C_SLV_MAP_REG_LOG_ADDRESS_PARITY_OFFSET = 9;

        public APhyI2cApi(ChipPort port)
        {
            _port = port;
            _chip = port.Chip;
        }

        /// <summary>
        /// Any protocol that is neither the app protocol nor ACMP throws here rather than returning
        /// null.
        /// </summary>
        public static APhyI2cApi Create(ChipPort port)
        {
            if (port.Chip.Protocol.IsAPhyApp())
            {
                return new APhyI2cAppApi(port);
            }
            else if (port.Chip.Protocol.IsAcmp())
            {
                return new APhyI2cAcmpApi(port);
            }

            throw new InvalidOperationException($"Failed to create API. Protocol {port.Chip.Protocol} not supported.");
        }

        /// <summary>
        /// Only port ids 0 to 3 have a mapping table base, and any other id throws.
        /// </summary>
        protected uint ResolveStartAddress(ushort portId)
        {
            switch (portId)
            {
                case 0:
                    return 0x900110F0u;
                case 1:
                    return 0x900610F0u;
                case 2:
                    return 0x900810F0u;
                case 3:                     
                    return 0x900A10F0u;
                default:
                    throw new InvalidOperationException("Failed to resove I2C_SLV_MAP_REG Address");              
            }
        }

        protected static byte ResolveFieldOffset(byte logicalAddress)
        {
            // Registers 0 to 41 hold three slots each, and register 42 holds two. For example,
            // logical 5 gives 5/3 = 1, which is below 42, so the offset is (5 % 3) × 10 = 20.
            // Logical 127 gives 127/3 = 42, so the modulo is 2 and the offset is (127 % 2) × 10 =
            // 10, which is the second slot of the last register.
            int fieldModulo = ((logicalAddress / 3) < 42) ? 3 : 2;
            return (byte) ((logicalAddress % fieldModulo) * I2C_SLV_MAP_REG_PHYS_ADDRESS_FIELD_LENGTH);
        }

        protected uint ResolveMappingRegisterAddress(byte logicalAddress)
        {
            var startAddr = this.ResolveStartAddress(_port.Id);
            // Three logical addresses share each register, so logical 4 maps to base + 4 (index
            // 1).
            var index = (byte)(logicalAddress / 3);
            return startAddr + (index * 4u);
        }

        protected static IEnumerable<APhyI2cMappingInfo> Parse(Reg[] regs, byte startLogicalAddr = 0)
        {
            var mappings = new List<APhyI2cMappingInfo>();
            var logicalAddr = startLogicalAddr;

            // Throws on an empty register array, because Last needs at least one element.
            var last = regs.Last();
            
            foreach (var t in regs)
            {
                // The register equal to the last element is read as the two-slot register, and
                // every other register is read with three slots.
                var fieldCount = t == last ? 2 : 3;
                
                for (int j = 0; j < fieldCount; j++)
                {
                    // Within each 10-bit slot, the low 7 bits give the physical address, and bits
                    // 7, 8 and 9 give the filter flag, its parity and the logical-address parity.
                    var physicalAddr = Convert.ToByte(t.Value.ExtractField((uint)(j * I2C_SLV_MAP_REG_PHYS_ADDRESS_FIELD_LENGTH), I2C_SLV_MAP_REG_PHYS_ADDRESS_FILTER_OFFSET));
                    var offset = (uint)((j * I2C_SLV_MAP_REG_PHYS_ADDRESS_FIELD_LENGTH) + I2C_SLV_MAP_REG_PHYS_ADDRESS_FILTER_OFFSET);
                    var filter = Convert.ToBoolean(t.Value.ExtractField(offset, 1));
                    var addrParity = (uint) ((j * I2C_SLV_MAP_REG_PHYS_ADDRESS_FIELD_LENGTH) +
                                             I2C_SLV_MAP_REG_PHYS_ADDRESS_FILTER_PARITY_OFFSET);
                    var filterParity = Convert.ToBoolean(t.Value.ExtractField(addrParity, 1));
                    var logAddrParity = (uint) ((j*I2C_SLV_MAP_REG_PHYS_ADDRESS_FIELD_LENGTH) +
                                                I2C_SLV_I2C_SLV_MAP_REG_LOG_ADDRESS_PARITY_OFFSET);
                    var logAddrParityValue = Convert.ToBoolean(t.Value.ExtractField(logAddrParity, 1));

                    mappings.Add(new APhyI2cMappingInfo(logicalAddr, physicalAddr, filter, filterParity, logAddrParityValue));
                    logicalAddr++;
                }
            }
            return mappings;
        }

        /// <summary>
        /// reads the mapping registers (each containing 3 slots a 10 Bit)
        /// </summary>
        /// <returns>enumeration of logicals x physical addr pairs</returns>
        public abstract IEnumerable<APhyI2cMappingInfo> ReadMappings();

        /// <summary>
        /// write a mapping entry
        /// to support watchdog triggering, all free logical addresses should be mapped to 0
        /// </summary>
        /// <param name="mapping">mapping</param>
        public abstract void WriteMapping(APhyI2cMappingInfo mapping);

        public abstract void ClearMapping(APhyI2cMappingInfo mapping);

        /// <summary>
        /// A per-port register address for ids 0 to 3, in the same port scheme as the mapping
        /// table, and any other id throws.
        /// </summary>
        protected uint ResolveChannelWatchdogRegisterAddress()
        {
            switch (_port.Id)
            {
                case 0: { return 0x90011000; }
                case 1: { return 0x90061000; }
                case 2: { return 0x90081000; }
                case 3: { return 0x900A1000; }
                default: { throw new InvalidOperationException("Failed to resove I2C_SLV_DDC_SNK_REG1 Address"); }
            }
        }
    }

    public class APhyI2cAppApi : APhyI2cApi
    {
        private Privito.Communication.APhyApp.APhyAppApi _aphyApi;

        public APhyI2cAppApi(ChipPort port)
            : base(port)
        {
            _aphyApi = _port.Chip.Port.CreateAPhyApi();
        }

        /// <summary>
        /// reads the mapping registers (each containing 3 slots a 10 Bit)
        /// </summary>
        /// <returns>enumeration of logicals x physical addr pairs</returns>
        public override IEnumerable<APhyI2cMappingInfo> ReadMappings()
        {
            var regAdresses = new List<uint>();
            for (var i = 0U; i < 43; i++)
            {
                if (!regAdresses.Contains(i))
                {
                    regAdresses.Add(ResolveStartAddress(_port.Id) + (i * 4));
                }
            }

            return Parse(_aphyApi.ReadRegs(_chip.Address, regAdresses.ToArray()));
        }

        /// <summary>
        /// write a mapping entry
        /// to support watchdog triggering, all free logical addresses should be mapped to 0
        /// </summary>
        /// <param name="filter">mapping</param>
        public override void WriteMapping(APhyI2cMappingInfo filter)
        {
            // The firmware command takes the chip address, the port id and the address pair, so
            // the table is not read back here.
            _aphyApi.SetI2CTxLogicalAddr(_port.Chip.Address, (byte)_port.Id, filter.LogicalAddress, filter.PhysicalAddress);
        }

        public override void ClearMapping(APhyI2cMappingInfo mapping)
        {
            _aphyApi.ClearI2CTxLogicalAddr(_port.Chip.Address, (byte) _port.Id, mapping.LogicalAddress);
        }
    }
}
