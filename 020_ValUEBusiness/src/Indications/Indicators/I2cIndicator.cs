/*
 * Base for the I2C enabled indicators: each subclass names a leaf type, and the value is Yes or No
 * from that leaf's Enabled flag over VCP, or null otherwise.
 */
using System.Collections.Generic;
using ValUE.Business.Hif;
using Privito.Abstractions;
using Privito.Communication;

namespace ValUE.Business.Indications.Indicators
{
    public abstract class I2cIndicator<TLeaf> : Indicator<IndicatorStatus?>
        where TLeaf : I2cEnabledLeaf, new()
    {
        public I2cIndicator()
        {
            SupportingFamily = new List<ChipFamily>() { ChipFamily.Colligo };
        }

        protected override IndicatorStatus? ReadValue()
        {
            if (Context.Chip.Protocol.SupportsVcp())
            {
                return HifReadLeaf<TLeaf>(x => x.Enabled ? IndicatorStatus.Yes : IndicatorStatus.No);
            }

            return null;
        }
    }
}
