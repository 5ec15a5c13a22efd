/*
 * Reads link-quality data from a chip over Hif1 and turns it into typed sub-samples and named
 * output fields for a data monitor. The concrete Hif1 class fills raw values into a
 * DataMonitorSample through BeforeGetSample, QueryModes and QueryData. The abstract base then
 * wraps those raw values in HPD, MSE, max-error, ret-rate, PER and temperature sub-samples in
 * Calculate, and GetFields flattens them into DataMonitorField entries. GetFields reads only the
 * sub-samples that Calculate added, so Calculate must run on a sample first. Most raw reads catch
 * exceptions, log them and leave empty or null values, and these show up as null fields rather
 * than errors.
 */
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Programming;
using Privito.Discovering;
using Privito.Discovering.Regs;
using Privito.Discovering.Hif1;
using System;
using Privito.Helpers;

namespace ValUE.Business.Monitoring
{
    /// <summary>
    /// Provides the calculation and field layout for these chips, while subclasses supply how the
    /// raw values are read.
    /// </summary>
    public abstract class Vs3kDataMonitorTarget : DataMonitorTarget
    {
        public Vs3kDataMonitorTarget(Chip chip) : base(chip)
        {
        }

        /// <summary>
        /// Calls the base first, then pushes resets for the max-error and ret-rate state kept by
        /// the session. Calculate later passes that session to CalculateMaxErrAvg and CalculatePER.
        /// </summary>
        public override void Init(DataMonitorSession session)
        {
            base.Init(session);

            Session.PushResetMaxErr();
            Session.PushResetRetRate();
        }

        public override void Calculate(DataMonitorSample sample)
        {
            // A new calculator is made for every sample and bound to the chip and its HDBT
            // partner; each derived sample below takes it.
            SampleCalculator sampleCalculator = new SampleCalculator(Chip, Chip.HdbtPartner);
            sampleCalculator.Sample = sample;

            // Copies the raw HPD, 5V and RX-sense readings for both HDMI sides unchanged.
            HpdVs3kSample hpdSample = new HpdVs3kSample(
                sample.Timestamp,
                sample.HdmiInVoltage, sample.HdmiInHpd, sample.HdmiInRxSense,
                sample.HdmiOutVoltage, sample.HdmiOutHpd, sample.HdmiOutRxSense);

            sample.AddSample(hpdSample);

            MseVs3kSample mseSample = new MseVs3kSample(sampleCalculator, sample.Timestamp, sample.Mse, sample.MseWindow);
            sample.AddSample(mseSample);

            // The max-error sub-sample is added only for chips that report it as available, so
            // later samples from other chips have no max-error entry.
            if (SampleCalculator.IsMaxErrorAvailable(Chip))
            {
                MaxErrVs3kSample maxErrSample = new MaxErrVs3kSample(sampleCalculator, sample.Timestamp, sample.MaxErr, 1u);
                // The average is computed against the session, not just this sample, so it depends
                // on earlier samples and on the reset pushed in Init.
                sampleCalculator.CalculateMaxErrAvg(Session, maxErrSample);
                sample.AddSample(maxErrSample);
            }

            if (SampleCalculator.IsRetRateAvailable(Chip))
            {
                RetRateVs3kSample retRateSample = new RetRateVs3kSample(sampleCalculator, sample.Timestamp, sample.RetRate);
                sample.AddSample(retRateSample);
            }

            PerSample perSample;
            // This branch matches the one in QueryData. With host calculation, PER comes from the
            // packet and error counts read there. Otherwise the chip-reported TotalPER is used,
            // and null becomes NaN.
            if (Chip.SupportsPerOnHostCalculation())
            {
                perSample = new PerSample(sampleCalculator, sample.Timestamp, sample.ReceivedPacketsCount, sample.ErrorPacketsCount);
                sampleCalculator.CalculatePER(Session, perSample);
            }
            else
            {
                perSample = new PerSample(sampleCalculator, sample.Timestamp, sample.TotalPER ?? double.NaN);
            }
            
            // A PER sub-sample is added on both paths, so GetFields always finds one after
            // Calculate.
            sample.AddSample(perSample);

            if (SampleCalculator.IsTemperatureAvailable(Chip))
            {
                Vs3kTemperatureSample tempSample = new Vs3kTemperatureSample(sampleCalculator, sample.Timestamp, sample.Temperature);
                sample.AddSample(tempSample);
            }
        }

