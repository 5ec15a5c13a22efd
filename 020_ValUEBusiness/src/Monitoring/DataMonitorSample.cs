/*
 * Holds everything one poll of a chip produced. That is the poll time, the raw readings as
 * nullable properties that stay null until a target sets them, and the calculated samples that
 * targets add and later look up by type. Per-channel readings start as new Channels objects, not
 * null, unless a caller assigns null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Privito.Abstractions;
using Privito.Communication.APhy;

namespace ValUE.Business.Monitoring
{
    /// <summary>
    /// One poll of a chip: the raw readings the targets query, and the samples they calculate
    /// from them (found again by type with GetSample).
    /// </summary>
    public class DataMonitorSample
    {
        /// <summary>
        /// Kept in the order added, which decides which sample GetSample finds when several match.
        /// </summary>
        private readonly List<IDataMonitorSample> _samples = new List<IDataMonitorSample>();

        /// <summary>
        /// Stamped with local time from DateTime.Now at construction.
        /// </summary>
        public DataMonitorSample()
            : this(DateTime.Now)
        {
        }

        public DataMonitorSample(DateTime timestamp)
        {
            Timestamp = timestamp;
        }

        public DateTime Timestamp { get; }

        #region Calculated samples

        public IEnumerable<IDataMonitorSample> Samples => _samples;

        public void AddSample(IDataMonitorSample sample)
        {
            _samples.Add(sample);
        }

        /// <summary>
        /// The first added sample of type T (or derived from it); null when there is none.
        /// </summary>
        public T GetSample<T>() where T : class, IDataMonitorSample
        {
            // E.g. GetSample<MaxErrSample>() returns a MaxErrDanSample if that was the first max
            // error sample added.
            return _samples.OfType<T>().FirstOrDefault();
        }

        #endregion

        #region Modes

        /// <summary>
        /// Not nullable, so these two read as their enum defaults when a poll never set them.
        /// </summary>
        public OperationMode OperationMode { get; set; }

        public AutoLPPFMode AutoLppfMode { get; set; }

        public LinkStatus? LinkStatus { get; set; }

        public PamMode? PAM { get; set; }

        public double? Tmds { get; set; }

        public uint? HdmiInTmds { get; set; }

        public uint? HdmiOutTmds { get; set; }

        public float? CableLength { get; set; }

        /// <summary>
        /// Computed on each read, so it follows later changes to CableLength.
        /// </summary>
        public string CableLengthFormatted => FormatCableLength(CableLength);

        public uint? ResetCount { get; set; }

        #endregion

        #region Signal quality

        public Channels<int?> Mse { get; set; } = new Channels<int?>();

        public Channels<int?> MseWindow { get; set; } = new Channels<int?>();

        public Channels<int?> MaxErr { get; set; } = new Channels<int?>();

        public Channels<int?> Mae { get; set; } = new Channels<int?>();

        public int? RetRate { get; set; }

        public short? Temperature { get; set; }

        #endregion

        #region PER / BER

        public uint? ExponentOfPER { get; set; }

        public uint? ExponentOfBER { get; set; }

        public int? TotalPER { get; set; }

        public int? TotalBER { get; set; }

        public int? VideoBER { get; set; }

        public ulong? ReceivedPacketsCount { get; set; }

        public ulong? ErrorPacketsCount { get; set; }

        public ulong? BistRxPacketsCount { get; set; }

        public uint? NumberOfBitsInPacket { get; set; }

        public ulong? BISTRxBitErrorCount { get; set; }

        #endregion

        #region HPD / 5V

        public byte? HdmiVoltage { get; set; }

        public byte? HdmiHpd { get; set; }

        public byte? HdbtVoltage { get; set; }

        public byte? HdbtHpd { get; set; }

        public byte? HdmiInVoltage { get; set; }

        public byte? HdmiInHpd { get; set; }

        public byte? HdmiInRxSense { get; set; }

        public byte? HdmiOutVoltage { get; set; }

        public byte? HdmiOutHpd { get; set; }

        public byte? HdmiOutRxSense { get; set; }

        #endregion

        #region A-PHY (per port)

        /// <summary>
        /// The A-PHY readings are kept per port, in the same Channels form as the per-channel
        /// signal quality readings.
        /// </summary>
        public Channels<Va70xxLinkStatus?> Va70xxLinkStatuses { get; set; } = new Channels<Va70xxLinkStatus?>();

        public Channels<LinkQualityLevelEnum?> Va70xxLinkQualityLevels { get; set; } = new Channels<LinkQualityLevelEnum?>();

        public Channels<APhyLinkGearModeEnum?> Va70xxLinkGears { get; set; } = new Channels<APhyLinkGearModeEnum?>();

        public Channels<Va70xxProfile?> Va70xxProfiles { get; set; } = new Channels<Va70xxProfile?>();

        public Channels<ulong?> Va70xxErrBits { get; set; } = new Channels<ulong?>();

        public Channels<ulong?> Va70xxTotalBits { get; set; } = new Channels<ulong?>();

        public Channels<ulong?> Va70xxTotalPktCount { get; set; } = new Channels<ulong?>();

        public Channels<ulong?> Va70xxBadCrcCount { get; set; } = new Channels<ulong?>();

        public Channels<ulong?> Va70xxMissingCount { get; set; } = new Channels<ulong?>();

        public Channels<ulong?> NrmlAccumGoodDlvrdCnt { get; set; } = new Channels<ulong?>();

        public Channels<ulong?> AccumGoodOrigDeliveredCnt { get; set; } = new Channels<ulong?>();

        public Channels<ulong?> AccumTotalDeliveredCnt { get; set; } = new Channels<ulong?>();

        public Channels<ulong?> AccumTotalPacketsTx { get; set; } = new Channels<ulong?>();

        #endregion

        /// <summary>
        /// Cable length in meters, e.g. "12.5 m"; "N/A" when unknown.
        /// </summary>
        public static string FormatCableLength(float? length)
        {
            // Invariant culture keeps the dot as the decimal mark, and "0.#" rounds to at most one
            // decimal. E.g. 12.46 gives "12.5 m" and 3 gives "3 m".
            return length.HasValue ? length.Value.ToString("0.#", CultureInfo.InvariantCulture) + " m" : "N/A";
        }
    }
}
