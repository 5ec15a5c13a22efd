/*
 * Reads the EPROM interface type from the configuration bus register on Mara chips. With no
 * FormatValue override, the enum's own name is what gets displayed.
 */
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Discovering.Regs;

namespace ValUE.Business.Indications.Indicators
{
    public class MemoryTypeIndicator : Indicator<EpromInterfaceType?>
    {
        public MemoryTypeIndicator()
        {
            SupportingFamily = new List<ChipFamily>() { ChipFamily.Mara };
        }

        public override string Name
        {
            get
            {
                return "Memory Type";
            }
        }

        protected override EpromInterfaceType? ReadValue()
        {
            // Direct Dbg access first, then HIF1, then the register read through the partner over
            // VCP. A Mara chip with none of these, or any other family, returns null.
            if (Context.DirectAccessRegAyalonSupported)
            {
                // The configuration bus register is cached per context, so the slave address
                // indicator can reuse this fetch.
                return DbgRead<ConfigBusReg>(x => x.EpromType);
            }

            switch (Context.Chip.Family)
            {
                case ChipFamily.Mara:
                    if (Context.Chip.Protocol.SupportsHif1())
                    {
                        return Hif1ReadReg<ConfigBusReg>(x => x.EpromType);
                    }
                    else if (Context.AyalonVcpOverNextGenSupported)
                    {
                        return HifReadAyalonReg<ConfigBusReg>(x => x.EpromType);
                    }
                    break;
            }

            return null;
        }
    }
}
