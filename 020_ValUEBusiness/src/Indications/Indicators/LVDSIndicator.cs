/*
 * Shows whether LVDS is enabled on Colligo chips, turning the VCP leaf's flag into Yes or No.
 */
using System.Collections.Generic;
using ValUE.Business.Hif;
using Privito.Abstractions;
using Privito.Communication;

namespace ValUE.Business.Indications.Indicators
{
    public class LVDSIndicator : Indicator<IndicatorStatus?>
    {
        public LVDSIndicator()
        {
            SupportingFamily = new List<ChipFamily>() { ChipFamily.Colligo };
        }

        public override string Name
        {
            get
            {
                return "LVDS";
            }
        }

        protected override IndicatorStatus? ReadValue()
        {
            // Chips without VCP give null, leaving the indicator without a value but without an
            // error.
            if (Context.Chip.Protocol.SupportsVcp())
            {
                return HifReadLeaf<LvdsLeaf>(x => x.IsEnabled ? IndicatorStatus.Yes : IndicatorStatus.No);
            }

            return null;
        }
    }
}
