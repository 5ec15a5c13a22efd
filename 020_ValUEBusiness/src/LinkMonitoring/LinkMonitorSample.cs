/*
 * Holds one link-monitoring reading: port type, speed, role, per-counter packet totals, assert
 * flags and error pin output, stamped with the local time at construction.
 */
using System;
using System.Collections.Generic;
using Privito.Abstractions;

namespace ValUE.Business.LinkMonitoring
{
    public struct PacketCounterInfo
    {
        public string Name { get; set; }
        public uint? TransmittedPackets { get; set; }
        public uint? ReceivedPackets { get; set; }
        public uint? ErrorPackets { get; set; }
    }

    public class LinkMonitorSample
    {
        /// <summary>
        /// Taken when the sample object is created; LinkMonitor.Run compares it with the session
        /// end time to decide when to stop.
        /// </summary>
        public DateTime Timestamp { get; } = DateTime.Now;
        public LinkType? PortType { get; set; }
        public string LinkSpeed { get; set; }
        public LinkRole LinkRole { get; set; }
        public IEnumerable<PacketCounterInfo> Counters { get; set; }
        public bool AssertIfError { get; set; }
        public bool AssertIfLost { get; set; }
        public bool AssertIfRetransmission { get; set; }
        public ErrorPinOutputType ErrorPinOutput { get; set; }
    }
}
