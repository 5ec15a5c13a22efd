/*
 * Reads the RMII mode field of ConfigBusReg for Ayalon chips. It tries three access routes in a
 * fixed order and returns null when none of them applies.
 */
namespace ValUE.Business.Indications.Indicators
{
    using Privito.Abstractions;
    using Privito.Communication;
    using Privito.Discovering.Regs;

    public class RmiiModeIndicator : Indicator<RMIIMode?>
    {
        public RmiiModeIndicator()
        {
            SupportingFamily = new System.Collections.Generic.List<ChipFamily>() { ChipFamily.Ayalon };
        }

        public override string Name => "RMII Mode";

        protected override RMIIMode? ReadValue()
        {
            // Direct register access is tested first and has no family check, so when the flag is
            // set it wins over both Hif routes.
            if (Context.DirectAccessRegAyalonSupported)
            {
                return DbgRead<ConfigBusReg>(x => x.RMIIMode);
            }

            if (Context.Chip.Family == ChipFamily.Ayalon)
            {
                if (Context.Chip.Protocol.SupportsHif1())
                {
                    // Falls back to reading the same register and field through Hif1, and after
                    // that through the Ayalon Hif register read.
                    return Hif1ReadReg<ConfigBusReg>(x => x.RMIIMode);
                }

                if (Context.AyalonVcpOverNextGenSupported)
                {
                    return HifReadAyalonReg<ConfigBusReg>(x => x.RMIIMode);
                }
            }

            return default;
        }
    }
}
