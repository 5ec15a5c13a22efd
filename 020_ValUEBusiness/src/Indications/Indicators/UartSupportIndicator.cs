/*
 * Reports whether UART is enabled on Ayalon, Marvin1 and Marvin2 chips. RefreshValue skips the
 * refresh for an Ayalon chip that supports neither Hif1 nor Vcp. ReadValue then picks one of three
 * reads by protocol and family and maps the enabled flag to Active or Inactive.
 */
namespace ValUE.Business.Indications.Indicators
{
    using Privito.Abstractions;
    using Privito.Communication;
    using Privito.Discovering.Hif;
    using Privito.Discovering.Hif1;

    public class UartSupportIndicator : Indicator<IndicatorStatus?>
    {
        public UartSupportIndicator()
        {
            SupportingFamily = new System.Collections.Generic.List<ChipFamily>() { ChipFamily.Ayalon, ChipFamily.Marvin1, ChipFamily.Marvin2 };
        }

        public override string Name => "UART";

        protected override void RefreshValue()
        {
            // Marvin chips reach the base refresh here even without either protocol, and in that
            // case ReadValue returns null.
            if (Context.Chip.Family == ChipFamily.Ayalon && !Context.Chip.Protocol.SupportsHif1() && !Context.Chip.Protocol.SupportsVcp())
            {
                return;
            }

            base.RefreshValue();
        }

        protected override IndicatorStatus? ReadValue()
        {
            // Hif1 is checked first for every family, so a chip that supports both Hif1 and Vcp
            // uses the Hif1 transaction.
            if (Context.Chip.Protocol.SupportsHif1())
            {
                return Hif1ReadTransaction<ChipInterfacesHdcdTransaction>(x => x.UartEnabled ? IndicatorStatus.Active : IndicatorStatus.Inactive);
            }

            if (Context.Chip.Protocol.SupportsVcp())
            {
                if (Context.Chip.Family == ChipFamily.Ayalon)
                {
                    // An Ayalon chip over Vcp reads the flag from an entity transaction, while
                    // Marvin chips read a dedicated leaf.
                    return HifReadLeafTransaction<ChipInterfacesEntityTransaction>(x => x.UartEnabled ? IndicatorStatus.Active : IndicatorStatus.Inactive);
                }

                return HifReadLeaf<UartEnabledLeaf>(x => x.IsEnabled ? IndicatorStatus.Active : IndicatorStatus.Inactive);
            }

            return default;
        }
    }
}
