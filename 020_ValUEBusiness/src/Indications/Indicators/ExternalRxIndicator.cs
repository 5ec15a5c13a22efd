/*
 * Reports whether an external receiver is detected, from a flag in the GPIO register of Ayalon
 * chips. Direct debug register access is tried first. Otherwise an Ayalon chip is read through
 * HIF1 or VCP over next-gen, and null is returned when neither applies.
 */
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Discovering;
using Privito.Discovering.Regs;

namespace ValUE.Business.Indications.Indicators
{
    public class ExternalRxIndicator : Indicator<bool?>
    {
        public ExternalRxIndicator()
        {
            SupportingFamily = new List<ChipFamily>()
            {
                ChipFamily.Ayalon,
            };
        }

        public override string Name => "External RX Detect";

        protected override bool? ReadValue()
        {
            if (Context.DirectAccessRegAyalonSupported)
            {
                return DbgRead<GPIOReg>(x => x.IsExternalRxDetected);
            }

            // Unlike the direct path, these two paths are guarded by an explicit family check.
            if (Context.Chip.Family == ChipFamily.Ayalon)
            {
                if (Context.Chip.Protocol.SupportsHif1())
                {
                    return Hif1ReadReg<GPIOReg>(x => x.IsExternalRxDetected);
                }

                if (Context.AyalonVcpOverNextGenSupported)
                {
                    return HifReadAyalonReg<GPIOReg>(x => x.IsExternalRxDetected);
                }
            }

            return null;
        }
    }
}
