/*
 * Reports whether USB is enabled on Marvin1 and Marvin2 chips, mapping the UsbEnabledLeaf flag to
 * Active or Inactive when Vcp is supported. Supports narrows the base family check by excluding
 * two specific chip types.
 */
namespace ValUE.Business.Indications.Indicators
{
    using Privito.Abstractions;
    using Privito.Communication;
    using Privito.Discovering.Hif;

    public class USBIndicator : Indicator<IndicatorStatus?>
    {
        public USBIndicator()
        {
            SupportingFamily = new System.Collections.Generic.List<ChipFamily>() { ChipFamily.Marvin1, ChipFamily.Marvin2 };
        }

        public override string Name => "USB";

        public override bool Supports(IndicatorsContext context)
        {
            // The base result stands unless the chip is a Marvin2 of type Sherman_RevA or
            // Sherman_RevB. All Marvin1 chips and all other Marvin2 types keep the base answer.
            var supportsUsb = base.Supports(context);

            // In Sherman it is not supported
            if (supportsUsb
                && context.Chip.Family == ChipFamily.Marvin2
                && (context.Chip.Type == ChipType.Sherman_RevA || context.Chip.Type == ChipType.Sherman_RevB))
            {
                supportsUsb = false;
            }

            return supportsUsb;
        }

        protected override IndicatorStatus? ReadValue()
        {
            if (Context.Chip.Protocol.SupportsVcp())
            {
                return HifReadLeaf<UsbEnabledLeaf>(x => x.IsEnabled ? IndicatorStatus.Active : IndicatorStatus.Inactive);
            }

            // Null is returned when Vcp is not supported.
            return null;
        }
    }
}
