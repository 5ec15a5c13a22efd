/*
 * Collects link, operation mode, MSE, MaxErr, retransmission rate, packet error, bit error and
 * temperature readings from a chip into a DataMonitorSample, then turns them into derived sample
 * objects and named output fields. QueryData reads the device, AfterGetSample resets
 * retransmission on the chip, Calculate wraps the raw values in sample objects, and GetFields
 * reads those objects back, so Calculate must run on a sample before GetFields. Raw counter values
 * are kept between polls so packet counts can be reported per interval. VA70000 chips get a second
 * channel, a device-read operation mode and their own packet counter path.
 */
using System;
using System.Collections.Generic;
using Privito.Abstractions;
using Privito.Discovering;
using Privito.Discovering.Hif;
using ValUE.Business.Hif;

namespace ValUE.Business.Monitoring
{
    public class Va6kDataMonitorTarget : DataMonitorTarget
    {
        /// <summary>
        /// Raw counter value from the previous poll, used to turn the chip's running count into a
        /// per-poll delta; it starts at 0, so the first delta equals the raw counter itself.
        /// </summary>
        private uint _receivedPacketsCountPrev;
        private uint _errorPacketsCountPrev;
        /// <summary>
        /// Same role as the two fields above, for the BIST receive packet counter used by host-side
        /// BER.
        /// </summary>
        private uint _bistRxPacketsCountPrev;

        public Va6kDataMonitorTarget(Chip chip) : base(chip)
        {

        }

        public override void QueryModes(DataMonitorSample sample, DataMonitorContext context)
        {

        }

        /// <summary>
        /// Order matters: link status is read first because ReadOperationMode depends on it, and
        /// the operation mode is set before every read that is gated on OperationMode.IsActive().
        /// </summary>
        public override void QueryData(DataMonitorSample sample, DataMonitorContext context)
        {
            sample.LinkStatus = ReadLinkStatus();
            ReadOperationMode(sample);
            ReadMse(sample);
            // MaxErr is read only when the chip offers it and the link is active; the empty
            // Channels passed in is the fallback value for the other case.
            sample.MaxErr = Vcp.ReadIf<Channels<int?>, MaxErrLeaf>(SampleCalculator.IsMaxErrorAvailable(Chip) && sample.OperationMode.IsActive(), leaf => leaf.MaxErr, new Channels<int?>());
            sample.RetRate = Vcp.ReadIf<int?, RetRateLeaf>(sample.OperationMode.IsActive(), leaf => leaf.RetRate);
            ReadPer(sample);
            ReadBer(sample);
            sample.Temperature = Vcp.ReadIf<short?, TemperatureSensingLeaf>(SampleCalculator.IsTemperatureAvailable(Chip), l => l.Temperature);
        }

        /// <summary>
        /// Runs after each sample is taken; a failed reset is only logged, so sampling carries on.
        /// </summary>
        public override void AfterGetSample()
        {
            try
            {
                Vcp.Api.ResetRetransmission(Chip);
            }
            catch (Exception ex)
            {
                Vcp.LogSetLeafFailed(Chip, ex);
            }
        }

        /// <summary>
        /// Any link status other than Locked, including null from a failed read, leaves the mode as
        /// Deactivated, which in turn skips the MSE, MaxErr, RetRate, PER and BER reads.
        /// </summary>
        private void ReadOperationMode(DataMonitorSample sample)
        {
            OperationMode operationMode = OperationMode.Deactivated;

            if (sample.LinkStatus == LinkStatus.Locked)
            {
                // Only VA70000 chips report their mode from the device; any other family with a
                // locked link is taken to be in Wit mode.
                if (Chip.Family == ChipFamily.VA70000)
                {
                    operationMode = Vcp.ReadOperationMode();
                }
                else
                {
                    operationMode = OperationMode.Wit;
                }
            }

            sample.OperationMode = operationMode;
        }

