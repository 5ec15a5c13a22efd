/*
 * Collects one data-monitor sample from a VS3K chip over VCP. The monitoring loop calls
 * BeforeGetSample first, which applies any pending MaxError and RetRate resets queued in the
 * session. QueryModes comes next and fills the operation mode, and QueryData must follow it
 * because several of its reads depend on that mode being active. Most reads catch and log their
 * own failures, which leaves the affected fields empty, so one failing leaf does not lose the
 * whole sample. The target keeps the last raw received-packet counter between calls to report
 * per-sample deltas.
 */
using System;
using Privito.Abstractions;
using Privito.Common;
using Privito.Common.Logging;
using Privito.Discovering;
using Privito.Discovering.Hif;
using Privito.Discovering.Regs;
using Privito.Regs;

namespace ValUE.Business.Monitoring
{
    public class Vs3kVcpkDataMonitorTarget : Vs3kDataMonitorTarget 
    {
        /// <summary>
        /// Holds the raw received-packet counter from the previous read and starts at zero. As a
        /// result, the first sample reports the whole raw counter as its delta.
        /// </summary>
        private ulong _receivedPacketsCount;

        public Vs3kVcpkDataMonitorTarget(Chip chip) : base(chip)
        {
        }

        /// <summary>
        /// Popping a reset request consumes it, so each queued request triggers at most one reset.
        /// A MaxError request is popped only when MaxError is available for this chip.
        /// </summary>
        public override void BeforeGetSample()
        {
            if (SampleCalculator.IsMaxErrorAvailable(Chip))
            {
                if (Session.PopMaxErrReset())
                {
                    ResetMaxError();
                }
            }

            if (Session.PopRetRateReset())
            {
                ResetRateRate();
            }
        }

        public override void QueryModes(DataMonitorSample sample, DataMonitorContext context)
        {
            sample.HdmiInTmds = Vcp.Read<uint?, Vs3kHdmiInTmdsLeaf>(x => x.Tmds);
            sample.HdmiOutTmds = Vcp.Read<uint?, Vs3kHdmiOutTmdsLeaf>(x => x.Tmds);

            // The PAM mode may be read from the HDBT partner rather than from this chip.
            sample.PAM = ReadPam();

            sample.OperationMode = Vcp.ReadOperationMode();
            sample.CableLength = Vcp.ReadCableLength();
        }

        public override void QueryData(DataMonitorSample sample, DataMonitorContext context)
        {
            ReadHpdVoltage(sample);

            ReadMse(sample);

            // When MaxError is unavailable or the link is inactive, the read is skipped and the
            // field gets an empty Channels.
            sample.MaxErr = Vcp.ReadIf<Channels<int?>, MaxErrLeaf>(SampleCalculator.IsMaxErrorAvailable(Chip) && sample.OperationMode.IsActive(), 
                leaf => leaf.MaxErr, 
                new Channels<int?>());

            // After each active read the RetRate leaf is reset, so the next sample covers only the
            // interval since this one.
            sample.RetRate = Vcp.ReadIf<int?, RetRateLeaf>(sample.OperationMode.IsActive(), leaf => (int?)leaf.RetRate);
            if (sample.OperationMode.IsActive())
            {
                ResetRateRate();
            }

            // PER is read only while HDBT is enabled; otherwise the PER fields stay unset.
            if (Chip.HdbtEnabled)
            {
                ReadPer(sample);
            }

            sample.Temperature = Vcp.ReadIf<short?, TemperatureSensingLeaf>(SampleCalculator.IsTemperatureAvailable(Chip), x => x.Temperature);
        }

        private void ResetMaxError()
        {
            try
            {
                // Writing a single zero byte to the MaxErr leaf clears it. RetRate is cleared the
                // same way with four zero bytes.
                Vcp.Api.Set<MaxErrLeaf>(x => x.Data = new byte[1]).On(Chip).Execute(false);
            }
            catch (Exception ex)
            {
                Vcp.LogFailed("Failed to reset MaxError.", Chip, ex);
            }
        }

        private void ResetRateRate()
        {
            try
            {
                Vcp.Api.Set<RetRateLeaf>(x => x.Data = new byte[4]).On(Chip).Execute(false);
            }
            catch (Exception ex)
            {
                Vcp.LogFailed("Failed to reset RetRate.", Chip, ex);
            }
        }

        /// <summary>
        /// The HDMI In and HDMI Out reads have separate try blocks, so a failure on one side still
        /// lets the other side's fields be filled.
        /// </summary>
        private void ReadHpdVoltage(DataMonitorSample sample)
        {
            try
            {
                var hdmiInControlStatusLeaf = Vcp.Api.Get<Vs3kHdmiInControlStatusLeaf>().On(Chip).Execute(false);

                sample.HdmiInHpd = Convert.ToByte(hdmiInControlStatusLeaf.HpdToSourceStatus);
                sample.HdmiInVoltage = Convert.ToByte(hdmiInControlStatusLeaf.Hdmi5VFromSourceStatus);
                sample.HdmiInRxSense = hdmiInControlStatusLeaf.RxSenseToSource;
            }
            catch (Exception ex)
            {
                Vcp.LogFailed("Failed to read HDMI In status.", Chip, ex);
            }

            try
            {
                var hdmiOutControlStatusLeaf = Vcp.Api.Get<Vs3kHdmiOutControlStatusLeaf>().On(Chip).Execute(false);

                sample.HdmiOutHpd = Convert.ToByte(hdmiOutControlStatusLeaf.HpdFromSourceStatus);
                sample.HdmiOutVoltage = Convert.ToByte(hdmiOutControlStatusLeaf.Hdmi5VToSourceStatus);
                sample.HdmiOutRxSense = hdmiOutControlStatusLeaf.RxSenseFromSink;
            }
            catch (Exception ex)
            {
                Vcp.LogFailed("Failed to read HDMI Out status.", Chip, ex);
            }
        }

