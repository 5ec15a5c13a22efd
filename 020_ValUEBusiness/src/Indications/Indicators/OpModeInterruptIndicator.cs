/*
 * Reads the interrupt flag of the GPIO register on Mara chips and phrases it as whether an
 * operation mode interrupt occurred.
 */
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Discovering.Regs;
using ValUE.Business.Hif;

namespace ValUE.Business.Indications.Indicators
{
    public class OpModeInterruptIndicator : Indicator<bool?>
    {
        public OpModeInterruptIndicator()
        {
            SupportingFamily = new List<ChipFamily>() { ChipFamily.Mara };
        }

        public override string Name
        {
            get
            {
                return "Operation Mode Interrupt";
            }
        }

        protected override bool? ReadValue()
        {
            // The read order matches the link indicator: Dbg, then HIF1, then the register read
            // through the partner over VCP. Both read GPIOReg, so one refresh context fetches it
            // once.
            if (Context.DirectAccessRegAyalonSupported)
            {
                return DbgRead<GPIOReg>(x => x.IsInterrupted);
            }

            switch (Context.Chip.Family)
            {
                case ChipFamily.Mara:
                    if (Context.Chip.Protocol.SupportsHif1())
                    {
                        return Hif1ReadReg<GPIOReg>(x => x.IsInterrupted);
                    }
                    else if (Context.AyalonVcpOverNextGenSupported)
                    {
                        return HifReadAyalonReg<GPIOReg>(x => x.IsInterrupted);
                    }
                    break;
            }

            return null;
        }

        public override object FormatValue()
        {
            // Reading .Value is safe here because CastValue has already thrown on null.
            return CastValue().Value ? "An interrupt occurred" : "An interrupt did not occur";
        }
    }
}
