/*
 * Grades monitoring samples from a chip link (BER, PER, MAE, MSE, max error, retransmission rate,
 * link status, link quality and temperature). Each Calculate overload normalizes the raw readings
 * if needed, sets the sample's thresholds and writes per-channel or single qualities through
 * CalculateQuality. When a partner chip is given, some overloads take their thresholds from a
 * sample built against a second calculator for that partner. The session-based methods keep
 * running totals in the DataMonitorSession between calls, so they must be fed successive samples
 * of one session in order. Static Is...Available methods decide per chip family and version which
 * measurements apply.
 */
using System;
using System.Linq;
using System.Text;
using Privito.DeviceTree;
using Privito.Regs;
using Privito.Communication;
using Privito.Communication.APhy;
using System.Globalization;
using Privito.Common;
using Privito.Discovering;
using Privito.Helpers;
using ValUE.Common.Resources;
using Privito.Abstractions;

namespace ValUE.Business.Monitoring
{
    /// <summary>
    /// Calculator bound to one chip, plus an optional partner chip whose limits some sample types
    /// reuse.
    /// </summary>
    public class SampleCalculator
    {
        /// <summary>
        /// Context sample whose PAM and Tmds values pick thresholds in the MSE and
        /// retransmission-rate overloads. When it is null, those lookups yield null and the non-PAM
        /// branches are used.
        /// </summary>
        private DataMonitorSample sample;
        private Chip _chip;
        private Chip _partner;
        private SampleCalculator _partnerCalculator;
        #region Public Properties
        public DataMonitorSample Sample
        {
            get { return sample; }
            set { sample = value; }
        }
        public Chip Chip
        {
            get { return _chip; }
        }
        #endregion



        #region Constructors

