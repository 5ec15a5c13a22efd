/*
 * Shows the fiber port setting of Eagle chips and maps it to a label. The value is read from a VCP
 * leaf only when the chip supports both VCP and fiber, and is null otherwise.
 */
using System;
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Discovering;
using Privito.Discovering.Hif;
using ValUE.Business.Hif;

namespace ValUE.Business.Indications.Indicators
{
    public class FiberPortIndicator : Indicator<FiberPortStatus?>
    {
        public FiberPortIndicator()
        {
            SupportingFamily = new List<ChipFamily>()
            {
                ChipFamily.Eagle,
            };
        }

        public override string Name => "Fiber";

        protected override FiberPortStatus? ReadValue()
        {
            if (Context.Chip.Protocol.SupportsVcp() && Context.Chip.SupportsFiber())
            {
                // The status is returned as read, and FormatValue turns it into text.
                return HifReadLeaf<FiberLeaf>(x => x.Status);
            }

            return null;
        }

        public override object FormatValue()
        {
            // Three statuses have labels. Any other value, null included, throws
            // ArgumentOutOfRangeException with the class name as the parameter name.
            switch (CastValue())
            {
                case FiberPortStatus.Enabled:
                    return "Enabled";
                case FiberPortStatus.Disabled:
                    return "Disabled";
                case FiberPortStatus.GpioBased:
                    return "According to GPIO[20]";
                default:
                    throw new ArgumentOutOfRangeException(nameof(FiberPortIndicator));
            }
        }
    }
}
