/*
 * Reads the EpromSize field of the Ayalon config bus register and shows it in kilobytes. It tries
 * direct debug register access, then HIF1, then VCP over next-gen.
 */
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Discovering;
using Privito.Discovering.Regs;
using ValUE.Business.Hif;

namespace ValUE.Business.Indications.Indicators
{
    public class AyalonImageSizeIndicator : Indicator<uint?>
    {
        public AyalonImageSizeIndicator()
        {
            SupportingFamily = new List<ChipFamily>()
            {
                ChipFamily.Ayalon,
            };
        }

        public override string Name => "Image Size";

        protected override uint? ReadValue()
        {
            // The first path the context supports wins, and null means none applies.
            if (Context.DirectAccessRegAyalonSupported)
            {
                return DbgRead<ConfigBusReg>(x => x.EpromSize);
            }

            if (Context.Chip.Protocol.SupportsHif1())
            {
                return Hif1ReadReg<ConfigBusReg>(x => x.EpromSize);
            }

            if (Context.AyalonVcpOverNextGenSupported)
            {
                return HifReadAyalonReg<ConfigBusReg>(x => x.EpromSize);
            }

            return null;
        }

        /// <summary>
        /// Integer division by 1024 truncates, so a reading of 524288 shows as "512KB" and a
        /// reading of 1000 shows as "0KB".
        /// </summary>
        public override object FormatValue() => $"{CastValue() / 1024u}KB";
    }
}
