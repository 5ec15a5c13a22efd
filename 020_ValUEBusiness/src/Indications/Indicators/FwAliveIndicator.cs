/*
 * Reports whether firmware is running on an Ayalon chip, from a GPIO register flag, and shows it
 * as Running or Inactive. Direct debug register access is preferred. Otherwise the chip is read
 * over VCP when VCP is available and over HIF1 in every other case.
 */
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Discovering;
using Privito.Discovering.Regs;

namespace ValUE.Business.Indications.Indicators
{
    public class FwAliveIndicator : Indicator<bool?>
    {
        public FwAliveIndicator()
        {
            SupportingFamily = new List<ChipFamily>()
            {
                ChipFamily.Ayalon
            };
        }

        public override string Name => "Firmware Status";

        protected override bool? ReadValue()
        {
            if (Context.DirectAccessRegAyalonSupported)
            {
                return DbgRead<GPIOReg>(x => x.IsFwRunning);
            }

            if (Context.Chip.Family == ChipFamily.Ayalon)
            {
                if (Context.VcpSupported)
                {
                    return HifReadAyalonReg<GPIOReg>(x => x.IsFwRunning);
                }
                else
                {
                    // Any Ayalon chip without VCP takes this path.
                    return Hif1ReadReg<GPIOReg>(x => x.IsFwRunning);
                }
            }

            return null;
        }

        public override object FormatValue()
        {
            // This uses .Value, so a null reading throws InvalidOperationException instead of
            // producing a label.
            if (CastValue().Value == false)
            {
                return "Inactive";
            }

            return "Running";
        }
    }
}