        private void ReadMse(DataMonitorSample sample)
        {
            // Empty channels are set first so an inactive link or a failed read leaves empty
            // values in the sample rather than values from an earlier one.
            sample.Mse = new Channels<int?>();
            sample.MseWindow = new Channels<int?>();

            if (sample.OperationMode.IsActive())
            {
                try
                {
                    Channels<int?> mse = Vcp.Api.Get<MseLeaf>().On(Chip)
                        .Execute(leaf => leaf.Mse.Convert(x => (int?)x));

                    Channels<int?> mseWindow = new Channels<int?>();
                    if (Chip.Family == ChipFamily.VA70000)
                    {
                        mseWindow = Vcp.Api.Get<MseWindowLeaf>().On(Chip)
                            .Execute(leaf => leaf.MseWindow.Convert(x => (int?)x));
                    }

                    // Both results are assigned only after both reads succeed, so a failure on the
                    // window read does not leave MSE filled with the window empty.
                    sample.Mse = mse;
                    sample.MseWindow = mseWindow;
                }
                catch (Exception ex)
                {
                    Vcp.LogFailed("Failed to read MSE.", Chip, ex);
                }
            }
        }

        private void ReadPer(DataMonitorSample sample)
        {
            // Chips that support host-side PER supply raw packet counters for the calculator;
            // others report a PER exponent directly, which is read only while the link is active.
            if (Chip.SupportsPerOnHostCalculation())
            {
                ReadPerCounters(sample);
            }
            else
            {
                sample.ExponentOfPER = sample.OperationMode.IsActive() ? Vcp.Read<uint?, PerLeaf>(leaf => leaf.PerValue) : null;
            }
        }

        private void ReadPerCounters(DataMonitorSample sample)
        {
            try
            {
                uint? receivedPacketsCountDelta = null;
                uint? errorPacketsCountDelta = null;

                // VA70000 exposes received and error counts in one leaf, and both are turned into
                // deltas against the stored previous values.
                if (Chip.Family == ChipFamily.VA70000)
                {
                    TotalDeliveredPacketLeaf counter = Vcp.Api.Get<TotalDeliveredPacketLeaf>().On(Chip).Execute();
                    receivedPacketsCountDelta = GetDeltaWithOverflow(counter.ReceivedPacketsCount, _receivedPacketsCountPrev);
                    _receivedPacketsCountPrev = counter.ReceivedPacketsCount;
                    errorPacketsCountDelta = GetDeltaWithOverflow(counter.ErrorPacketsCount, _errorPacketsCountPrev);
                    _errorPacketsCountPrev = counter.ErrorPacketsCount;
                }
                else
                {
                    // Read received packet counter
                    RxPacketCounterLeaf rxCounter = Vcp.Api.Get<RxPacketCounterLeaf>().On(Chip).Execute();

                    // Read error counter
                    RxErrorPacketCounterLeaf errorCounter = Vcp.Api.Get<RxErrorPacketCounterLeaf>().On(Chip).Execute();
                    // Clear counter
                    Vcp.Api.Set<RxErrorPacketCounterLeaf>(leaf => leaf.Data = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF }).On(Chip).Execute();

                    // On other families only the received count is a delta; the error counter leaf
                    // is overwritten with a fixed byte pattern right after being read, and its
                    // value is used as it stands rather than as a delta.
                    receivedPacketsCountDelta = GetDeltaWithOverflow((uint)rxCounter.GetPacketsCount(), _receivedPacketsCountPrev);
                    _receivedPacketsCountPrev = (uint)rxCounter.GetPacketsCount();
                    errorPacketsCountDelta = (uint)errorCounter.GetPacketsCount();
                }

                // Counts are stored only if every read succeeded; on an exception the sample keeps
                // whatever counts it already held.
                sample.ReceivedPacketsCount = receivedPacketsCountDelta;
                sample.ErrorPacketsCount = errorPacketsCountDelta;
            }
            catch (Exception ex)
            {
                Vcp.LogFailed("Failed to read packet counters.", Chip, ex);
            }
        }

        private void ReadBer(DataMonitorSample sample)
        {
            // Chips without BER support leave all BER fields of the sample untouched.
            if (!SampleCalculator.IsBerAvailable(Chip))
            {
                return;
            }

            if (Chip.SupportsBerOnHostCalculation())
            {
                ReadBerCounters(sample);
            }
            else
            {
                sample.ExponentOfBER = sample.OperationMode.IsActive() ? Vcp.Read<uint?, BerVaLeaf>(leaf => leaf.ExponentOfBER) : null;
            }
        }

