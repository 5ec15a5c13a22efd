/*
 * Reads the boot mode field of the Ayalon config bus register through the first available path:
 * direct debug register, then HIF1, then VCP over next-gen. It returns null when none is
 * available.
 */
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Discovering;
using Privito.Discovering.Regs;
using ValUE.Business.Hif;

namespace ValUE.Business.Indications.Indicators
{
    public class BootMemoryIndicator : Indicator<BootMode?>
    {
        public BootMemoryIndicator()
        {
            SupportingFamily = new List<ChipFamily>()
            {
                ChipFamily.Ayalon
            };
        }

        public override string Name => "Boot Memory";

        protected override BootMode? ReadValue()
        {
            // This is checked before the protocol, so direct register access is used even when
            // HIF1 is also supported.
            if (Context.DirectAccessRegAyalonSupported)
            {
                return DbgRead<ConfigBusReg>(x => x.BootMode);
            }

            if (Context.Chip.Protocol.SupportsHif1())
            {
                return Hif1ReadReg<ConfigBusReg>(x => x.BootMode);
            }

            if (Context.AyalonVcpOverNextGenSupported)
            {
                return HifReadAyalonReg<ConfigBusReg>(x => x.BootMode);
            }

            return null;
        }
    }
}
