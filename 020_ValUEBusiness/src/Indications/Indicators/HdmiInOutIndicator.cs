/*
 * Reports whether HDMI input or output is connected or enabled on Ayalon chips, and each concrete
 * subclass picks the direction through Type. On HIF1-capable chips it runs the HDMI status
 * command, but only when the direction fits the partner's side. In every other case a VCP-capable
 * chip reads the enabled leaf for that direction instead. A null result means no protocol path
 * applied.
 */
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Discovering.Hif1;
using Privito.Discovering.Hif.Leaves;

namespace ValUE.Business.Indications.Indicators
{
    public abstract class HdmiInOutIndicator : Indicator<IndicatorStatus?>
    {
        protected enum IndicatorType
        {
            In,
            Out
        }

        public HdmiInOutIndicator()
        {
            SupportingFamily = new List<ChipFamily>() { ChipFamily.Ayalon };
        }

        protected abstract IndicatorType Type { get; }

        public override string Name
        {
            get
            {
                return $"HDMI {Type}";
            }
        }

        protected override IndicatorStatus? ReadValue()
        {
            if (Context.Chip.Protocol.SupportsHif1())
            {
                // The opposite of the partner's side is paired with the direction: Source goes
                // with In, Sink with Out. A mismatch does not return here; it falls through to the
                // VCP check below.
                ChipSide oppositeSide = Context.Chip.HdbtPartner.Side.Opposite();
                if ((oppositeSide == ChipSide.Source && Type == IndicatorType.In) ||
                    (oppositeSide == ChipSide.Sink && Type == IndicatorType.Out))
                {
                    return Hif1ReadCommand<GetHdmiStatusCommand>(x => x.Status == HdmiStatus.Connected ? IndicatorStatus.Yes : IndicatorStatus.No);
                }
            }

            if (Context.Chip.Protocol.SupportsVcp())
            {
                switch (Type)
                {
                    case IndicatorType.In:
                        return HifReadLeaf<HdmiInEnabledLeaf>(x => x.IsEnabled ? IndicatorStatus.Yes : IndicatorStatus.No);
                    // The enum has only In and Out, so this branch serves Out.
                    default:
                        return HifReadLeaf<HdmiOutEnabledLeaf>(x => x.IsEnabled ? IndicatorStatus.Yes : IndicatorStatus.No);
                }
            }

            return null;
        }
    }
}
