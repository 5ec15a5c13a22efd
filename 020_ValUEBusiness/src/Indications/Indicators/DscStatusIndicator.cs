/*
 * Shows the DSC working mode of Eagle transmit chips, read from a VCP leaf and turned into a
 * display label. Reading needs both VCP and firmware support for the leaf, and receive chips and
 * other protocols report null.
 */
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Discovering;
using Privito.Discovering.Hif;
using ValUE.Business.Hif;

namespace ValUE.Business.Indications.Indicators
{
    public class DscStatusIndicator : Indicator<DscWorkingMode?>
    {
        public DscStatusIndicator()
        {
            SupportingFamily = new List<ChipFamily>()
            {
                ChipFamily.Eagle,
            };
        }

        public override string Name
        {
            get
            {
                return "Status";
            }
        }

        protected override DscWorkingMode? ReadValue()
        {
            if (Context.Chip.Protocol.SupportsVcp() && IsSupportedByFirmware<DscModeLeaf>())
            {
                // The firmware check runs first, so only chips whose firmware supports the leaf
                // reach this direction test, and receive chips then get null.
                if (Context.Chip.IsTx == false)
                {
                    return null;
                }

                // The mode is returned unchanged, and FormatValue turns it into a label.
                return HifReadLeaf<DscModeLeaf>(x => x.Mode);
            }
            return null;
        }

        public override object FormatValue()
        {
            // SwitchOnly and MixMode share the "Matrix mode" label. Any other value, including
            // null, falls to the default branch and throws ArgumentException.
            switch (CastValue())
            {
                case DscWorkingMode.Inactive:
                    return "Inactive";
                case DscWorkingMode.ExtenderOnly:
                    return "Extender mode";
                case DscWorkingMode.SwitchOnly:
                case DscWorkingMode.MixMode:
                    return "Matrix mode";
                case DscWorkingMode.FixedCompressionFactor:
                    return "Forced Compression mode";
                case DscWorkingMode.ControlledCompressionFactor:
                    return "Customer Controlled Compression mode";
                default:
                    throw new System.ArgumentException(string.Format("Not supported VLC working mode: {0}", CastValue()));
            }
        }
    }
}
