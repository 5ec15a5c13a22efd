/*
 * Reports whether SPDIF output is enabled on Marvin1 and Marvin2 chips. It reads a Hif leaf and
 * maps its enabled flag to Active or Inactive.
 */
namespace ValUE.Business.Indications.Indicators
{
    using Privito.Abstractions;
    using Privito.Communication;
    using Privito.Discovering.Hif;

    public class SPDifOutIndicator : Indicator<IndicatorStatus?>
    {
        public SPDifOutIndicator()
        {
            SupportingFamily = new System.Collections.Generic.List<ChipFamily>() { ChipFamily.Marvin1, ChipFamily.Marvin2 };
        }

        public override string Name => "SPDIF Out";

        protected override IndicatorStatus? ReadValue()
        {
            if (Context.Chip.Protocol.SupportsVcp())
            {
                return HifReadLeaf<SPDifOutEnabledLeaf>(x => x.IsEnabled ? IndicatorStatus.Active : IndicatorStatus.Inactive);
            }

            // Without Vcp there is no read path, so the result is null rather than Inactive.
            return null;
        }
    }
}