        private void ReadBerCounters(DataMonitorSample sample)
        {
            try
            {
                BistRxPacketCountLeaf bistRxPacketCount = Vcp.Api.Get<BistRxPacketCountLeaf>().On(Chip).Execute();
                BistTxMinMaxPacketLengthLeaf packetLength = Vcp.Api.Get<BistTxMinMaxPacketLengthLeaf>().On(Chip).Execute();
                BistRxBitErrorCountLeaf bistRxBitErrorCount = Vcp.Api.Get<BistRxBitErrorCountLeaf>().On(Chip).Execute();

                // Packet count becomes a per-poll delta, while the bit error count is stored as
                // read.
                sample.BistRxPacketsCount = GetDeltaWithOverflow(bistRxPacketCount.PacketsCount, _bistRxPacketsCountPrev);
                _bistRxPacketsCountPrev = bistRxPacketCount.PacketsCount;
                // Bits per packet is the mean of the configured min and max packet lengths, for
                // example 100 and 200 give 150.
                sample.NumberOfBitsInPacket = Convert.ToUInt32((packetLength.MinPacketLength + packetLength.MaxPacketLength) / 2);
                sample.BISTRxBitErrorCount = bistRxBitErrorCount.BistRxBitErrorCount;
            }
            catch (Exception ex)
            {
                Vcp.LogFailed("Failed to read packet counters.", Chip, ex);
            }
        }

        private uint GetDeltaWithOverflow(uint current, uint prev)
        {
            // In the default unchecked context unsigned subtraction wraps modulo 2^32, so a
            // counter that rolled over still gives the right delta, for example prev 4294967290
            // and current 5 give 11.
            uint delta = current - prev;
            if (delta >= 0)
            {
                return delta;
            }
            else
            {
                return uint.MaxValue - prev + current;
            }
        }

        /// <summary>
        /// Builds a fresh calculator for each sample and adds one sample object per metric; MaxErr,
        /// PER and BER calculations also take Session, which carries state across samples.
        /// </summary>
        public override void Calculate(DataMonitorSample sample)
        {
            SampleCalculator calculator = new SampleCalculator(Chip, Chip.HdbtPartner);
            calculator.Sample = sample;

            var mse = new MseAutomotiveSample(calculator, sample.Timestamp, sample.Mse, sample.MseWindow);
            sample.AddSample(mse);

            var maxErr = new MaxErrAutomotiveSample(calculator, sample.Timestamp, sample.MaxErr, Chip.Type);
            calculator.CalculateMaxErrAvg(Session, maxErr);
            sample.AddSample(maxErr);

            var retRate = new RetRateAutomotiveSample(calculator, sample.Timestamp, (double?)sample.RetRate);
            sample.AddSample(retRate);

            PerSample per;
            if (Chip.SupportsPerOnHostCalculation())
            {
                // Host-side PER uses the packet deltas from ReadPerCounters; otherwise the device
                // exponent is passed, with NaN standing for a missing reading.
                per = new PerSample(calculator, sample.Timestamp, sample.ReceivedPacketsCount, sample.ErrorPacketsCount);
                calculator.CalculatePER(Session, per);
            }
            else
            {
                per = new PerSample(calculator, sample.Timestamp, sample.ExponentOfPER.HasValue ? sample.ExponentOfPER.Value : double.NaN);
            }
            sample.TotalPER = (int?)per.Value;
            sample.AddSample(per);

            // BER and temperature objects are added only when the chip supports them, and
            // GetFields checks the same conditions before it looks them up.
            if (SampleCalculator.IsBerAvailable(Chip))
            {
                BerVa6xSample ber;
                if (Chip.SupportsBerOnHostCalculation())
                {
                    ber = new BerVa6xSample(calculator, sample.Timestamp, sample.NumberOfBitsInPacket, sample.BistRxPacketsCount, sample.BISTRxBitErrorCount);
                    calculator.CalculateBER(Session, ber);
                }
                else
                {
                    ber = new BerVa6xSample(calculator, sample.Timestamp, (int?)sample.ExponentOfBER);
                }
                sample.TotalBER = (int?)ber.Value;
                sample.AddSample(ber);
            }

            if (SampleCalculator.IsTemperatureAvailable(Chip))
            {
                var temperature = new TemperatureSample(calculator, sample.Timestamp, sample.Temperature);
                sample.AddSample(temperature);
            }
        }

