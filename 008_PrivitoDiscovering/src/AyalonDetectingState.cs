/*
 * Base for Ayalon probes over a protocol chosen by the subclass. It opens a HIF1 API on that
 * protocol's transport and reads firmware info, accepting the chip only when the firmware reports
 * the Ayalon family. It then copies family and side from the firmware and queries the chip type.
 */
using Privito.Abstractions;
using Privito.Communication;
using Privito.Communication.Hif1;
using Privito.Discovering.Hif1;

namespace Privito.Discovering
{
    public abstract class AyalonDetectingState : LocalDetectingState
    {
        public abstract ProtocolType Protocol { get; }

        public AyalonDetectingState(LocalDetector detector) : base(detector)
        {
        }

        protected override LocalDetectorFsmTrigger DetectInternal()
        {
            var api = CreateApi();
            Detector.Chip = DetectChip(api);
            return LocalDetectorFsmTrigger.Yes;
        }

        /// <summary>
        /// Virtual, so a subclass can supply the API in another way.
        /// </summary>
        protected virtual Hif1Api CreateApi()
        {
            return new Hif1Api(Detector.Port.GetTransport(Protocol));
        }

        private ChipInfo DetectChip(Hif1Api api)
        {
            var chip = new ChipInfo { Address = Hif1NetworkAddress.Local };

            // Only this firmware read honours UseRetry; the chip type query below always passes
            // false.
            chip.Firmware = api.GetFirmwareInfo(chip, UseRetry);
            if (chip.Firmware.Family != ChipFamily.Ayalon)
            {
                return null;
            }
            chip.Family = chip.Firmware.Family;
            chip.Side = chip.Firmware.Side;
            chip.Type = api.GetChipType(chip, false);

            return chip;
        }
    }
}
