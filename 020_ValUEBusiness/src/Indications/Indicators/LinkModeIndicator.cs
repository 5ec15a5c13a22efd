/*
 * Reads the link mode of Colligo chips from a VCP leaf and maps the four known modes to display
 * text.
 */
using System;
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Discovering.Hif;

namespace ValUE.Business.Indications.Indicators
{
    public class LinkModeIndicator : Indicator<LinkMode?>
    {
        public LinkModeIndicator()
        {
            SupportingFamily = new List<ChipFamily>() { ChipFamily.Colligo };
        }

        public override string Name
        {
            get
            {
                return "Link Mode";
            }
        }

        protected override LinkMode? ReadValue()
        {
            if (Context.Chip.Protocol.SupportsVcp())
            {
                // Non-VCP chips give null, so FormatValue would then throw from CastValue.
                return HifReadLeaf<LinkModeLeaf>(x => x.Mode);
            }

            return null;
        }

        public override object FormatValue()
        {
            // Each known mode maps to fixed text. Any other value leaves the switch and reaches
            // the exception below, which reaches the caller because formatting runs outside
            // Refresh.
            LinkMode? linkMode = CastValue();
            if (linkMode != null)
            {
                switch (linkMode)
                {
                    case LinkMode.AccordingToStrapPin: return "According to Strap Pin";
                    case LinkMode.Lr250: return "LR 250";
                    case LinkMode.Hdbt500: return "HDBT 500";
                    case LinkMode.NotActive: return "Not Active";
                }
            }

            throw new ArgumentOutOfRangeException(nameof(LinkModeIndicator));
        }
    }
}