        /// <summary>
        /// A lazy iterator: fields are produced only as the caller enumerates, and each GetSample
        /// call expects the matching object added by Calculate.
        /// </summary>
        public override IEnumerable<DataMonitorField> GetFields(DataMonitorSample sample)
        {
            SampleCalculator calculator = new SampleCalculator(Chip, Chip.HdbtPartner);
            calculator.Sample = sample;

            yield return new DataMonitorField(DataMonitorFieldNames.TimeStamp, sample.Timestamp);
            yield return new DataMonitorField(DataMonitorFieldNames.OperationMode, sample.OperationMode.GetDisplayValue());

            // MSE
            MseAutomotiveSample mseSample = sample.GetSample<MseAutomotiveSample>();
            yield return new DataMonitorField(DataMonitorFieldNames.MSE_chA, mseSample.Value[0]);
            yield return new DataMonitorField(DataMonitorFieldNames.MSE_chA_dB, mseSample.ValueDb[0]);
            // 2 channel device
            if (Chip.Family == ChipFamily.VA70000)
            {
                yield return new DataMonitorField(DataMonitorFieldNames.MSE_chB, mseSample.Value[1]);
                yield return new DataMonitorField(DataMonitorFieldNames.MSE_chB_dB, mseSample.ValueDb[1]);
            }

            // MaxErr
            MaxErrAutomotiveSample maxErrSample = sample.GetSample<MaxErrAutomotiveSample>();
            yield return new DataMonitorField(DataMonitorFieldNames.MaxErr_chA, maxErrSample.Value[0]);
            yield return new DataMonitorField(DataMonitorFieldNames.MaxErr_chA_dB, maxErrSample.ValueDb[0]);
            yield return new DataMonitorField(DataMonitorFieldNames.MaxErrAvg_chA_dB, maxErrSample.ValueDbAvg[0]);
            // 2 channel device
            if (Chip.Family == ChipFamily.VA70000)
            {
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErr_chB, maxErrSample.Value[1]);
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErr_chB_dB, maxErrSample.ValueDb[1]);
                yield return new DataMonitorField(DataMonitorFieldNames.MaxErrAvg_chB_dB, maxErrSample.ValueDbAvg[1]);
            }

            // RetRate
            RetRateAutomotiveSample retRateSample = sample.GetSample<RetRateAutomotiveSample>();
            yield return new DataMonitorField(DataMonitorFieldNames.RetRate, retRateSample.NormalizedDataMonitorLogsValue);

            // PER
            if (Chip.SupportsPerOnHostCalculation())
            {
                // With host-side PER the raw error count goes out next to the computed PER;
                // otherwise the device exponent is output under the same TotalPER name.
                PerSample perSample = sample.GetSample<PerSample>();
                yield return new DataMonitorField(DataMonitorFieldNames.ErrorPacketsCount, sample.ErrorPacketsCount);
                yield return new DataMonitorField(DataMonitorFieldNames.TotalPER, perSample.Value);
            }
            else
            {
                yield return new DataMonitorField(DataMonitorFieldNames.TotalPER, sample.ExponentOfPER);
            }

            // BER
            if (SampleCalculator.IsBerAvailable(Chip))
            {
                // Host-side BER outputs its three inputs along with the result, so each logged BER
                // value can be traced to the counts it came from.
                if (Chip.SupportsBerOnHostCalculation())
                {
                    BerVa6xSample berSample = sample.GetSample<BerVa6xSample>();
                    yield return new DataMonitorField(DataMonitorFieldNames.BistRxPacketsCount, sample.BistRxPacketsCount);
                    yield return new DataMonitorField(DataMonitorFieldNames.BISTRxBitErrorCount, sample.BISTRxBitErrorCount);
                    yield return new DataMonitorField(DataMonitorFieldNames.NumberOfBitsInPacket, sample.NumberOfBitsInPacket);
                    yield return new DataMonitorField(DataMonitorFieldNames.TotalBER, berSample.Value);
                }
                else
                {
                    yield return new DataMonitorField(DataMonitorFieldNames.TotalBER, sample.ExponentOfBER);
                }
            }

            // Temperature
            if (SampleCalculator.IsTemperatureAvailable(Chip))
            {
                TemperatureSample temperatureSample = sample.GetSample<TemperatureSample>();
                yield return new DataMonitorField(DataMonitorFieldNames.Temperature, temperatureSample.TemperatureDegrees);
            }
        }

        /// <summary>
        /// Returns Locked or NoLock from the link query, and null when the query throws, after
        /// logging the failure.
        /// </summary>
        private LinkStatus? ReadLinkStatus()
        {
            LinkStatus? result;
            try
            {
                LinkStatus linkStatus = Vcp.Api.HasLink(Chip) ? LinkStatus.Locked : LinkStatus.NoLock;
                result = linkStatus;
            }
            catch (Exception ex)
            {
                Vcp.LogGetLeafFailed(Chip, ex);
                result = null;
            }

            return result;
        }
    }
}
