/*
 * Reports whether the Ethernet interface is enabled, as Active or Inactive. Support starts from
 * the family list and is then narrowed for two HawkEye transmit types. HIF1 reads the interfaces
 * transaction, VCP on Ayalon reads the entity transaction, VCP elsewhere reads the Ethernet leaf,
 * and anything else gives null.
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
    public class EthernetIndicator : Indicator<IndicatorStatus?>
    {
        public override string Name => "Ethernet";

        public EthernetIndicator()
        {
            SupportingFamily = new List<ChipFamily>()
            {
                ChipFamily.Ayalon,
                ChipFamily.Eagle,
                ChipFamily.HawkEye,
            };
        }

        public override bool Supports(IndicatorsContext context)
        {
            // The base result is taken first, so the HawkEye type check can only turn support off
            // and never grants it to a chip the base rejects.
            bool isSupported = base.Supports(context);

            if (isSupported && context.Chip.Family == ChipFamily.HawkEye && (context.Chip.Type == ChipType.HawkEyeHf2Tx || context.Chip.Type == ChipType.HawkEyeHf3Tx))
            {
                //These TX chips don't have ETH. But the RX chips have.
                isSupported = false;
            }

            return isSupported;
        }

        protected override IndicatorStatus? ReadValue()
        {
            // HIF1 takes priority over VCP when a chip reports both.
            if (Context.Chip.Protocol.SupportsHif1())
            {
                return Hif1ReadTransaction<ChipInterfacesHdcdTransaction>(x => x.EthernetEnabled ? IndicatorStatus.Active : IndicatorStatus.Inactive);
            }

            if (Context.Chip.Protocol.SupportsVcp())
            {
                if (Context.Chip.Family == ChipFamily.Ayalon)
                {
                    return HifReadLeafTransaction<ChipInterfacesEntityTransaction>(x => x.EthernetEnabled ? IndicatorStatus.Active : IndicatorStatus.Inactive);

                }

                return HifReadLeaf<EthernetEnabledLeaf>(x => x.Enabled ? IndicatorStatus.Active : IndicatorStatus.Inactive);
            }

            return null;
        }
    }
}
