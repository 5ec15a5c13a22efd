/*
 * Reads the chip identity over the debug transport and reports a family-specific trigger:
 * YesAyalon, YesDan, or Yes for any other family. DetectChip starts from the bonding register. For
 * Ayalon it takes the chip type from firmware info or from bonding, and for other families it
 * takes it from a separate query.
 */
using Privito.Abstractions;
using Privito.Communication;
using Privito.Communication.Dbg;
using Privito.Discovering.Dbg;
using Privito.Discovering.Regs;

namespace Privito.Discovering
{
    public class DbgDetectingState : LocalDetectingState
    {
        public DbgDetectingState(LocalDetector detector) : base(detector)
        {
        }

        protected override LocalDetectorFsmTrigger DetectInternal()
        {
            var api = new DbgApi(Detector.Port.GetTransport(ProtocolType.Dbg));
            Detector.Chip = DetectChip(api);

            switch (Detector.Chip.Family)
            {
                case ChipFamily.Ayalon:
                    return LocalDetectorFsmTrigger.YesAyalon;
                case ChipFamily.Dan:
                    return LocalDetectorFsmTrigger.YesDan;
                default:
                    return LocalDetectorFsmTrigger.Yes;
            }
        }

        private ChipInfo DetectChip(DbgApi api)
        {
            var chip = new ChipInfo { Address = DbgNetworkAddress.Value };

            var bonding = api.ReadReg<BndCfgReg>(UseRetry);
            chip.Family = bonding.ChipFamily;
            // An unknown family returns with only the address and family set; side, type and
            // firmware stay unset.
            if (chip.Family == ChipFamily.Unknown)
            {
                return chip;
            }
            chip.Side = bonding.ChipSide;

            if (bonding.ChipFamily == ChipFamily.Ayalon)
            {
                chip.Firmware = api.GetFirmwareInfo(chip, UseRetry);
                // Firmware that reports VA10430 overrides the type from bonding. Any other
                // firmware, including firmware info that is not Ayalon info, falls back to the
                // bonding type.
                if (chip.Firmware is AyalonFirmwareInfo { ChipType: ChipType.Va10430 })
                {
                    chip.Type = ChipType.Va10430;
                }
                else
                {
                    chip.Type = bonding.ChipTypeAyalon;
                }
            }
            else
            {
                // Non-Ayalon chips get no firmware read in this state.
                chip.Type = api.GetChipType(chip, UseRetry);
            }

            return chip;
        }
    }
}
