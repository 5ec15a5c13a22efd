/*
 * Snapshot of the five self-test counters read in one cycle, stamped with the local time when it
 * was created.
 */
using System;

namespace ValUE.Business.Bist
{
    public class BistAnalyzerSample
    {
        public DateTime Timestamp { get; } = DateTime.Now;

        public ulong? HDBTTransmittedPackets { get; set; }
        public ulong? HDBTReceivedPackets { get; set; }
        public ulong? HDBTLostPackets { get; set; }
        public ulong? RXNumberOfResets { get; set; }
        public ulong? TXNumberOfResets { get; set; }
    }
}
