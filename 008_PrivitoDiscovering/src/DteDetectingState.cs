/*
 * Reads the chip identity over the debug transport and reports Yes on success, with no
 * family-specific triggers.
 */
using Privito.Communication;
using Privito.Communication.Dbg;
using Privito.Discovering.Dbg;
using Privito.Discovering.Regs;

namespace Privito.Discovering
{
    internal class DteDetectingState : LocalDetectingState
    {
        public DteDetectingState(LocalDetector detector) : base(detector)
        {
        }

        protected override LocalDetectorFsmTrigger DetectInternal()
        {
            var api = new DbgApi(Detector.Port.GetTransport(ProtocolType.Dbg));
            Detector.Chip = DetectChip(api);

            return LocalDetectorFsmTrigger.Yes;
        }

        private ChipInfo DetectChip(DbgApi api)
        {
            var chip = new ChipInfo { Address = DbgNetworkAddress.Value };

            var bonding = api.ReadReg<BndCfgReg>(UseRetry);
            chip.Family = bonding.ChipFamily;

            chip.Side = bonding.ChipSide;
            // Unlike the DBG state, there is no early return for an unknown family. Ayalon takes
            // its type from bonding and other families from a query. Only Ayalon reads firmware;
            // every other family gets FirmwareInfo.Empty.
            chip.Type = bonding.ChipFamily == Abstractions.ChipFamily.Ayalon ? bonding.ChipTypeAyalon : api.GetChipType(chip, UseRetry);
            chip.Firmware = bonding.ChipFamily == Abstractions.ChipFamily.Ayalon ? api.GetFirmwareInfo(chip, UseRetry) : Privito.Abstractions.FirmwareInfo.Empty;

            return chip;
        }
    }
}
