/*
 * Shared probe for VCP devices. A state opens a HIF API on the port transport for its protocol and
 * reads firmware, family and side, then chip type, unique id and gender, and stores the chip on
 * the detector. Gen3 firmware that reports waiting for host stops the probe early with a default
 * chip type. Subclasses supply the protocol and may override API creation or chip reading.
 */
using System;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Communication.Hif;
using Privito.Discovering.Hif;

namespace Privito.Discovering
{
    public abstract class VcpDetectingState : LocalDetectingState
    {
        public abstract ProtocolType Protocol { get; }

        public VcpDetectingState(LocalDetector detector) : base(detector)
        {
        }

        protected override LocalDetectorFsmTrigger DetectInternal()
        {
            HifApi api = this.CreateApi();
            this.Detector.Chip = this.DetectChip(api);
            // Only Yes is returned here. A failing query leaves by exception.
            return LocalDetectorFsmTrigger.Yes;
        }

        protected virtual HifApi CreateApi()
        {
            return new HifApi(this.Detector.Port.GetTransport(Protocol));
        }

        protected virtual ChipInfo DetectChip(HifApi api)
        {
            // The chip starts at the local VCP address with an empty id, which stays empty if the
            // wait-for-host path returns early.
            ChipInfo chip = new ChipInfo()
            {
                Address = VcpNetworkAddress.Local,
                UniqueId = ChipIdentity.Empty,
            };

            chip.Firmware = api.GetFirmwareInfo(chip, UseRetry);

            chip.Family = chip.Firmware.Family;
            chip.Side = chip.Firmware.Side;

            if (CheckWaitForHost(api, chip))
            {
                return chip;
            }

            chip.Type = api.GetChipType(chip, UseRetry);
            chip.ResolveSubProductFamily();

            // This query passes false for retry, unlike the firmware and chip type queries, which
            // follow UseRetry.
            chip.UniqueId = api.GetUniqueChipId(chip, false);

            chip.Gender = api.GetGender(chip);
            return chip;
        }

        private bool CheckWaitForHost(HifApi api, ChipInfo chip)
        {
            Gen3FirmwareInfo firmwareInfo = chip.Firmware as Gen3FirmwareInfo;
            // Only Gen3 firmware that is not already in its wait state is asked. A failed query is
            // logged, and IsWaitForHost keeps its previous value.
            if (firmwareInfo is not null && !firmwareInfo.IsWaitState)
            {
                try
                {
                    firmwareInfo.IsWaitForHost = api.GetWaitForHost(chip);
                }
                catch (Exception ex)
                {
                    Detector.DiscoveryLog.Warn(new DiscoveryLogMessage("Failed to get Wait For Host Status."), ex);
                }
                if (firmwareInfo.IsWaitForHost)
                {
                    // The family's default type replaces the queried one, and id and gender are
                    // left unread.
                    chip.Type = chip.Firmware.Family.DefaultChipType();
                    return true;
                }
            }
            return false;
        }
    }
}
