/*
 * Shows whether I2S output is enabled on Colligo and Ayalon chips, converting the HIF leaf's flag
 * to Yes or No when the chip speaks VCP.
 */
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Discovering.Hif;

namespace ValUE.Business.Indications.Indicators
{
    public class I2SOutIndicator : Indicator<IndicatorStatus?>
    {
        public I2SOutIndicator()
        {
            SupportingFamily = new List<ChipFamily>() { ChipFamily.Colligo, ChipFamily.Ayalon };
        }

        public override string Name
        {
            get
            {
                return "I2S Out";
            }
        }

        protected override IndicatorStatus? ReadValue()
        {
            // Any chip without VCP yields null rather than an error, so the indicator simply has
            // no value.
            if (Context.Chip.Protocol.SupportsVcp())
            {
                return HifReadLeaf<I2SOutEnabledLeaf>(x => x.IsEnabled ? IndicatorStatus.Yes : IndicatorStatus.No);
            }

            return null;
        }
    }
}
