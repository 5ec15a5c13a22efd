/*
 * Identifies an app destination by an optional cluster, a process and a UDP port. Two ids are
 * equal only when all three match, and the hash packs the same three values into one int.
 */
using System;
using Privito.Communication.APhy;

namespace Privito.Communication.APhyApp
{
    /// <summary>
    /// Which app a message goes to: the process, its UDP port and, on multi-cluster hosts, the
    /// cluster.
    /// </summary>
    public struct APhyAppId : IEquatable<APhyAppId>
    {
        public byte? Cluster { get; set; }

        public CyletraProcIdEnum Process { get; set; }

        public ushort Port { get; set; }

        public override string ToString()
        {
            return Cluster.HasValue ? $"{Process}:{Port} (cluster {Cluster})" : $"{Process}:{Port}";
        }

        /// <summary>
        /// Nullable comparison: a missing cluster equals only another missing cluster, so an id
        /// without a cluster differs from one with cluster 0.
        /// </summary>
        public bool Equals(APhyAppId other) => Cluster == other.Cluster && Process == other.Process && Port == other.Port;

        public override bool Equals(object obj) => obj is APhyAppId other && Equals(other);

        /// <summary>
        /// Cluster goes in the top byte, or 0xFF when absent; the process, cut to a byte, goes in
        /// bits 16 to 23; the port goes in the low 16 bits. Example: cluster 1, process value 2 and
        /// port 5000 give 0x01021388.
        /// </summary>
        public override int GetHashCode() => ((Cluster ?? 0xFF) << 24) | ((byte)Process << 16) | Port;

        public static bool operator ==(APhyAppId left, APhyAppId right) => left.Equals(right);

        public static bool operator !=(APhyAppId left, APhyAppId right) => !left.Equals(right);
    }
}
