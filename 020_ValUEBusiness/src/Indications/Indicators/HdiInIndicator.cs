/*
 * Reports whether the HDI input path is enabled on Eagle and HawkEye chips. The value comes from
 * the chip subsystems status over VCP and is mapped to Active or Inactive.
 */
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Communication.Hif;
using Privito.Discovering;
using Privito.Discovering.Hif;

namespace ValUE.Business.Indications.Indicators
{
    public class HdiInIndicator : Indicator<IndicatorStatus?>
    {
        public override string Name =>  "HDI/In";
        public HdiInIndicator()
        {
            SupportingFamily = new List<ChipFamily>()
            {
                ChipFamily.Eagle,
                ChipFamily.HawkEye,
            };
        }

        protected override IndicatorStatus? ReadValue()
        {
            // HIF1 is checked first and returns null, so a chip that reports both HIF1 and VCP
            // gets no reading.
            if (Context.Chip.Protocol.SupportsHif1())
            {
                return null;
            }

            if (Context.Chip.Protocol.SupportsVcp())
            {
                return HifRead<ChipSubsystemsStatus>(
                    api => api.GetChipSubsystemsStatus(Context.Chip, Context.LocalFirmware), 
                    info => info.HdiInEnabled ? IndicatorStatus.Active : IndicatorStatus.Inactive);
            }

            return null;
        }
    }
}