        private void ReadMse(DataMonitorSample sample)
        {
            // The channels are set to empty first. An inactive link or a failed read therefore
            // leaves empty values instead of the previous sample's values.
            sample.Mse = new Channels<int?>();
            sample.MseWindow = new Channels<int?>();

            var isActive = sample.OperationMode.IsActive();
            if (!isActive)
            {
                return;
            }

            try
            {
                var mse = Vcp.Api.Get<MseLeaf>()
                    .On(Chip)
                    .Execute(leaf => leaf.Mse.Convert(x => (int?)x), false);

                var mseWindow = new Channels<int?>();
                // The MSE window source depends on firmware. From FW_5_0_155 it comes from a
                // dedicated leaf, and from FW_4_2_6 from four raw registers A to D. Older firmware
                // gets a fixed value of 2^10, which is 1024.
                if (Chip.FirmwareVersion >= FirmwareVersion.FW_5_0_155)
                {
                    mseWindow = Vcp.Api.Get<MseWindowLeaf>()
                        .On(Chip)
                        .Execute(leaf => leaf.MseWindow.Convert(x => (int?)x), false);
                }
                else if (Chip.FirmwareVersion >= FirmwareVersion.FW_4_2_6)
                {
                    var addresses = new uint[]
                    {
                        (uint)RegDefs.REG_VS3K_MSE_WINDOW_A.Address,
                        (uint)RegDefs.REG_VS3K_MSE_WINDOW_B.Address,
                        (uint)RegDefs.REG_VS3K_MSE_WINDOW_C.Address,
                        (uint)RegDefs.REG_VS3K_MSE_WINDOW_D.Address,
                    };
                    var regs = Vcp.Api.ReadRegs(Chip, addresses);
                    mseWindow = new Channels<uint>(regs[0].Value, regs[1].Value, regs[2].Value, regs[3].Value).Convert(x => (int?)x);
                }
                else
                {
                    mseWindow = new Channels<int?>((int?)Math.Pow(2, 10));
                }

                // Both fields are assigned only after every read succeeds, so a failure in the
                // window read also discards the MSE values already read.
                sample.Mse = mse;
                sample.MseWindow = mseWindow;
            }
            catch (Exception ex)
            {
                Vcp.LogFailed("Failed to read MSE.", Chip, ex);
            }
        }

        private void ReadPer(DataMonitorSample sample)
        {
            // When the chip supports host-side PER calculation, the raw packet counters are sent
            // up. Otherwise the chip's own total PER status byte is used.
            if (Chip.SupportsPerOnHostCalculation())
            {
                ReadPerCounters(sample);
            }
            else
            {
                sample.TotalPER = Vcp.Read<byte?, BerVsLeaf>(x => x.Status.Total);
            }
        }

        private void ReadPerCounters(DataMonitorSample sample)
        {
            try
            {
                var packetCounterLeaf = Vcp.Api.Get<RxPacketCounterLeaf>()
                    .On(Chip)
                    .Execute(false);

                var errorPacketCounterLeaf = Vcp.Api.Get<RxErrorPacketCounterLeaf>()
                    .On(Chip)
                    .Execute(false);

                // After both counters are read, four 0xFF bytes are written to the error packet
                // counter leaf.
                Vcp.Api.Set<RxErrorPacketCounterLeaf>(l => l.Data = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF })
                    .On(Chip)
                    .Execute(false);

                // The received counter is compared with the previous raw value. A negative
                // difference means the counter has wrapped. Example: previous 0xFFFFFFF0 and
                // current 0x10 give 0xFFFFFFFF - 0xFFFFFFF0 + 0x10 = 31. Previous 100 and current
                // 250 give 150.
                if ((long)(packetCounterLeaf.GetPacketsCount() - _receivedPacketsCount) < 0)
                {
                    sample.ReceivedPacketsCount = 0xFFFFFFFF - _receivedPacketsCount +
                                                  packetCounterLeaf.GetPacketsCount();
                }
                else
                {
                    sample.ReceivedPacketsCount = packetCounterLeaf.GetPacketsCount() - _receivedPacketsCount;
                }

                // The raw value is stored for the next delta. It is not stored when a read throws,
                // so the next delta then spans both intervals.
                _receivedPacketsCount = packetCounterLeaf.GetPacketsCount();

                // Unlike the received count, the error count is reported as the raw counter value.
                sample.ErrorPacketsCount = errorPacketCounterLeaf.GetPacketsCount();
            }
            catch (Exception ex)
            {
                Vcp.LogFailed("Failed to read packet counters.", Chip, ex);
            }
        }

        private PamMode ReadPam()
        {
            Chip pamChip;
            var partnerChip = Chip.HdbtPartner;
            // A partner that is itself a VS3K or a DanTx supplies the PAM mode; in every other
            // case this chip is read.
            if (partnerChip != null && (partnerChip.IsVs3k || partnerChip.IsDanTx))
            {
                pamChip = partnerChip;
            }
            else
            {
                pamChip = Chip;
            }

            return Vcp.ReadPam(pamChip);
        }
    }
}
