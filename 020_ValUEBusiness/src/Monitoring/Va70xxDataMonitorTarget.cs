/*
 * Collects per-port analog PHY link data from one chip on each monitoring cycle and turns it into
 * derived samples and named output fields. BeforeGetSample reads every enabled APhy port's link
 * status into _statuses. For ports whose status is Normal, it may reset RX counters and writes
 * non-sticky register bits. QueryData reuses that status snapshot while reading gears, profiles,
 * quality levels, MSE, BIST and RX/TX counters into the sample, Calculate wraps those raw values
 * in sample objects, and GetFields emits them. Per-port values go in four-slot arrays indexed by
 * port Id, with null left for absent, disabled or non-Normal ports and for failed reads, which are
 * logged as warnings without ending the cycle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Communication.APhy;
using Privito.Discovering;
using Privito.Discovering.Regs;
using ValUE.Common.Logging;

namespace ValUE.Business.Monitoring
{
    public class Va70xxDataMonitorTarget : DataMonitorTarget
    {
        /// <summary>
        /// Status snapshot taken by the latest BeforeGetSample; QueryData and IsLinkNormal read it
        /// instead of querying the chip again, so BeforeGetSample must run before QueryData in a
        /// cycle. Until then it holds a Channels built with the parameterless constructor.
        /// </summary>
        private Channels<Va70xxLinkStatus?> _statuses = new Channels<Va70xxLinkStatus?>();

        public Va70xxDataMonitorTarget(Chip chip) : base(chip)
        {
        }

        /// <summary>
        /// Recomputed on every read: keeps only enabled ports of type APhy and copies them into a
        /// new array, so each loop in this class sees the port list as it is at that moment.
        /// </summary>
        public IEnumerable<ChipPort> APhyPorts => Chip.Ports.Where(x => x.Type == LinkType.APhy && x.Enabled).ToArray();

        #region DataMonitorTarget

        /// <summary>
        /// Status is read first because the per-port IsLinkNormal gate below, and later ones in
        /// QueryData, depend on the freshly stored _statuses.
        /// </summary>
        public override void BeforeGetSample()
        {
            _statuses = GetLinkStatuses();

            foreach (var port in APhyPorts)
            {
                if (IsLinkNormal(port.Id))
                {
                    // The RX counter reset is done only on Va7044-family chips, and only when the
                    // session reports a pending reset for this port Id.
                    if (Chip.Family == ChipFamily.Va7044)
                    {
                        if (Session.PopAPhyRxCountersReset((byte)port.Id))
                        {
                            try
                            {
                                APhy.ResetAPhyRxCounters((byte)port.Id);
                            }
                            catch (Exception ex)
                            {
                                // A failed reset is logged and the loop carries on, so the
                                // non-sticky bits are still written for this port.
                                Logs.Get(Chip.PortName).Warn($"Failed to reset RX counters for {port.DisplayName} port.", ex);
                            }
                        }
                    }

                    try
                    {
                        // The bit set depends on the chip: AwgnUpdate for Va7044 or Va7031 B0,
                        // CaptureEq when MSE is available. A Va7044 with MSE available gets both
                        // bits; a chip matching neither condition gets an empty array, which is
                        // still passed to ApplyNonStickyBits.
                        var bits = new List<AcmdNonStickyReg.Bits>();
                        if (Chip.Family == ChipFamily.Va7044 || Chip.IsVa7031B0)
                        {
                            bits.Add(AcmdNonStickyReg.Bits.AwgnUpdate);
                        }
                        if (SampleCalculator.IsVa70xxMseAvailable(Chip))
                        {
                            bits.Add(AcmdNonStickyReg.Bits.CaptureEq);
                        }
                        APhy.ApplyNonStickyBits((byte)port.Id, bits.ToArray());
                    }
                    catch (Exception ex)
                    {
                        Logs.Get(Chip.PortName).Warn($"Failed to apply nonsticky bits for {port.DisplayName} port.", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Intentionally empty, so no mode data is put on the sample for this target.
        /// </summary>
        public override void QueryModes(DataMonitorSample sample, DataMonitorContext context)
        {
            // Modes do not exist for VA7031.
        }

        public override void QueryData(DataMonitorSample sample, DataMonitorContext context)
        {
            // Statuses are not read again here; the sample gets the same snapshot BeforeGetSample
            // used to choose which ports get counter work.
            sample.Va70xxLinkStatuses = _statuses;
            GetLinkGearsAndProfiles(out var linkGears, out var profiles);
            sample.Va70xxLinkQualityLevels = GetLinkQualityLevels();
            sample.Va70xxLinkGears = linkGears;
            sample.Va70xxProfiles = profiles;
            // When MSE is unavailable the sample still receives a Channels instance, built empty,
            // rather than null.
            sample.Mse = SampleCalculator.IsVa70xxMseAvailable(Chip) ? GetMse() : new Channels<int?>();
            GetBistCounters(out var errBits, out var totalBits, out var totalPktCounters, out var badCrcCounters, out var missingCounters);
            sample.Va70xxErrBits = errBits;
            sample.Va70xxTotalBits = totalBits;
            sample.Va70xxTotalPktCount = totalPktCounters;
            sample.Va70xxMissingCount = missingCounters;
            sample.Va70xxBadCrcCount = badCrcCounters;

            // RX counters feed the retransmission-rate and total-delivered values later used by
            // Calculate for Va7044 chips; on chips outside these conditions the related sample
            // properties are not set here.
            if (Chip.Family == ChipFamily.Va7044 || Chip.IsVa7031B0)
            {
                GetAPhyRxCounters(out var nrmlAccumGoodDlvrdCnt, out var accumGoodOrigDeliveredCnt, out var accumTotalDeliveredCnt);
                sample.NrmlAccumGoodDlvrdCnt = nrmlAccumGoodDlvrdCnt;
                sample.AccumGoodOrigDeliveredCnt = accumGoodOrigDeliveredCnt;
                sample.AccumTotalDeliveredCnt = accumTotalDeliveredCnt;
            }

            // Va7031 chips report a single TX counter instead, which Calculate uses as the packet
            // total for non-Va7044 chips.
            if (Chip.Family == ChipFamily.Va7031)
            {
                sample.AccumTotalPacketsTx = GetAPhyTxCounters();
            }
        }

        private Channels<Va70xxLinkStatus?> GetLinkStatuses()
        {
            // Four fixed slots indexed directly by port.Id; slots for ports not in APhyPorts, or
            // whose read throws, stay null.
            var PortsDevices = new Va70xxLinkStatus?[4] { null, null, null, null };
            foreach (var port in APhyPorts)
            {

                try
                {
                    // The port Id is narrowed to byte and then cast to APhyPortEnum to select the
                    // port for the read.
                    PortsDevices[port.Id] = APhy.GetLinkStatus((APhyPortEnum)(byte)port.Id);
                }
                catch (Exception ex)
                {
                    Logs.Get(Chip.PortName).Warn($"Failed to read Link Status for {port.DisplayName} port.", ex);
                }
            }
            return new Channels<Va70xxLinkStatus?>(PortsDevices);
        }

        private void GetLinkGearsAndProfiles(
            out Channels<APhyLinkGearModeEnum?> gears, out Channels<Va70xxProfile?> profiles)
        {
            var linkGears = new APhyLinkGearModeEnum?[4] { null, null, null, null };
            var linkProfiles = new Va70xxProfile?[4] { null, null, null, null };
            foreach (var port in APhyPorts)
            {
                try
                {
                    // Gear is read first because the profile lookup takes the gear as input. If
                    // the gear read succeeds but the profile read throws, the gear stays stored
                    // and only the profile slot remains null.
                    var gear = APhy.GetLinkGear((byte)port.Id);
                    linkGears[port.Id] = gear;
                    linkProfiles[port.Id] = APhy.GetLinkProfile((byte)port.Id, gear);
                }
                catch (Exception ex)
                {
                    Logs.Get(Chip.PortName).Warn($"Failed to read Link Speed for {port.DisplayName} port.", ex);
                }
            }
            gears = new Channels<APhyLinkGearModeEnum?>(linkGears);
            profiles = new Channels<Va70xxProfile?>(linkProfiles);

        }

        private Channels<LinkQualityLevelEnum?> GetLinkQualityLevels()
        {
            // Unlike the counter readers, quality is read for every enabled APhy port, regardless
            // of link status.
            var linkQualities = new LinkQualityLevelEnum?[4] { null, null, null, null };
            foreach (var port in APhyPorts)
            {
                try
                {
                    // Chips for which SampleCalculator reports the lowest-quality reading as
                    // available use GetLinkQualityLowest; all others use GetLinkQuality.
                    linkQualities[port.Id] = SampleCalculator.IsLinkQualityLowestAvailable(Chip) ?
                        APhy.GetLinkQualityLowest((APhyPortEnum)(byte)port.Id) : APhy.GetLinkQuality((APhyPortEnum)(byte)port.Id);
                }
                catch (Exception ex)
                {
                    Logs.Get(Chip.PortName).Warn($"Failed to read Link Quality for {port.DisplayName} port.", ex);
                }
            }
            return new Channels<LinkQualityLevelEnum?>(linkQualities);
        }

        private Channels<int?> GetMse()
        {
            try
            {
                // A single call returns MSE for all ports; its values are turned into an array and
                // indexed by port.Id, so their order has to follow port Id order.
                var mseValues = APhy.GetMse().Values.ToArray();
                var result = new int?[4] { null, null, null, null };
                // This loop walks Chip.APhyPorts, not the filtered APhyPorts property, and writes
                // null for any port whose cached status is not Normal.
                foreach (var port in Chip.APhyPorts)
                {
                    result[port.Id] = IsLinkNormal(port.Id) ? mseValues[port.Id] : null;
                }
                return new Channels<int?>(result);
            }
            catch (Exception ex)
            {
                Logs.Get(Chip.PortName).Warn("Failed to read MSE.", ex);
                return new Channels<int?>();
            }
        }

        private void GetBistCounters(out Channels<ulong?> errBits, out Channels<ulong?> totalBits, out Channels<ulong?> totalPktCounters, out Channels<ulong?> badCrcCounters, out Channels<ulong?> missingCounters)
        {
            // Five parallel arrays, one per BIST counter kind, all indexed by port.Id and left
            // null where a port is skipped or its read fails.
            var errBitsValue = new ulong?[4] { null, null, null, null };
            var totalBitsValue = new ulong?[4] { null, null, null, null };
            var totalPktValue = new ulong?[4] { null, null, null, null };
            var badCrcValue = new ulong?[4] { null, null, null, null };
            var missingValue = new ulong?[4] { null, null, null, null };

            foreach (var port in APhyPorts)
            {
                // Counters are read only for ports whose status snapshot is Normal; other ports
                // keep null in every counter array.
                if (IsLinkNormal(port.Id))
                {
                    try
                    {
                        var counters = APhy.GetBistCounters(port.Id);
                        // Each counter comes from a high/low register pair joined into one ulong
                        // by ByteConverter.ToUInt64. The total-bits value is built from the BER
                        // total packet-count pair.
                        errBitsValue[port.Id] = ByteConverter.ToUInt64(counters.BER_prbs_err_bit_cnt_H, counters.BER_prbs_err_bit_cnt_L);
                        totalBitsValue[port.Id] = ByteConverter.ToUInt64(counters.BER_total_pkt_cnt_H, counters.BER_total_pkt_cnt_L);
                        totalPktValue[port.Id] = ByteConverter.ToUInt64(counters.PER_good_pkt_cnt_H, counters.PER_good_pkt_cnt_L);
                        badCrcValue[port.Id] = ByteConverter.ToUInt64(counters.PER_bad_crc_pkt_cnt_H, counters.PER_bad_crc_pkt_cnt_L);
                        missingValue[port.Id] = ByteConverter.ToUInt64(counters.PER_missing_pkt_cnt_H, counters.PER_missing_pkt_cnt_L);
                    }
                    catch (Exception ex)
                    {
                        Logs.Get(Chip.PortName).Warn($"Failed to read BIST Counters for {port.DisplayName} port.", ex);
                    }
                }
            }
            // The out parameters are always assigned, even when every read failed, so callers get
            // five Channels with null slots rather than unset values.
            errBits = new Channels<ulong?>(errBitsValue);
            totalBits = new Channels<ulong?>(totalBitsValue);
            totalPktCounters = new Channels<ulong?>(totalPktValue);
            badCrcCounters = new Channels<ulong?>(badCrcValue);
            missingCounters = new Channels<ulong?>(missingValue);
        }

        private void GetAPhyRxCounters(out Channels<ulong?> nrmlAccumGoodDlvrdCnt, out Channels<ulong?> accumGoodOrigDeliveredCnt, out Channels<ulong?> accumTotalDeliveredCnt)
        {
            // Three derived RX totals per port, read only for ports whose link status is Normal.
            var accumGoodNrmlValue = new ulong?[4] { null, null, null, null };
            var accumGoodOrgValue = new ulong?[4] { null, null, null, null };
            var totalDeliveredValue = new ulong?[4] { null, null, null, null };

            foreach (var port in APhyPorts)
            {
                if (IsLinkNormal(port.Id))
                {
                    try
                    {
                        var counters = APhy.GetAPhyRxCounters(port.Id);
                        // Good normal deliveries subtract both bad-CRC and MAC-dropped frames,
                        // while good original deliveries subtract only bad-CRC frames. For
                        // example, 1000 received with 10 bad CRC and 5 dropped gives 985, 990 and
                        // 1000 for the three arrays.
                        accumGoodNrmlValue[port.Id] = counters.ReceivedCount - counters.BadCrcCount - counters.MacDropCount;
                        accumGoodOrgValue[port.Id] = counters.ReceivedCount - counters.BadCrcCount;
                        totalDeliveredValue[port.Id] = counters.ReceivedCount;
                    }
                    catch (Exception ex)
                    {
                        Logs.Get(Chip.PortName).Warn($"Failed to read RX Counters for {port.DisplayName} port.", ex);
                    }
                }
            }

            nrmlAccumGoodDlvrdCnt = new Channels<ulong?>(accumGoodNrmlValue);
            accumGoodOrigDeliveredCnt = new Channels<ulong?>(accumGoodOrgValue);
            accumTotalDeliveredCnt = new Channels<ulong?>(totalDeliveredValue);
        }

        private Channels<ulong?> GetAPhyTxCounters()
        {
            // Only slot 0 is filled, since the TX counter read takes no port argument; slots 1 to
            // 3 always stay null.
            var result = new ulong?[4] { null, null, null, null };

            try
            {
                result[0] = APhy.GetAPhyTxCounters();
            }
            catch (Exception ex)
            {
                Logs.Get(Chip.PortName).Warn($"Failed to read TX Counters.", ex);
            }

            return new Channels<ulong?>(result);
        }

        /// <summary>
        /// Runs after QueryData and turns its raw channels into sample objects that GetFields then
        /// looks up by type, so it must precede GetFields. Link status, quality, PER and BER
        /// samples are added every time; MSE and retransmission-rate samples only when
        /// SampleCalculator reports them available.
        /// </summary>
        public override void Calculate(DataMonitorSample sample)
        {
            // The base class calculation runs before the chip-specific samples are added.
            base.Calculate(sample);

            // One calculator bound to this sample is shared by every sample object built below.
            var calc = new SampleCalculator(Chip) { Sample = sample };
            // The packet total given to the link status sample is the RX total-delivered count on
            // Va7044 and the TX packet count otherwise, matching what QueryData filled for each
            // family.
            var accumTotalDeliveredCnt = Chip.IsVa7044() ? sample.AccumTotalDeliveredCnt : sample.AccumTotalPacketsTx;
            var linkStatusSample = new Va70xxLinkStatusSample(
                calc, sample.Timestamp, sample.Va70xxLinkStatuses, sample.Va70xxLinkGears, accumTotalDeliveredCnt, sample.Va70xxProfiles);
            sample.AddSample(linkStatusSample);
            var linkQualityLevelSample = new Va70xxLinkQualityLevelSample(calc, sample.Timestamp, sample.Va70xxLinkQualityLevels);
            sample.AddSample(linkQualityLevelSample);
            if (SampleCalculator.IsVa70xxMseAvailable(Chip))
            {
                var mseSample = new MseVa70xxSample(calc, sample.Timestamp, sample.Mse);
                sample.AddSample(mseSample);
            }
            var perSample = new PerVa70xxSample(calc, sample.Timestamp, sample.Va70xxBadCrcCount, sample.Va70xxMissingCount, sample.Va70xxTotalPktCount);
            sample.AddSample(perSample);
            var berSample = new BerVa70xxSample(calc, sample.Timestamp, sample.Va70xxErrBits, sample.Va70xxTotalBits);
            sample.AddSample(berSample);
            if (SampleCalculator.IsVa70xxRetRateAvailable(Chip))
            {
                // Uses the RX counters, which QueryData fills only for Va7044 or Va7031 B0 chips.
                var retRateSample = new Va70xxRetRateSample(calc, sample.Timestamp, sample.AccumTotalDeliveredCnt, sample.NrmlAccumGoodDlvrdCnt);
                sample.AddSample(retRateSample);
            }
        }

        /// <summary>
        /// Lazy iterator: fields are built only as the caller enumerates, so the sample must
        /// already hold Calculate's results. Field order is fixed: timestamp, link status, packet
        /// totals, profile, quality, MSE, PER counters and rate, BER counters and rate, then
        /// retransmission data. Port 0 is always emitted; ports 1 to 3 only on Va7044.
        /// </summary>
        public override IEnumerable<DataMonitorField> GetFields(DataMonitorSample sample)
        {
            var calc = new SampleCalculator(Chip) { Sample = sample };

            yield return new DataMonitorField(DataMonitorFieldNames.TimeStamp, sample.Timestamp);

            // Not null-checked, because Calculate always adds this sample; calling GetFields
            // before Calculate would leave it missing.
            var linkStatusSample = sample.GetSample<Va70xxLinkStatusSample>();
            yield return new DataMonitorField(DataMonitorFieldNames.LinkStatus_APHY0, linkStatusSample.Value[0]);

            if (Chip.IsVa7044())
            {
                yield return new DataMonitorField(DataMonitorFieldNames.LinkStatus_APHY1, linkStatusSample.Value[1]);
                yield return new DataMonitorField(DataMonitorFieldNames.LinkStatus_APHY2, linkStatusSample.Value[2]);
                yield return new DataMonitorField(DataMonitorFieldNames.LinkStatus_APHY3, linkStatusSample.Value[3]);
            }

            // Slot 0 is labelled as TX packets on Va7031 and as RX packets on Va7044, matching the
            // source Calculate chose; a chip that is neither emits no packet-total field.
            if (Chip.IsVa7031())
            {
                yield return new DataMonitorField(DataMonitorFieldNames.TotalTxPackets_APHY0, linkStatusSample.TotalPacketsPerPhy[0]);
            }
            else if (Chip.IsVa7044())
            {
                yield return new DataMonitorField(DataMonitorFieldNames.TotalRxPackets_APHY0, linkStatusSample.TotalPacketsPerPhy[0]);
                yield return new DataMonitorField(DataMonitorFieldNames.TotalRxPackets_APHY1, linkStatusSample.TotalPacketsPerPhy[1]);
                yield return new DataMonitorField(DataMonitorFieldNames.TotalRxPackets_APHY2, linkStatusSample.TotalPacketsPerPhy[2]);
                yield return new DataMonitorField(DataMonitorFieldNames.TotalRxPackets_APHY3, linkStatusSample.TotalPacketsPerPhy[3]);
            }

            yield return new DataMonitorField(DataMonitorFieldNames.Profile_APHY0, linkStatusSample.ProfilePerPhy[0]);

            if (Chip.IsVa7044())
            {
                yield return new DataMonitorField(DataMonitorFieldNames.Profile_APHY1, linkStatusSample.ProfilePerPhy[1]);
                yield return new DataMonitorField(DataMonitorFieldNames.Profile_APHY2, linkStatusSample.ProfilePerPhy[2]);
                yield return new DataMonitorField(DataMonitorFieldNames.Profile_APHY3, linkStatusSample.ProfilePerPhy[3]);
            }

            var linkQualitySample = sample.GetSample<Va70xxLinkQualityLevelSample>();
            // The null-conditional ToText leaves the field value null when a port's quality could
            // not be read.
            yield return new DataMonitorField(DataMonitorFieldNames.LinkQuality_APHY0, linkQualitySample.Value[0]?.ToText());

            if (Chip.IsVa7044())
            {
                yield return new DataMonitorField(DataMonitorFieldNames.LinkQuality_APHY1, linkQualitySample.Value[1]?.ToText());
                yield return new DataMonitorField(DataMonitorFieldNames.LinkQuality_APHY2, linkQualitySample.Value[2]?.ToText());
                yield return new DataMonitorField(DataMonitorFieldNames.LinkQuality_APHY3, linkQualitySample.Value[3]?.ToText());
            }

            // MSE is only added by Calculate when available, so a null result here means its
            // fields are skipped entirely.
            var mseSample = sample.GetSample<MseVa70xxSample>();
            if (mseSample != null)
            {
                yield return new DataMonitorField(DataMonitorFieldNames.MSE_APHY0_db, mseSample.ValueDb[0]);

                if (Chip.IsVa7044())
                {
                    yield return new DataMonitorField(DataMonitorFieldNames.MSE_APHY1_db, mseSample.ValueDb[1]);
                    yield return new DataMonitorField(DataMonitorFieldNames.MSE_APHY2_db, mseSample.ValueDb[2]);
                    yield return new DataMonitorField(DataMonitorFieldNames.MSE_APHY3_db, mseSample.ValueDb[3]);
                }
            }

            // Like the link status and quality samples, PER is always added by Calculate and read
            // without a null check.
            var perSample = sample.GetSample<PerVa70xxSample>();

            yield return new DataMonitorField(DataMonitorFieldNames.Bad_Crc_Pkt_Cnt_APHY0, perSample.BadCrcPackets[0]);

            if (Chip.IsVa7044())
            {
                yield return new DataMonitorField(DataMonitorFieldNames.Bad_Crc_Pkt_Cnt_APHY1, perSample.BadCrcPackets[1]);
                yield return new DataMonitorField(DataMonitorFieldNames.Bad_Crc_Pkt_Cnt_APHY2, perSample.BadCrcPackets[2]);
                yield return new DataMonitorField(DataMonitorFieldNames.Bad_Crc_Pkt_Cnt_APHY3, perSample.BadCrcPackets[3]);
            }

            yield return new DataMonitorField(DataMonitorFieldNames.Missing_Crc_Pkt_Cnt_APHY0, perSample.MissingPackets[0]);

            if (Chip.IsVa7044())
            {
                yield return new DataMonitorField(DataMonitorFieldNames.Missing_Crc_Pkt_Cnt_APHY1, perSample.MissingPackets[1]);
                yield return new DataMonitorField(DataMonitorFieldNames.Missing_Crc_Pkt_Cnt_APHY2, perSample.MissingPackets[2]);
                yield return new DataMonitorField(DataMonitorFieldNames.Missing_Crc_Pkt_Cnt_APHY3, perSample.MissingPackets[3]);
            }

            yield return new DataMonitorField(DataMonitorFieldNames.Total_Pkt_Cnt_APHY0, perSample.TotalPackets[0]);

            if (Chip.IsVa7044())
            {
                yield return new DataMonitorField(DataMonitorFieldNames.Total_Pkt_Cnt_APHY1, perSample.TotalPackets[1]);
                yield return new DataMonitorField(DataMonitorFieldNames.Total_Pkt_Cnt_APHY2, perSample.TotalPackets[2]);
                yield return new DataMonitorField(DataMonitorFieldNames.Total_Pkt_Cnt_APHY3, perSample.TotalPackets[3]);
            }

            // PER goes out as the sample's NormalizedDataMonitorLogsValue, not as a raw ratio.
            yield return new DataMonitorField(
                DataMonitorFieldNames.PER_APHY0, perSample.NormalizedDataMonitorLogsValue[0]);

            if (Chip.IsVa7044())
            {
                yield return new DataMonitorField(
                DataMonitorFieldNames.PER_APHY1, perSample.NormalizedDataMonitorLogsValue[1]);
                yield return new DataMonitorField(
                DataMonitorFieldNames.PER_APHY2, perSample.NormalizedDataMonitorLogsValue[2]);
                yield return new DataMonitorField(
                DataMonitorFieldNames.PER_APHY3, perSample.NormalizedDataMonitorLogsValue[3]);
            }

            // BER is always added by Calculate, so it is read without a null check.
            var berSample = sample.GetSample<BerVa70xxSample>();

            yield return new DataMonitorField(DataMonitorFieldNames.Err_Bit_Cnt_APHY0, berSample.ErrBitCounters[0]);

            if (Chip.IsVa7044())
            {
                yield return new DataMonitorField(DataMonitorFieldNames.Err_Bit_Cnt_APHY1, berSample.ErrBitCounters[1]);
                yield return new DataMonitorField(DataMonitorFieldNames.Err_Bit_Cnt_APHY2, berSample.ErrBitCounters[2]);
                yield return new DataMonitorField(DataMonitorFieldNames.Err_Bit_Cnt_APHY3, berSample.ErrBitCounters[3]);
            }

            yield return new DataMonitorField(DataMonitorFieldNames.Total_Bit_Cnt_APHY0, berSample.TotalBitCounters[0]);

            if (Chip.IsVa7044())
            {
                yield return new DataMonitorField(DataMonitorFieldNames.Total_Bit_Cnt_APHY1, berSample.TotalBitCounters[1]);
                yield return new DataMonitorField(DataMonitorFieldNames.Total_Bit_Cnt_APHY2, berSample.TotalBitCounters[2]);
                yield return new DataMonitorField(DataMonitorFieldNames.Total_Bit_Cnt_APHY3, berSample.TotalBitCounters[3]);
            }

            // BER is emitted through NormalizedDataMonitorLogsValue, as PER is.
            yield return new DataMonitorField(DataMonitorFieldNames.BER_APHY0, berSample.NormalizedDataMonitorLogsValue[0]);

            if (Chip.IsVa7044())
            {
                yield return new DataMonitorField(DataMonitorFieldNames.BER_APHY1, berSample.NormalizedDataMonitorLogsValue[1]);
                yield return new DataMonitorField(DataMonitorFieldNames.BER_APHY2, berSample.NormalizedDataMonitorLogsValue[2]);
                yield return new DataMonitorField(DataMonitorFieldNames.BER_APHY3, berSample.NormalizedDataMonitorLogsValue[3]);
            }

            // Null when Calculate skipped the retransmission-rate sample, which skips all delivery
            // and rate fields below.
            var retRateSample = sample.GetSample<Va70xxRetRateSample>();
            if (retRateSample != null)
            {
                yield return new DataMonitorField(DataMonitorFieldNames.AccumTotalDelivered_APHY0, retRateSample.AccumTotalDelevired[0]);

                if (Chip.IsVa7044())
                {
                    yield return new DataMonitorField(DataMonitorFieldNames.AccumTotalDelivered_APHY1, retRateSample.AccumTotalDelevired[1]);
                    yield return new DataMonitorField(DataMonitorFieldNames.AccumTotalDelivered_APHY2, retRateSample.AccumTotalDelevired[2]);
                    yield return new DataMonitorField(DataMonitorFieldNames.AccumTotalDelivered_APHY3, retRateSample.AccumTotalDelevired[3]);
                }

                // The good-delivered field exposes AccumGoodDelivered, which Calculate built from
                // NrmlAccumGoodDlvrdCnt (good RX minus bad-CRC and MAC-dropped frames).
                yield return new DataMonitorField(DataMonitorFieldNames.AccumGoodDelivered_APHY0, retRateSample.AccumGoodDelivered[0]);

                if (Chip.IsVa7044())
                {
                    yield return new DataMonitorField(DataMonitorFieldNames.AccumGoodDelivered_APHY1, retRateSample.AccumGoodDelivered[1]);
                    yield return new DataMonitorField(DataMonitorFieldNames.AccumGoodDelivered_APHY2, retRateSample.AccumGoodDelivered[2]);
                    yield return new DataMonitorField(DataMonitorFieldNames.AccumGoodDelivered_APHY3, retRateSample.AccumGoodDelivered[3]);
                }

                // The retransmission rate uses the normalized log value, like the PER and BER
                // fields.
                yield return new DataMonitorField(DataMonitorFieldNames.RetRate_APHY0, retRateSample.NormalizedDataMonitorLogsValue[0]);

                if (Chip.IsVa7044())
                {
                    yield return new DataMonitorField(
                    DataMonitorFieldNames.RetRate_APHY1, retRateSample.NormalizedDataMonitorLogsValue[1]);
                    yield return new DataMonitorField(
                    DataMonitorFieldNames.RetRate_APHY2, retRateSample.NormalizedDataMonitorLogsValue[2]);
                    yield return new DataMonitorField(
                    DataMonitorFieldNames.RetRate_APHY3, retRateSample.NormalizedDataMonitorLogsValue[3]);
                }
            }
        }

        #endregion DataMonitorTarget

        /// <summary>
        /// A null slot, from a failed status read or a port outside APhyPorts, compares unequal to
        /// Normal, so the port counts as not normal and its counter reads are skipped.
        /// </summary>
        private bool IsLinkNormal(ushort portId) => _statuses[portId] == Va70xxLinkStatus.Normal;
    }
}
