using System;
using Privito.Common.Bytes;

namespace Privito.Communication.APhy
{
    /// <summary>
    /// RTS diagnostic counters of one A-PHY port, in the order the reply carries them (32-bit
    /// big-endian words); the last three come only from newer apps.
    /// </summary>
    public struct APhyRxDiagCounters
    {
        public uint good_delivered;
        public uint good_received;
        public uint bad_delivered;
        public uint bad_received;
        public uint good_original_received;
        public uint good_rst_received;
        public uint bad_original_received;
        public uint bad_rst_received;
        public uint rts_request_sent;
        public uint gaps;
        public uint drops;
        public uint rts_pid_requested;
        public uint not_delivered;
        public uint good_original_delivered;
        public uint miss_original_received;
    }

    /// <summary>
    /// Gear capabilities and selection of one A-PHY port, one byte each.
    /// </summary>
    public struct APhyMonitorGear
    {
        public byte maxGear;
        public byte profile2Support;
        public byte gl3p2Support;
        public byte gearSelect;
        public byte gl3p2Selected;
    }

    /// <summary>
    /// Link status of one A-PHY port. Reply layout (17 bytes, big-endian): link state (1), link
    /// quality (1), gear (1), loss-of-lock count (4), CRC error count (4), retrain count (4), SNR
    /// in tenths of a dB (2).
    /// </summary>
    public class APhyMonitorLink
    {
        public const int Size = 17;

        public LinkStateEnum linkState;
        public LinkQualityLevelEnum linkQuality;
        public byte gear;
        public uint lossOfLockCount;
        public uint crcErrorCount;
        public uint retrainCount;
        public ushort snr;

        public void Deserialize(byte[] data)
        {
            if (data == null || data.Length < Size)
            {
                throw new ArgumentException($"A-PHY link status needs {Size} bytes.");
            }

            var reader = new ByteReader(data);
            linkState = (LinkStateEnum)reader.ReadByte();
            linkQuality = (LinkQualityLevelEnum)reader.ReadByte();
            gear = reader.ReadByte();
            lossOfLockCount = reader.ReadUInt32();
            crcErrorCount = reader.ReadUInt32();
            retrainCount = reader.ReadUInt32();
            snr = reader.ReadUInt16();
        }
    }
}
