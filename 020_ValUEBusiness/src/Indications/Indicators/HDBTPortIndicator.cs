/*
 * Reports whether the HDBaseT link is up on Eagle and HawkEye chips. Mixed HIF1 chips are queried
 * with a link command, where only a Locked status counts as Active. VCP chips are read from the
 * chip subsystems status, and anything else returns null.
 */
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Communication.Hif;
using Privito.Communication;
using Privito.Discovering.Hif;
using Privito.Discovering.Hif1;
using Privito.Discovering;

namespace ValUE.Business.Indications.Indicators
{
    public class HDBTPortIndicator : Indicator<IndicatorStatus?>
    {
        public HDBTPortIndicator()
        {
            SupportingFamily = new List<ChipFamily>()
            {
                ChipFamily.Eagle,
                ChipFamily.HawkEye,
            };
        }

        public override string Name => "HDBaseT";

        protected override IndicatorStatus? ReadValue()
        {
            if (Context.Chip.IsMixedHif1())
            {
                return Hif1ReadCommand<GetLinkCommand>(x => x.Status == LinkAyalonStatus.Locked ? IndicatorStatus.Active : IndicatorStatus.Inactive);
            }

            if (Context.VcpSupported)
            {
                // The API call gets the chip and local firmware from the shared context, and only
                // the HdbtEnabled flag of the result is used.
                return HifRead<ChipSubsystemsStatus>(
                    api => api.GetChipSubsystemsStatus(Context.Chip, Context.LocalFirmware), 
                    info => info.HdbtEnabled ? IndicatorStatus.Active : IndicatorStatus.Inactive);
            }

            return null;
        }
    }
}
