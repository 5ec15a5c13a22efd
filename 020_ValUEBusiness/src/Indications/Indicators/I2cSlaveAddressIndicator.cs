/*
 * Reads the I2C slave address field of the configuration bus register on Mara chips and shows it
 * in hex, added to 0x28.
 */
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Discovering.Regs;

namespace ValUE.Business.Indications.Indicators
{
    public class I2cSlaveAddressIndicator : Indicator<uint?>
    {
        public I2cSlaveAddressIndicator()
        {
            SupportingFamily = new List<ChipFamily>() { ChipFamily.Mara };
        }

        public override string Name
        {
            get
            {
                return "I2C Slave Address";
            }
        }

        protected override uint? ReadValue()
        {
            // Direct Dbg register access comes first. Otherwise a Mara chip reads through its
            // HDBaseT partner over VCP, or over HIF1 without VCP, and any other family gets null.
            if (Context.DirectAccessRegAyalonSupported)
            {
                return DbgRead<ConfigBusReg>(x => (uint)x.I2CSlaveAddress);
            }

            switch (Context.Chip.Family)
            {
                case ChipFamily.Mara:
                    if (Context.VcpSupported)
                    {
                        return HifReadAyalonReg<ConfigBusReg>(x => (uint)x.I2CSlaveAddress);
                    }
                    else
                    {
                        return Hif1ReadReg<ConfigBusReg>(x => (uint)x.I2CSlaveAddress);
                    }
            }

            return null;
        }

        public override object FormatValue()
        {
            const uint firstAddress = 0x28;
            // The field is added to 0x28 and printed with X2, so a raw 3 shows as "0x2B".
            // CastValue throws first when nothing was read.
            return $"0x{firstAddress + CastValue():X2}";
        }
    }
}