        public SampleCalculator(Chip chip)
            : this(chip, null)
        {

        }
        /// <summary>
        /// A partner gets its own calculator built with no partner, so the nesting stops after one
        /// level.
        /// </summary>
        public SampleCalculator(Chip chip, Chip partner)
        {
            _chip = chip;
            _partner = partner;
            if (_partner != null)
            {
                _partnerCalculator = new SampleCalculator(_partner);
            }
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Calculates the specified sample.
        /// </summary>
        /// <param name="s">The sample to be calculated.</param>
        public void Calculate(BerSample s)
        {
            // Value is clamped to the sample's Min/Max before grading. The threshold -9.0 is then
            // converted to SampleThresholds.
            NormalizeValue(s);
            s.Thresholds = (SampleThresholds)(-9.0);
            s.Quality = CalculateQuality(s.Thresholds,
                s.SampleValueType, s.Value
                );
        }
        public void Calculate(BerDanSample s)
        {
            NormalizeValue(s);
            s.Thresholds = (SampleThresholds)(-9.0);
            s.Quality = CalculateQuality(s.Thresholds,
                s.SampleValueType, s.Value
                );
        }
        public void Calculate(BerVa6xSample s)
        {
            NormalizeValue(s);
            s.Thresholds = (SampleThresholds)(-9.0);
            s.Quality = CalculateQuality(s.Thresholds,
                s.SampleValueType, s.Value
                );
        }
        /// <summary>
        /// Each of the four lanes gets its own BER from its error and total bit counters. A lane
        /// with zero errors keeps the NoError sentinel, so the log text can show the NoError string
        /// instead of a number.
        /// </summary>
        public void Calculate(BerVa70xxSample s)
        {
            double[] data = new[]
            {
                CalculateVa70xxBer(s.ErrBitCounters[0], s.TotalBitCounters[0]),
                CalculateVa70xxBer(s.ErrBitCounters[1], s.TotalBitCounters[1]),
                CalculateVa70xxBer(s.ErrBitCounters[2], s.TotalBitCounters[2]),
                CalculateVa70xxBer(s.ErrBitCounters[3], s.TotalBitCounters[3]),
            };

            var values = new Channels<double>(data);
            s.NormalizedValue = values;
            s.NormalizedDataMonitorLogsValue = new Channels<string>(data
                .Select(x => x == APhyBistBerCounter.NoError
                    ? CommonStrings.NoError
                    : x.ToString(CultureInfo.InvariantCulture))
                .ToArray());

            // Grades each lane against the sample's own Thresholds, which this method does not
            // set.
            s.ValueQualities = s.NormalizedValue.Convert(x => CalculateQuality(s.Thresholds,
                s.ValueType, x)
            );
        }
        public static bool IsBerAvailable(Chip chip)
        {
            // Placed before the other checks so GrapeVineC0 is refused even if a later test would
            // accept it. DAN needs the firmware minimum named by FW_7_1_15.
            if (chip.Family == ChipFamily.GrapeVineC0) return false;
            if (chip.Family.IsVa60xx()) return true;
            switch (chip.Family)
            {
                case ChipFamily.MST:
                    return true;
                case ChipFamily.DAN:
                    return chip.Firmware.Version >= FirmwareVersion.FW_7_1_15;
            }
            return false;
        }
        public static bool IsVa70xxBerAvailable(Chip chip)
        {

            return chip.Family.IsAPhy();
        }
        /// <summary>
        /// Both counters must be present. Zero errors give the NoError sentinel. Otherwise the
        /// result is log10(errors/total), e.g. 3 errors in 3e9 bits gives -9. A zero total, or a
        /// missing counter, gives NaN.
        /// </summary>
        public static double CalculateVa70xxBer(double? errBitCounters, double? totalBitCounters)
        {
            if (errBitCounters.HasValue && totalBitCounters.HasValue)
            {

                if (errBitCounters == 0)
                    return APhyBistBerCounter.NoError;

                if (totalBitCounters != 0)
                    return Math.Log10((double)errBitCounters.Value / (double)totalBitCounters.Value);
            }
            return double.NaN;
        }
        /// <summary>
        /// Default is no limits and Pass. A partner of family MST or DAN replaces the limits with
        /// the partner's.
        /// </summary>
        public void Calculate(BerVs3kSample s)
        {
            NormalizeValue(s);
            s.Thresholds = SampleThresholds.Empty;
            s.Quality = SampleQuality.Pass;

            if (_partner != null)
            {

                if (_partner.Family == ChipFamily.MST)
                {
                    // The partner sample is built with the negated value cast to int?, e.g. 9.0
                    // becomes -9. It is clamped, and its thresholds are copied.
                    BerSample btmpSample = _partner.Side.Opposite() == ChipSide.A
                          ? new BerSample(_partnerCalculator, DateTime.Now, (int?)(-1.0 * s.Value))
                          : new BerSample(_partnerCalculator, DateTime.Now, (int?)(-1.0 * s.Value));
                    NormalizeValue(btmpSample);
                    s.Thresholds = btmpSample.Thresholds;
                }

                if (_partner.Family == ChipFamily.DAN)
                {
                    // For a DAN partner the partner calculator's Calculate also runs, which sets
                    // that sample's thresholds to -9.0 before they are copied.
                    BerDanSample btmpSample = new BerDanSample(_partnerCalculator, DateTime.Now, (int?)(-1.0 * s.Value));
                    NormalizeValue(btmpSample);
                    _partnerCalculator.Calculate(btmpSample);
                    s.Thresholds = btmpSample.Thresholds;
                }
            }
            // The final grade uses this sample's own, non-negated value against the limits chosen
            // above.
            s.Quality = CalculateQuality(s.Thresholds,
                s.SampleValueType, s.Value
                );
        }
        /// <summary>
        /// Builds a smoothed log10 BER across a session. The sample needs error count, packet count
        /// and bits per packet, or its value becomes NaN and the session's TotalBer is left as it
        /// was.
        /// </summary>
        public void CalculateBER(DataMonitorSession session, BerVa6xSample sample)
        {
            // Floor value used until enough bits are seen or no new errors arrive; log10 of about
            // 1e-10, so close to -10.
            double value = Math.Log10(1.000000013351432E-10); ;
            if (sample.BistRxBitErrorCount != null &&
                    sample.BistRXPacketsCount != null &&
                    sample.NumberOfBitsInPacket != null)
            {

                // Lifted nullable arithmetic: a session total that is null stays null, and the
                // window comparison below is then false.
                session.BistRxBitsCount += sample.BistRXPacketsCount * sample.NumberOfBitsInPacket;
                session.BistRxBitErrorCount = session.BistRxBitErrorCount + sample.BistRxBitErrorCount;
                // Errors reported by this sample minus those of the previous call. Zero means no
                // new errors, which forces the floor value.
                double diff = Convert.ToDouble(sample.BistRxBitErrorCount) - Convert.ToDouble(session.PreviousBISTRxBitErrorCount);
                if (session.BistRxBitsCount > session.BerWindow)
                {
                    if (session.BistRxBitErrorCount != 0 && session.BistRxBitsCount != 0)
                    {
                        // Example: 5 errors in 5e6 bits gives -6.
                        value = Math.Log10((double)session.BistRxBitErrorCount.Value / (double)session.BistRxBitsCount.Value);
                        if(diff==0)
                            value = Math.Log10(1.000000013351432E-10);
                    }

                    // Exponential smoothing: alpha times the previous TotalBer plus beta times the
                    // new value. With alpha 0.9, beta 0.1, previous -8 and new -6, the result is
                    // -7.8. A missing or NaN previous value counts as the floor.
                    sample.Value = session.BerAlpha * (IsNullOrNaN(session.TotalBer) ? Math.Log10(1.000000013351432E-10) : session.TotalBer.Value) + (session.BerBeta * value);
                }
                else
                {
                    sample.Value = Math.Log10(1.000000013351432E-10);
                }
                // Stored so the next call can detect whether the error count changed.
                session.PreviousBISTRxBitErrorCount= sample.BistRxBitErrorCount;
            }
            else
            {
                sample.Value = double.NaN;
            }
            session.TotalBer = double.IsNaN(sample.Value) ? session.TotalBer : sample.Value;
            // Clamps the result and grades it with the fixed BER threshold.
            Calculate(sample);
        }
        /// <summary>
        /// Clamps to the sample's Min and Max. A NaN value is left unchanged so it stays ungraded.
        /// </summary>
        private static void NormalizeValue(BerSample sample)
        {
            if (!double.IsNaN(sample.Value))
            {
                if (sample.Value > sample.Max)
                {
                    sample.Value = sample.Max;
                }
                else if (sample.Value < sample.Min)
                {
                    sample.Value = sample.Min;
                }
            }
        }
        public void Calculate(HpdSample s)
        {
          
        }
        public void Calculate(HpdVs3kSample s)
        {
        }
        public static bool IsPerAvailable(Chip chip)
        {
            // True for HPD, GrapeVineC0 and the Va60xx families.
            return chip.Family.In(ChipFamily.HPD, ChipFamily.GrapeVineC0) || chip.Family.IsVa60xx();
        }
        public static bool IsVa70xxPerAvailable(Chip chip)
        {
            
            switch (chip.Family)
            {
     
                case ChipFamily.GrapeVineB0:
                case ChipFamily.GrapeVineD0:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Calculates the specified sample.
        /// </summary>
        /// <param name="s">The sample to be calculated.</param>
        public void Calculate(MaeSample s)
        {
            // Limits depend on the sample's side. Any side other than A or B throws.
            switch (s.Side)
            {
                case ChipSide.A:
                    s.Thresholds = -18.0f;
                    break;

                case ChipSide.B:
                    s.Thresholds = -11.0f;
                    break;

                default:
                    throw new InvalidOperationException("Maeout Sample: Invalid Chip Family");
            }

            // One grade per channel, taken from the dB values.
            s.ValueQualities = s.ValueDb.Convert(x => CalculateQuality(s.Thresholds,
                s.SampleValueType, x)
            );
        }
        /// <summary>
        /// Calculates the specified sample.
        /// </summary>
        /// <param name="s">The sample to be calculated.</param>
        public void Calculate(PerSample s)
        {
            // Single PER threshold of -6.0 in log10 terms, the scale produced by CalculatePER.
            s.Thresholds = (SampleThresholds)(-6.0f);
            s.Quality = CalculateQuality(s.Thresholds,
                s.SampleValueType, s.Value
                );
        }
        public void Calculate(PerVa70xxSample s)
        {
            // Each lane's PER combines missing and bad-CRC packets over its total. A lane without
            // loss is marked with the PerNoError sentinel, which the log text shows as the NoError
            // string.
            double[] data = new[]
            {
                CalculateVa70xxPer(s.TotalPackets[0], s.MissingPackets[0], s.BadCrcPackets[0]),
                CalculateVa70xxPer(s.TotalPackets[1], s.MissingPackets[1], s.BadCrcPackets[1]),
                CalculateVa70xxPer(s.TotalPackets[2], s.MissingPackets[2], s.BadCrcPackets[2]),
                CalculateVa70xxPer(s.TotalPackets[3], s.MissingPackets[3], s.BadCrcPackets[3]),
            };

            var values = new Channels<double>(data);
            s.NormalizedValue = values;
            s.NormalizedDataMonitorLogsValue = new Channels<string>(data
                .Select(x => x == APhyBistPerCounter.NoError
                    ? CommonStrings.NoError
                    : x.ToString(CultureInfo.InvariantCulture))
                .ToArray());

            s.ValueQualities = s.NormalizedValue.Convert(x => CalculateQuality(s.Thresholds,
                s.ValueType, x)
            );
        }
        /// <summary>
        /// Same session scheme as CalculateBER, but counted in packets, windowed by PerWindow and
        /// smoothed with PerAlpha and PerBeta into TotalPer.
        /// </summary>
        public void CalculatePER(DataMonitorSession session, PerSample sample)
        {
            if (sample.ReceivedPacketsCount != null && sample.ErrorPacketsCount != null)
            {
                session.ReceivedPacketsCount += sample.ReceivedPacketsCount;
                // Computed against the previous call's error count. Zero means no new errors, so
                // the floor value is used even past the window.
                double diff = Convert.ToDouble(sample.ErrorPacketsCount) - Convert.ToDouble(session.PreviousErrorPacketsCount);
                session.ErrorPacketsCount = session.ErrorPacketsCount + sample.ErrorPacketsCount;
                if (session.ReceivedPacketsCount > session.PerWindow)
                {
                    double value = Math.Log10(1.000000013351432E-10);
                    if (session.ReceivedPacketsCount != 0 && session.ErrorPacketsCount != 0)
                    {
                        if (diff == 0)
                        {
                            value = Math.Log10(1.000000013351432E-10);
                        }
                        else
                        {
                            // Example: 40 errors in 400000 packets gives -4.
                            value = Math.Log10((double)session.ErrorPacketsCount.Value / (double)session.ReceivedPacketsCount.Value);
                        }
                    }
                    // A missing or NaN running PER starts the smoothing from the floor value.
                    var previous = IsNullOrNaN(session.TotalPer) ? Math.Log10(1.000000013351432E-10) : session.TotalPer.Value;
                    sample.Value = session.PerAlpha * previous + session.PerBeta * value;
                }
                else
                {
                    sample.Value = Math.Log10(1.000000013351432E-10);
                }
                session.PreviousErrorPacketsCount = sample.ErrorPacketsCount;
            }
            else
            {
                // Missing counters make the value NaN, and the running TotalPer is kept.
                sample.Value = double.NaN;
            }
            session.TotalPer = double.IsNaN(sample.Value) ? session.TotalPer : sample.Value;
            Calculate(sample);
        }
        /// <summary>
        /// Lost packets are missing plus bad-CRC. No loss, or a zero total, gives the NoError
        /// sentinel. Example: 2 + 3 lost of 50000 gives log10(1e-4) = -4. Any missing counter gives
        /// NaN.
        /// </summary>
        public static double CalculateVa70xxPer(double? totalPackets, double? missingPackets, double? badCrcPackets)
        {
            if (totalPackets.HasValue && missingPackets.HasValue && badCrcPackets.HasValue)
            {
                var lost = missingPackets.Value + badCrcPackets.Value;
                if (lost == 0 || totalPackets == 0)
                    return APhyBistPerCounter.NoError;

                if (totalPackets.Value != 0)
                    return Math.Log10((double)lost / (double)totalPackets.Value);
            }
            return double.NaN;
        }
        public void Calculate(Va70xxLinkStatusSample s)
        {
            // Link states are converted to their integer codes, with null as NaN. Quality is set
            // to Ideal without grading.
            s.NormalizedValue = s.Value.Convert(x => ToDouble(x));
            s.NormalizedTotalPacketsPerPhy = s.TotalPacketsPerPhy.Convert(x => ToDouble(x));
            s.ValueQualities = new Channels<SampleQuality>(SampleQuality.Ideal);
        }
        public static bool IsLinkQualityLowestAvailable(Chip chip)
        {
			//Since there is a problem with link quality and maeout counters chips must be at least at app version 3.5.2 -9.1.2023, bug has been fixed
            return chip.APhyApp.Version >= APhyAppVersion.App_3_5_2 && chip.FirmwareVersion.IsGE(3, 5, 2);
        }

        /// <summary>
        /// The Ideal qualities set here are replaced by CalculateQualities, which grades against
        /// the 2.0 threshold.
        /// </summary>
        public void Calculate(Va70xxLinkQualityLevelSample s)
        {
            s.NormalizedValue = s.Value.Convert(x => ToDouble(x));
            s.Thresholds = (SampleThresholds)(2.0f);
            s.ValueQualities = new Channels<SampleQuality>(SampleQuality.Ideal);
            CalculateQualities(s);
        }


        #endregion
        #region helpers

        /// <summary>
        /// Treats null as NaN, so one test covers both.
        /// </summary>
        bool IsNullOrNaN(double? value) => double.IsNaN(value ?? double.NaN);
        private void CalculateQualities(Va70xxLinkQualityLevelSample s)
        {
            // A level whose byte value is 0 is reported as Pass. Any other level is graded against
            // the thresholds.
            s.ValueQualities = s.NormalizedValue.Convert(x => (byte)x != 0
                            ? CalculateQuality(s.Thresholds, s.ValueType, x)
                            : SampleQuality.Pass
                        );
        }
        #endregion
        #region MAE,PER,MAX_ERR_DB Calculations
        /// <summary>
        /// Calculates the specified sample.
        /// </summary>
        /// <param name="s">The sample to be calculated.</param>
        public void Calculate(MaxErrAyalonSample s)
        {
            // Side A uses a 0.8 limit and side B 2.0. Other sides throw.
            switch (s.Side)
            {
                case ChipSide.A:
                    s.Thresholds = 0.8f;
                    break;

                case ChipSide.B:
                    s.Thresholds = 2.0f;
                    break;

                default:
                    throw new InvalidOperationException("Unexpected ChipSide: " + s.Side.ToString());
            }
            s.ValueQualities = s.ValueDb.Convert(x => CalculateQuality(s.Thresholds,
                s.SampleValueType, x)
            );
        }
        /// <summary>
        /// Calculates the specified sample.
        /// </summary>
        /// <param name="s">The sample to be calculated.</param>
        public void Calculate(MaxErrDanSample s)
        {
            // Fixed limit of 0.97 for every channel.
            s.Thresholds = 0.97;
            s.ValueQualities = s.ValueDb.Convert(x => CalculateQuality(s.Thresholds,
                s.SampleValueType, x)
            );
        }
        /// <summary>
        /// Calculates the specified sample.
        /// </summary>
        /// <param name="s">The sample to be calculated.</param>
        public void Calculate(MaxErrVs3kSample s)
        {
            // Pass is only a default. It is overwritten by the grading at the end.
            s.ValueQualities = new Channels<SampleQuality>(SampleQuality.Pass);
            if (_partner != null)
            {
                // Shares the context sample so the partner calculator sees the same PAM and Tmds
                // values.
                _partnerCalculator.Sample = this.sample;
                if (_partner.Family == ChipFamily.DAN)
                {
                    // Thresholds are read from a DAN sample created against the partner
                    // calculator. For MST, the partner's opposite side is passed in.
                    MaxErrDanSample btmpSample = new MaxErrDanSample(_partnerCalculator, DateTime.Now, s.Value, 1);
                    s.Thresholds = btmpSample.Thresholds;
                }
                else if (_partner.Family == ChipFamily.MST)
                {
                    MaxErrAyalonSample btmpSample = new MaxErrAyalonSample(_partnerCalculator, DateTime.Now, s.Value, _partner.Side.Opposite(), 1);
                    s.Thresholds = btmpSample.Thresholds;
                }
                else
                {
                    // No partner, or a partner family other than DAN or MST, leaves the limits
                    // empty, so every channel grades Pass.
                    s.Thresholds = SampleThresholds.Empty;
                }
            }
            else
            {
                s.Thresholds = SampleThresholds.Empty;
            }

            s.ValueQualities = s.ValueDb.Convert(x => CalculateQuality(s.Thresholds,
                s.SampleValueType, x)
            );
        }
        public void Calculate(MaxErrAutomotiveSample s)
        {
            s.ValueQualities = new Channels<SampleQuality>(SampleQuality.Pass);
        }
        /// <summary>
        /// Calculates the MaxErrAverage of MaxErr.
        /// </summary>
        /// <param name="session">The Data monitor session.</param>
        /// <param name="sample">The sample to be calculated.</param>
        public void CalculateMaxErrAvg(DataMonitorSession session, MaxErrSample sample)
        {
            if (!sample.HasNullOrNanValue)
            {
                var a = session.MaxErrValueDbSum.ChannelA + sample.ValueDb.ChannelA;
                var b = session.MaxErrValueDbSum.ChannelB + sample.ValueDb.ChannelB;
                var c = session.MaxErrValueDbSum.ChannelC + sample.ValueDb.ChannelC;
                var d = session.MaxErrValueDbSum.ChannelD + sample.ValueDb.ChannelD;
                session.MaxErrValueDbSum = new Channels<double>(a, b, c, d);
                session.MaxErrSampleCount = session.MaxErrSampleCount + 1;


                sample.ValueDbAvg = new Channels<double>(
                    a / session.MaxErrSampleCount,
                    b / session.MaxErrSampleCount,
                    c / session.MaxErrSampleCount,
                    d / session.MaxErrSampleCount
                );
            }
        }
        public static bool IsMaxErrorAvailable(Chip chip)
        {
            // DAN qualifies only as transmitter. HPD qualifies only with an HDBT partner that is
            // not HPD itself.
            switch (chip.Family)
            {
                case ChipFamily.MST:
                    return true;
                case ChipFamily.DAN:
                    return chip.IsTx;
                case ChipFamily.HPD:
                    {
                        var partner = chip.HdbtPartner;
                        return partner != null && partner.Family != ChipFamily.HPD;
                    }
                case ChipFamily.GrapeVineC0:
                    return true;
                default:
                    if (chip.Family.IsVa60xx()) return true;
                    return false;
            }
        }
        #endregion MAE, PER, MAX_ERR_DB Calculations

        #region MSE 
        /// <summary>
        /// Converts raw MSE to dB with side-specific parameters, then picks limits from side, PAM
        /// mode and Tmds.
        /// </summary>
        public void Calculate(MseDanSample s)
        {
            s.ValueDb = s.Value.Convert(x => CalculateDb(s.Side, x));

            PamMode? pam = Sample?.PAM;
            double? Tmds = Sample?.Tmds;

            switch (s.Side)
            {
                case ChipSide.A:
                    s.Thresholds = -15;
                    break;

                case ChipSide.B:
                    // Side B uses -13.5 for PAM4 or Tmds above 225, otherwise -10. A null Tmds
                    // makes the comparison false, so it also gives -10.
                    s.Thresholds = (pam == PamMode.Pam4) ? -13.5 : (Tmds > 225 ? -13.5 : -10);
                    break;

                default:
                    throw new InvalidOperationException("Unexpected ChipSide: " + s.Side.ToString());
            }

            CalculateQualities(s);
        }
        public void Calculate(MseVs3kSample s)
        {
            PamMode? pam = Sample?.PAM;

            // Pairs each channel's raw value with its window. Missing either gives NaN.
            s.ValueDb = s.Value.Combine(s.Window).Convert(x =>
            {
                if (x.Item1.HasValue && x.Item2.HasValue)
                {
                    double data = x.Item1.Value;
                    double window = x.Item2.Value;
                    if (_chip.IsMixedHif1())
                    {
                        // Mixed HIF1 chips use 10*log10(data / 2^14 / window).
                        return 10 * (Math.Log10(data / Math.Pow(2, 14) / window));
                    }
                    else
                    {
                        // Other chips use 10*log10((data + 1) / (2^14 * window)), written with
                        // natural logs. Example: data 16383 and window 1 give 0 dB.
                        return 10 * Math.Log((data + 1) / (Math.Pow(2, 14) * window)) / Math.Log(10);
                    }
                }
                else
                {
                    return double.NaN;
                }
            });


            // PAM16 gets the (-8, -9) pair and any other mode (-11.5, -12.5). A DAN partner then
            // overrides both.
            if (pam == PamMode.Pam16)
            {
                s.Thresholds = new SampleThresholds(-8, -9);
            }
            else
            {
                s.Thresholds = new SampleThresholds(-11.5, -12.5);
            }

            if (_partner != null)
            {
                if (_partner.Family == ChipFamily.DAN)
                {
                    _partnerCalculator.Sample = this.sample;
                    // The thresholds come from a DAN sample built for the partner's opposite side,
                    // with the same context sample.
                    MseDanSample btmpSample = new MseDanSample(
                        _partnerCalculator, DateTime.Now, s.Value, _partner.Side.Opposite());
                    s.Thresholds = btmpSample.Thresholds;
                }
            }

            CalculateQualities(s);
        }
        public void Calculate(MseAutomotiveSample s)
        {
            s.ValueDb = s.Value.Combine(s.Window).Convert(x =>
            {
                // Only GrapeVineC0 needs the window. Other families ignore it, so the 0 default
                // below is never used in the division.
                if (x.Item1.HasValue && (_chip.Family != ChipFamily.GrapeVineC0 || x.Item2.HasValue))
                {
                    double data = x.Item1.Value;
                    var window = x.Item2 ?? 0;
                    // A zero raw value is reported as 0 dB instead of a log of zero.
                    if (data == 0) { return 0; }

                    if (_chip.Family != ChipFamily.GrapeVineC0)
                    {
                        return MseSample.CalculateDb((uint)data, 16);
                    }
                    else
                    {
                        return 10 * Math.Log((data + 1) / (Math.Pow(2, 14) * window)) / Math.Log(10);
                    }
                }
                else
                {
                    return double.NaN;
                }
            });
            // This default is replaced by CalculateQualities, which grades against thresholds not
            // set in this method.
            s.ValueQualities = new Channels<SampleQuality>(SampleQuality.Pass);
            CalculateQualities(s);
        }

        public void Calculate(MseVa70xxSample s)
        {
            s.ValueDb = s.Value.Convert(x => CalculateDb(x));
            s.ValueQualities = new Channels<SampleQuality>(SampleQuality.Pass);
            CalculateQualities(s);
        }

        private void CalculateQualities(MseSample s)
        {



            s.ValueQualities = s.ValueDb.Convert(x => CalculateQuality(s.Thresholds,
                        s.ValueType, x)
                    );
        }
        /// <summary>
        /// Returns Pass for null thresholds, the shared Empty instance (compared by reference), a
        /// NaN value, or a value outside every range. Otherwise it returns the quality of the first
        /// range where From &lt;= value &lt; To for the given rule.
        /// </summary>
        private SampleQuality CalculateQuality(SampleThresholds thresholds, SampleValueType rule, double value)
        {
            if (thresholds == null) return SampleQuality.Pass;
            if (ReferenceEquals(thresholds, SampleThresholds.Empty)) return SampleQuality.Pass;
            if (double.IsNaN(value)) return SampleQuality.Pass;
            var x = thresholds.GetRanges(rule).FirstOrDefault(range => value >= range.From && value < range.To);
            if (x == null) return SampleQuality.Pass;
            return x.Quality;
        }
        public static bool IsVa70xxMseAvailable(Chip chip)
        {
            // Needs firmware 1.0.15 or later.
            return chip.FirmwareVersion.IsGE(1, 0, 15);
        }
        public void Calculate(RetRateDanSample s)
        {
            PamMode? pam = Sample?.PAM;
            double? Tmds = Sample?.Tmds;


            // PAM4 always uses 500 as the first limit. Otherwise the first limit is null when the
            // rate is NaN or Tmds is unknown, 500 when Tmds is above 225, and 10000 otherwise.
            // MaxRetRateNormalized is the last argument in every case.
            s.Thresholds =
                (pam == PamMode.Pam4) ? new SampleThresholds(500, null, s.MaxRetRateNormalized) :
                new SampleThresholds(
                    (double.IsNaN(s.RetRate) || Tmds == null) ? (double?)null :
                    Tmds > 225 ? 500 : 10000, null, s.MaxRetRateNormalized);

            s.Quality = CalculateQuality(s.Thresholds,
                s.SampleValueType, s.RetRateNormalized);
            // Non-Ideal results log the normalized rate. Ideal logs the NoRts text.
            s.NormalizedDataMonitorLogsValue = s.Quality != SampleQuality.Ideal ?
                s.RetRateNormalized.ToString(CultureInfo.InvariantCulture) : CommonStrings.NoRts;

            // Fiber links are forced to Pass after the log text is set, so the log still shows the
            // graded value.
            if (_chip.FiberEnabled)
            {
                s.Quality = SampleQuality.Pass;
            }
        }
        public void Calculate(RetRateVs3kSample s)
        {

            // PAM16 uses the (9000, 10000) pair and other modes (60, 200). A DAN partner's
            // thresholds replace them.
            if (Sample?.PAM == PamMode.Pam16)
            {
                s.Thresholds = new SampleThresholds(9000, 10000, s.MaxRetRateNormalized);
            }
            else
            {
                s.Thresholds = new SampleThresholds(60, 200, s.MaxRetRateNormalized);
            }

            if (_partner != null)
            {
                if (_partner.Family == ChipFamily.DAN)
                {
                    _partnerCalculator.Sample = this.sample;
                    RetRateDanSample btmpSample = new RetRateDanSample(_partnerCalculator, DateTime.Now, s.RetRate);
                    s.Thresholds = btmpSample.Thresholds;
                }
            }
            s.Quality = CalculateQuality(s.Thresholds,
                s.SampleValueType, s.RetRateNormalized);
            s.NormalizedDataMonitorLogsValue = s.Quality != SampleQuality.Ideal ?
                 s.RetRateNormalized.ToString(CultureInfo.InvariantCulture) : CommonStrings.NoRts;
        }
        public void Calculate(RetRateAutomotiveSample s)
        {
            // Only the sample's own maximum normalized rate is given as a limit.
            s.Thresholds = new SampleThresholds(null, null, s.MaxRetRateNormalized);

            s.Quality = CalculateQuality(s.Thresholds,
                s.SampleValueType, s.RetRateNormalized);
            s.NormalizedDataMonitorLogsValue = s.Quality != SampleQuality.Ideal ?
                 s.RetRateNormalized.ToString(CultureInfo.InvariantCulture) : CommonStrings.NoRts;
            
        }

        public void Calculate(Va70xxRetRateSample s)
        {
            // Lanes missing either counter stay NaN.
            var retRate = Enumerable.Repeat(double.NaN, 4).ToArray();
            for (int i = 0; i < 4; i++)
            {
                if (s.AccumTotalDelevired[i] != null && s.AccumGoodDelivered[i] != null)
                {
                    retRate[i] = CalculateVa70xxRetRate(s.AccumTotalDelevired[i].Value, s.AccumGoodDelivered[i].Value);
                }
            }

            s.Thresholds = new SampleThresholds(null, null, s.IdealRetRate);
            s.RetRate = new Channels<double>(retRate);
            s.ValueQualities = s.RetRateNormalized.Convert(x => CalculateQuality(s.Thresholds,
                s.ValueType, x)
            );
            // A lane equal to IdealRetRate is logged as NoRts. The other lanes are logged as
            // invariant-culture numbers.
            s.NormalizedDataMonitorLogsValue = new Channels<string>(s.RetRateNormalized.Values
                .Select(x => x == s.IdealRetRate ? CommonStrings.NoRts
                    : x.ToString(CultureInfo.InvariantCulture)).ToArray());
        }
        public static bool IsRetRateAvailable(Chip chip)
        {
            // GrapeVineB0, GrapeVineD0 and MST are excluded. DAN must be a receiver and not mixed
            // HIF1, HPD must not be mixed HIF1, and every other family qualifies.
            switch (chip.Family)
            {
                case ChipFamily.GrapeVineB0:
                case ChipFamily.GrapeVineD0:
                    return false;

                case ChipFamily.MST:
                    return false;

                case ChipFamily.DAN:
                    return chip.IsRx && !chip.IsMixedHif1();

                case ChipFamily.HPD:
                    return !chip.IsMixedHif1();

                default:
                    return true;
            }
        }
        public static bool IsVa70xxRetRateAvailable(Chip chip)
        {
            return chip.IsVa70xxB0;
        }

        /// <summary>
        /// Rate is total / (total - good). Example: 1000 total and 990 good give 100. A zero total
        /// or no loss gives 0. Good above total makes the difference, and so the result, negative.
        /// </summary>
        public double CalculateVa70xxRetRate(ulong totalPackets, ulong goodPackets)
        {
            double retRate = 0;
            //0/0
            if (totalPackets != 0)
            {
                double diff = (((double)totalPackets - goodPackets));
                //x/0
                if (diff != 0)
                {
                    retRate = totalPackets / diff;
                }
            }
            return retRate;
        }

        public void Calculate(TemperatureSample s)
        {
            // Fixed limit of 90, graded on the temperature in degrees.
            s.Thresholds = (SampleThresholds)90;
            s.Quality = CalculateQuality(s.Thresholds,
                s.SampleValueType, s.TemperatureDegrees
                );
        }
        public void Calculate(Vs3kTemperatureSample s)
        {
            s.Thresholds = (SampleThresholds)90;
            s.Quality = CalculateQuality(s.Thresholds,
                s.SampleValueType, s.TemperatureDegrees
                );
        }
        public static bool IsTemperatureAvailable(Chip chip)
        {
            // HPD needs the FW_4_0_25 firmware minimum and VCP support. GrapeVineC0 and the Va60xx
            // families always qualify.
            if (chip.Family == ChipFamily.HPD &&
                chip.FirmwareVersion >= FirmwareVersion.FW_4_0_25 &&
                chip.Protocol.SupportsVcp())
            {
                return true;
            }
            if (chip.Family == ChipFamily.GrapeVineC0)
            {
                return true;
            }
            if (chip.Family.IsVa60xx())
            {
                return true;
            }
            return false;
        }
        #region helpers

        /// <summary>
        /// Null becomes NaN so it is left ungraded. Enum values become their integer codes.
        /// </summary>
        internal static double ToDouble(Va70xxLinkStatus? val)
        {
            if (val == null) return double.NaN;
            return (int)val;
        }
        internal static double ToDouble(ulong? val)
        {
            if (val == null) return double.NaN;
            return val.Value;
        }
        internal static double ToDouble(LinkQualityLevelEnum? val)
        {
            if (val == null) return double.NaN;
            return (int)val;
        }
        /// <summary>
        /// Side A passes 19 and side B 16 as the second argument to MseSample.CalculateDb. Null
        /// gives NaN, and any other side throws.
        /// </summary>
        internal static double CalculateDb(ChipSide side, int? value)
        {
            if (value == null) return double.NaN;
            switch (side)
            {
                case ChipSide.A:
                    return MseSample.CalculateDb((uint)value.Value, 19);
                case ChipSide.B:
                    return MseSample.CalculateDb((uint)value.Value, 16);
                default:
                    throw new InvalidOperationException("Unexpected ChipSide: " + side.ToString());
            }
        }

        /// <summary>
        /// Same conversion with 15 as the second argument, used for Va70xx MSE.
        /// </summary>
        internal static double CalculateDb(int? value)
        {
            if (value == null) return double.NaN;
            return MseSample.CalculateDb((uint)value.Value, 15);
        }

        #endregion 

        #endregion
    }
}
