/*
 * Reads the link status field of the GPIO register on Mara chips and displays it as Yes or No.
 */
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Discovering.Hif;
using Privito.Discovering.Regs;
using Privito.Regs;
using ValUE.Business.Hif;

namespace ValUE.Business.Indications.Indicators
{
    public class LinkIndicator : Indicator<LinkStatus?>
    {
        public LinkIndicator()
        {
            SupportingFamily = new List<ChipFamily>() { ChipFamily.Mara };
        }

        public override string Name
        {
            get
            {
                return "Link";
            }
        }

        protected override LinkStatus? ReadValue()
        {
            // Direct Dbg register access takes priority, then HIF1, then the register read through
            // the partner over VCP. Any other case breaks out and returns null.
            if (Context.DirectAccessRegAyalonSupported)
            {
                // GPIOReg is cached per context, so this read also serves the operation mode
                // interrupt indicator when both refresh with one context.
                return DbgRead<GPIOReg>(x => x.LinkStatus);
            }

            switch (Context.Chip.Family)
            {
                case ChipFamily.Mara:
                    if (Context.Chip.Protocol.SupportsHif1())
                    {
                        return Hif1ReadReg<GPIOReg>(x => x.LinkStatus);
                    }
                    else if (Context.AyalonVcpOverNextGenSupported)
                    {
                        return HifReadAyalonReg<GPIOReg>(x => x.LinkStatus);
                    }
                    break;
            }

            return null;
        }

        public override object FormatValue()
        {
            // Any status other than None counts as a link, so only None shows "No".
            return CastValue() == LinkStatus.None ? "No" : "Yes";
        }
    }
}