        /// <summary>
        /// This is an iterator, so nothing is read until the caller enumerates it. The first fields
        /// are header values taken straight from the sample.
        /// </summary>
        public override IEnumerable<DataMonitorField> GetFields(DataMonitorSample sample)
        {
            SampleCalculator sampleCalculator = new SampleCalculator(Chip, Chip.HdbtPartner);
            sampleCalculator.Sample = sample;

            yield return new DataMonitorField(DataMonitorFieldNames.TimeStamp, sample.Timestamp);
            yield return new DataMonitorField(DataMonitorFieldNames.OperationMode, sample.OperationMode.GetDisplayValue());
            yield return new DataMonitorField(DataMonitorFieldNames.CableLen, sample.CableLengthFormatted);
            // Example: a Main-gender chip gives the title "PAM.MainChannel".
            yield return new DataMonitorField(FormatPamTitle(Chip, "PAM.{0}Channel"), sample.PAM);

            // The HPD and MSE fields are emitted even when the sub-sample is missing, and their
            // values then become null through the null-conditional access.
            var hpdSample = sample.GetSample<HpdVs3kSample>();
            yield return new DataMonitorField("In." + DataMonitorFieldNames.SystemStatusHDMIHPD, hpdSample?.HdmiInHpd);
            yield return new DataMonitorField("In." + DataMonitorFieldNames.SystemStatusHDMI5V, hpdSample?.HdmiInVoltage);
            yield return new DataMonitorField("In." + DataMonitorFieldNames.RXSense, hpdSample?.HdmiInRxSense);
            yield return new DataMonitorField("In." + DataMonitorFieldNames.Tmds, sample.HdmiInTmds);
            yield return new DataMonitorField("Out." + DataMonitorFieldNames.SystemStatusHDMIHPD, hpdSample?.HdmiOutHpd);
            yield return new DataMonitorField("Out." + DataMonitorFieldNames.SystemStatusHDMI5V, hpdSample?.HdmiOutVoltage);
            yield return new DataMonitorField("Out." + DataMonitorFieldNames.RXSense, hpdSample?.HdmiOutRxSense);
            yield return new DataMonitorField("Out." + DataMonitorFieldNames.Tmds, sample.HdmiOutTmds);
            
            var mseSample = sample.GetSample<MseVs3kSample>();
            // Indexes 0 to 3 map to channels A to D in both the raw and dB arrays.
            yield return new DataMonitorField(DataMonitorFieldNames.MSE_chA, mseSample?.Value[0]);
            yield return new DataMonitorField(DataMonitorFieldNames.MSE_chB, mseSample?.Value[1]);
            yield return new DataMonitorField(DataMonitorFieldNames.MSE_chC, mseSample?.Value[2]);
            yield return new DataMonitorField(DataMonitorFieldNames.MSE_chD, mseSample?.Value[3]);
            yield return new DataMonitorField(DataMonitorFieldNames.MSE_chA_dB, mseSample?.ValueDb[0]);
            yield return new DataMonitorField(DataMonitorFieldNames.MSE_chB_dB, mseSample?.ValueDb[1]);
            yield return new DataMonitorField(DataMonitorFieldNames.MSE_chC_dB, mseSample?.ValueDb[2]);
            yield return new DataMonitorField(DataMonitorFieldNames.MSE_chD_dB, mseSample?.ValueDb[3]);

            var maxErrSample = sample.GetSample<MaxErrVs3kSample>();
            // The whole max-error group is left out when Calculate did not add it, so the set of
            // fields depends on the chip.
            if(maxErrSample != null)
            {
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErr_chA, maxErrSample?.Value[0]);
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErr_chB, maxErrSample?.Value[1]);
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErr_chC, maxErrSample?.Value[2]);
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErr_chD, maxErrSample?.Value[3]);
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErr_chA_dB, maxErrSample?.ValueDb[0]);
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErr_chB_dB, maxErrSample?.ValueDb[1]);
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErr_chC_dB, maxErrSample?.ValueDb[2]);
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErr_chD_dB, maxErrSample?.ValueDb[3]);
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErrAvg_chA_dB, maxErrSample?.ValueDbAvg[0]);
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErrAvg_chB_dB, maxErrSample?.ValueDbAvg[1]);
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErrAvg_chC_dB, maxErrSample?.ValueDbAvg[2]);
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErrAvg_chD_dB, maxErrSample?.ValueDbAvg[3]);
            }

            var retRateSample = sample.GetSample<RetRateVs3kSample>();
            if (retRateSample != null)
            {
                // The normalized log value is emitted here, not a raw register value.
                yield return new DataMonitorField(DataMonitorFieldNames.RetRate, retRateSample.NormalizedDataMonitorLogsValue);
            }
            
            var perSample = sample.GetSample<PerSample>();
            // This field is always present. It may hold NaN when the chip gave no PER.
            yield return new DataMonitorField(DataMonitorFieldNames.TotalPER, perSample?.Value);

            var tempSample = sample.GetSample<Vs3kTemperatureSample>();
            // The temperature field appears only for chips where Calculate added a temperature
            // sub-sample.
            if (tempSample != null)
            {
                yield return new DataMonitorField(DataMonitorFieldNames.Temperature, tempSample?.TemperatureDegrees);
            }
        }

        /// <summary>
        /// Substitutes "Return" or "Main" into the format for those genders. Any other gender
        /// ignores the format and returns plain "PAM".
        /// </summary>
        public static string FormatPamTitle(Chip chip, string format)
        {
            switch(chip.Gender)
            {
                case ChipGender.Return: return string.Format(format, "Return");
                case ChipGender.Main: return string.Format(format, "Main");
                default: return "PAM";
            }
        }
    }

    public class Vs3kHif1DataMonitorTarget : Vs3kDataMonitorTarget
    {
        public Vs3kHif1DataMonitorTarget(Chip chip) : base(chip)
        {
        }

        /// <summary>
        /// Clears the chip's max-error before a sample is taken, but only where max-error is
        /// available; failures are just logged.
        /// </summary>
        public override void BeforeGetSample()
        {
            if (SampleCalculator.IsMaxErrorAvailable(Chip))
            {
                ResetMaxError();
            }
        }

        /// <summary>
        /// TMDS is always read. Operation mode and cable length are read only when HDBT is enabled,
        /// and are otherwise left as they were in the sample.
        /// </summary>
        public override void QueryModes(DataMonitorSample sample, DataMonitorContext context)
        {
            var tmds = Hif1.ReadTmds();
            ApplyTmds(sample, tmds);

            if (Chip.HdbtEnabled)
            {
                sample.OperationMode = Hif1.ReadOperationMode();
                // The cable length is read through the HDBT partner chip, not through this chip.
                sample.CableLength = Hif1.Read<uint?, GetCableLengthCommand>(Chip.HdbtPartner, command => command.Length);
            }
        }

        public override void QueryData(DataMonitorSample sample, DataMonitorContext context)
        {
            // If the status is null, ApplyHpd returns early and the HPD fields keep their
            // defaults.
            var hpd5vStatus = Hif1.Read<Hpd5VStatus?, GetHpd5VCommand>(command => command.Status);
            ApplyHpd(sample, hpd5vStatus);

            ReadMse(sample);

            // The max-error is read here on every call, though Calculate uses it only on chips
            // where it is available.
            sample.MaxErr = Hif1.Read<Channels<int?>, GetMaxErrorCommand>(
                c => new Channels<int?>(c.MaxError.ChannelA, c.MaxError.ChannelB, c.MaxError.ChannelC, c.MaxError.ChannelD),
                new Channels<int?>());

            // The counters are read before the CRC error register is cleared. Reversing this would
            // lose the errors counted since the last sample, and the next read would count only
            // errors that arrive after the clear.
            if (Chip.SupportsPerOnHostCalculation())
            {
                sample.ReceivedPacketsCount = ReadRxPacketCounter();
                sample.ErrorPacketsCount = ReadErrorPacketsCounter();
                ResetErrorCountReg();
            }
            else
            {
                sample.TotalPER = ReadPer();
            }
        }

        private void ResetMaxError()
        {
            try
            {
                Hif1.Api.RunCommand<ClearMaxErrorCommand>(Chip);
            }
            catch (Exception ex)
            {
                Hif1.LogFailed($"Failed to reset MaxError.", Chip, ex);
            }
        }

        private void ApplyTmds(DataMonitorSample sample, double? tmds)
        {
            // The readings are routed by the side opposite the partner: Input goes to the HDMI-in
            // fields, and every other side goes to HDMI-out.
            if (Chip.HdbtPartner.Side.Opposite() == ChipSide.Input)
            {
                // The cast truncates the double toward zero, and null stays null.
                sample.HdmiInTmds = (uint?)tmds;
            }
            else
            {
                sample.HdmiOutTmds = (uint?)tmds;
            }
        }

        private void ApplyHpd(DataMonitorSample sample, Hpd5VStatus? hpd5vStatus)
        {
            if (!hpd5vStatus.HasValue)
                return;

            if(Chip.HdbtPartner.Side.Opposite() == ChipSide.Input)
            {
                sample.HdmiInHpd = hpd5vStatus.Value.CurrentHpd;
                sample.HdmiInVoltage = hpd5vStatus.Value.FiveVoltsFromHdmi;
                sample.HdmiInRxSense = hpd5vStatus.Value.RxSense;
            }
            else
            {
                sample.HdmiOutHpd = hpd5vStatus.Value.CurrentHpd;
                sample.HdmiOutVoltage = hpd5vStatus.Value.FiveVoltsFromHdmi;
                sample.HdmiOutRxSense = hpd5vStatus.Value.RxSense;
            }
        }

        private void ReadMse(DataMonitorSample sample)
        {
            // Empty channels are set first, so a failed read leaves empty values and not stale
            // ones from earlier.
            sample.Mse = new Channels<int?>();
            sample.MseWindow = new Channels<int?>();
            try
            {
                // All eight reads must succeed before anything is assigned. If one throws, both
                // Mse and MseWindow stay empty.
                int mseChA = (int)Hif1.Api.ReadReg(Chip, RegDefs.REG_VS3K_MSE_A);
                int mseChB = (int)Hif1.Api.ReadReg(Chip, RegDefs.REG_VS3K_MSE_B);
                int mseChC = (int)Hif1.Api.ReadReg(Chip, RegDefs.REG_VS3K_MSE_C);
                int mseChD = (int)Hif1.Api.ReadReg(Chip, RegDefs.REG_VS3K_MSE_D);

                int mseChAWindow = (int)Hif1.Api.ReadReg(Chip, RegDefs.REG_VS3K_MSE_WINDOW_A);
                int mseChBWindow = (int)Hif1.Api.ReadReg(Chip, RegDefs.REG_VS3K_MSE_WINDOW_B);
                int mseChCWindow = (int)Hif1.Api.ReadReg(Chip, RegDefs.REG_VS3K_MSE_WINDOW_C);
                int mseChDWindow = (int)Hif1.Api.ReadReg(Chip, RegDefs.REG_VS3K_MSE_WINDOW_D);

                sample.Mse = new Channels<int?>(mseChA, mseChB, mseChC, mseChD);
                sample.MseWindow = new Channels<int?>(mseChAWindow, mseChBWindow, mseChCWindow, mseChDWindow);
            }
            catch (Exception ex)
            {
                Hif1.LogFailed("Failed to read MSE.", Chip, ex);
            }
        }

        /// <summary>
        /// Sums 16 registers spaced 4 bytes apart from the PTYPE_00 address. For example, i = 3
        /// reads startReg + 12. The ulong total avoids overflow when several 32-bit counts are
        /// added.
        /// </summary>
        private ulong? ReadRxPacketCounter()
        {
            uint startReg = (uint)RegDefs.REG_VS3K_RX_PTYPE_00_PACKETS_REG.Address;
            uint reg = 0;

            try
            {
                ulong? total = 0;
                for (uint i = 0; i < 16; i++)
                {
                    reg = startReg + i * 4;
                    uint regVal = Hif1.Api.ReadReg(Chip, reg);
                    total += regVal;
                }
                return total;
            }
            catch (Exception ex)
            {
                Hif1.LogFailed($"Failed to read packets counter.", Chip, ex);
                return default(ulong?);
            }
        }

        private ulong? ReadErrorPacketsCounter()
        {
            try
            {
                uint reg = (uint)RegDefs.REG_VS3K_CRC_ERR_COUNT.Address;
                // The 32-bit register value is widened to ulong? to match the received-packet
                // count.
                return Hif1.Api.ReadReg(Chip, reg);
            }
            catch (Exception ex)
            {
                Hif1.LogFailed($"Failed to read error packets counter.", Chip, ex);
                return default(ulong?);
            }
        }

        /// <summary>
        /// Writes 0 to the CRC error register so the next ReadErrorPacketsCounter counts from zero.
        /// A failure is only logged, so the count may keep adding up.
        /// </summary>
        private void ResetErrorCountReg()
        {
            uint reg = (uint)RegDefs.REG_VS3K_CRC_ERR_COUNT.Address;
            try
            {
                Hif1.Api.WriteReg(Chip, reg, 0);
            }
            catch (Exception ex)
            {
                Hif1.LogFailed($"Failed to reset error packets counter.", Chip, ex);
            }
        }

        /// <summary>
        /// Takes the Total of the BER status as the PER value and returns null when the status or
        /// its Total is missing. In Calculate, a null TotalPER becomes NaN.
        /// </summary>
        private int? ReadPer()
        {
            try
            {
                var ber = Hif1.Read<BerStatus?, GetBerCommand>(x => x.Ber);
                var berTotal = ber?.Total;
                return berTotal != null ? (int?)berTotal : null;
            }
            catch (Exception ex)
            {
                Hif1.LogFailed("Failed to read PER.", Chip, ex);
                return default(int?);
            }
        }
    }
}
