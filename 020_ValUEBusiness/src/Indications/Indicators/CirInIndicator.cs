/*
 * Reports whether the CIR receive interface is enabled, as Active or Inactive, on Ayalon, Eagle
 * and HawkEye chips. HIF1 chips are read through the interfaces transaction. On VCP, Ayalon uses
 * an entity transaction and other families use a dedicated leaf, and other protocols yield null.
 */
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Discovering;
using Privito.Discovering.Hif;
using Privito.Discovering.Hif1;
using ValUE.Business.Hif;

namespace ValUE.Business.Indications.Indicators
{
    public class CirInIndicator : Indicator<IndicatorStatus?>
    {
        public override string Name => "CIR In";
        public CirInIndicator()
        {
            SupportingFamily = new List<ChipFamily>()
            {
                ChipFamily.Ayalon,
                ChipFamily.Eagle,
                ChipFamily.HawkEye,
            };
        }

        protected override IndicatorStatus? ReadValue()
        {
            // HIF1 is tested first, so a chip that reports both protocols is read through the HIF1
            // transaction.
            if (Context.Chip.Protocol.SupportsHif1())
            {
                return Hif1ReadTransaction<ChipInterfacesHdcdTransaction>(x => x.IrRxEnabled ? IndicatorStatus.Active : IndicatorStatus.Inactive);
            }

            if (Context.Chip.Protocol.SupportsVcp())
            {
                if (Context.Chip.Family == ChipFamily.Ayalon)
                {
                    return HifReadLeafTransaction<ChipInterfacesEntityTransaction>(x => x.IrRxEnabled ? IndicatorStatus.Active : IndicatorStatus.Inactive);

                }

                return HifReadLeaf<CirInLeaf>(x => x.Enabled ? IndicatorStatus.Active : IndicatorStatus.Inactive);
            }

            return null;
        }
    }
}
