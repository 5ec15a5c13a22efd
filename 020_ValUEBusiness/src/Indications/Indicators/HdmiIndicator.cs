/*
 * Reports HDMI state on Eagle chips as Active or Inactive. HIF1 chips are queried with an HDMI
 * status command, where only Connected counts as Active. VCP chips read the enabled flag of a
 * leaf, and anything else gives null.
 */
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Discovering;
using Privito.Discovering.Hif.Leaves;
using Privito.Discovering.Hif1;

namespace ValUE.Business.Indications.Indicators
{
    public class HdmiIndicator : Indicator<IndicatorStatus?>
    {
        public HdmiIndicator()
        {
            SupportingFamily = new List<ChipFamily>()
            {
                ChipFamily.Eagle,
            };
        }

        public override string Name => "HDMI";

        protected override IndicatorStatus? ReadValue()
        {
            // HIF1 is preferred when a chip reports both protocols.
            if (Context.Chip.Protocol.SupportsHif1())
            {
                return Hif1ReadCommand<GetHdmiStatusCommand>(x => x.Status == HdmiStatus.Connected ? IndicatorStatus.Active : IndicatorStatus.Inactive);
            }

            if (Context.Chip.Protocol.SupportsVcp())
            {
                return HifReadLeaf<HdmiEnabledLeaf>(x => x.IsEnabled ? IndicatorStatus.Active : IndicatorStatus.Inactive);
            }

            return null;
        }
    }
}
