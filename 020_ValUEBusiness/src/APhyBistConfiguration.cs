/*
 * Holds BIST settings at user level and turns them into device parameter tables. The TX class
 * holds nullable packet, burst and rate settings, and the RX class holds power-of-ten threshold
 * exponents. Create returns the empty default for a BistType. A null setting stays null in the
 * device table rather than becoming zero.
 */
using Privito.Abstractions;
using Privito.Communication.APhy;

namespace ValUE.Business
{
    public abstract class APhyBistConfiguration
    {
        public abstract APhyBistDeviceConfiguration ToDeviceConfig();

        /// <summary>
        /// Only TX and RX are handled; any other type throws InvalidOperationException.
        /// </summary>
        public static APhyBistConfiguration Create(BistType type)
        {
            switch (type)
            {
                case BistType.TX:
                    return new APhyBistTxConfiguration();
                case BistType.RX:
                    return new APhyBistRxConfiguration();
                default:
                    throw new System.InvalidOperationException("Failed to Create APhyBistConfiguration");
            }
        }
    }

    public class APhyBistTxConfiguration : APhyBistConfiguration
    {
        public uint? InterPacketGap { get; }

        public uint? PacketLength { get; }

        public uint? BurstLength { get; }

        public uint? Rate { get; }

        public BistPattern Pattern { get; }

        public APhyLinkGearModeEnum? Gear { get; }

        public BistModeEnum? Mode { get; }

        public APhyBistTxConfiguration(uint? interPacketGap, uint? packetLength, uint? burstLength, uint? rate, BistPattern pattern, BistModeEnum? mode, APhyLinkGearModeEnum? gear = null)
        {
            InterPacketGap = interPacketGap;
            PacketLength = packetLength;
            BurstLength = burstLength;
            Rate = rate;
            Pattern = pattern;
            Gear = gear;
            Mode = mode;
        }

        /// <summary>
        /// Short form with no gap, burst, pattern or mode. Because Mode is null, ToDeviceConfig
        /// writes no rate, and only the length entries get values.
        /// </summary>
        public APhyBistTxConfiguration(uint? packetLength, uint? rate, APhyLinkGearModeEnum? gear) 
            : this(null, packetLength, null, rate, BistPattern.Unknown, null, gear) { }

        public APhyBistTxConfiguration() 
            : this(null, null, null, null, BistPattern.Unknown, null, null) { }

        public override APhyBistDeviceConfiguration ToDeviceConfig()
        {
            var config = new APhyBistDeviceTxConfiguration();
            config[CyletraBistParamE.BIST_PARAM_PACKET_LENGTH] = PacketLength;
            // The TLV length is half the packet length rounded up, and the padding flags an odd
            // length. A length of 101 gives TLV length 51 with padding 1, and 100 gives 50 with
            // padding 0.
            uint? tlvPacketLength = PacketLength;
            uint? tlvPacketPadding = null;
            if (PacketLength.HasValue)
            {
                tlvPacketLength = (uint)System.Math.Ceiling(PacketLength.Value / 2f);
                tlvPacketPadding = System.Convert.ToUInt32((PacketLength.Value % 2) != 0);
            }
            config[CyletraBistParamE.BIST_PARAM_TLV_LENGTH] = tlvPacketLength;
            config[CyletraBistParamE.BIST_PARAM_TLV_PADDING] = tlvPacketPadding;
            // Unknown maps to null, so no pattern value is written.
            config[CyletraBistParamE.BIST_PARAM_PATTERN_SELECT] = Pattern == BistPattern.Unknown ? null : (uint?)Pattern.ToByte();
            config[CyletraBistParamE.BIST_PARAM_BURST_LENGTH] = BurstLength;
            config[CyletraBistParamE.BIST_PARAM_OP_MODE] = (uint?)Mode;

            // Rate goes where the mode says: Mode5 writes it to both burst period entries, Mode4
            // to the packet rate, and any other mode leaves it out. Gear is not copied into the
            // device table here.
            if (Mode == BistModeEnum.Mode5)
            {
                config[CyletraBistParamE.BIST_PARAM_N_PERIOD_PKT_BURST_Kbps] = Rate;
                config[CyletraBistParamE.BIST_PARAM_N_PERIOD_PKT_BURST_Mpps] = Rate;
            }
            else if (Mode == BistModeEnum.Mode4)
            {
                config[CyletraBistParamE.BIST_PARAM_PACKET_RATE] = Rate;
            }
            return config;
        }
    }

    public class APhyBistRxConfiguration : APhyBistConfiguration
    {
        public APhyBistRxConfiguration() 
            : this(null, null) { }

        public APhyBistRxConfiguration(ulong? perThresholdExponent, ulong? berThresholdExponent)
        {
            PerThresholdExponent = perThresholdExponent;
            BerThresholdExponent = berThresholdExponent;
        }

        public ulong? PerThresholdExponent { get; set; }

        public ulong? BerThresholdExponent { get; set; }

        /// <summary>
        /// Thresholds are recomputed from the exponent on every read, so changing an exponent later
        /// changes what ToDeviceConfig writes.
        /// </summary>
        public ulong? PerThreshold => CalculateThreshold(PerThresholdExponent);

        public ulong? BerThreshold => CalculateThreshold(BerThresholdExponent);

        public override APhyBistDeviceConfiguration ToDeviceConfig()
        {
            var config = new APhyBistDeviceRxConfiguration();
            if (PerThreshold.HasValue)
            {
                // Each 64-bit threshold is split into two 32-bit words. Exponent 10 gives
                // 10,000,000,000, which is written as high 2 and low 1410065408.
                config[CyletraBistParamE.BIST_PARAM_PER_THRESHOLD_LOW] = (uint)(PerThreshold.Value & 0xFFFFFFFFL);
                config[CyletraBistParamE.BIST_PARAM_PER_THRESHOLD_HIGH] = (uint)(PerThreshold.Value >> 32);
            }

            if (BerThreshold.HasValue)
            {
                config[CyletraBistParamE.BIST_PARAM_BER_THRESHOLD_LOW] = (uint)(BerThreshold.Value & 0xFFFFFFFFL);
                config[CyletraBistParamE.BIST_PARAM_BER_THRESHOLD_HIGH] = (uint)(BerThreshold.Value >> 32);
            }

            return config;
        }

        ulong? CalculateThreshold(ulong? exponent)
        {
            // Computed with double Math.Pow and then cast back; exponent 6 gives 1000000.
            if (exponent.HasValue)
                return (ulong)(1.0 * System.Math.Pow(10, exponent.Value));
            return exponent;
        }
    }
}
