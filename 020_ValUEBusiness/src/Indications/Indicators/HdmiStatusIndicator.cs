/*
 * Reads the HDMI status on Mara and Colligo chips, preferring the HIF1 status command. The VCP
 * leaf is used only when the firmware supports its address, and the result is null when neither
 * path applies.
 */
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Discovering.Hif;
using Privito.Discovering.Hif.Leaves;
using Privito.Discovering.Hif1;

namespace ValUE.Business.Indications.Indicators
{
    public class HdmiStatusIndicator : Indicator<HdmiStatus?>
    {
        public HdmiStatusIndicator()
        {
            SupportingFamily = new List<ChipFamily>() { ChipFamily.Mara, ChipFamily.Colligo };
        }

        public override string Name
        {
            get
            {
                return "HDMI Status";
            }
        }

        protected override HdmiStatus? ReadValue()
        {
            if (Context.Chip.Protocol.SupportsHif1())
            {
                return Hif1ReadCommand<GetHdmiStatusCommand>(x => x.Status);
            }

            if (Context.Chip.Protocol.SupportsVcp() && LeafAddresses.HdmiStatus.SupportedIn(Context.Chip.Firmware))
            {
                return HifReadLeaf<HdmiStatusLeaf>(x => x.Status);
            }

            return null;
        }

        public override object FormatValue()
        {
            // CastValue throws when no status was read, so "N/A" appears only when the display
            // value itself is null.
            return CastValue()?.GetDisplayValue() ?? "N/A";
        }
    }
}
