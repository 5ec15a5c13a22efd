/*
 * Extension methods that test a chip for smart erase and a B0 variant, and build monitoring port
 * names from the full or local port name. Clustered APhy ports get a cluster suffix.
 */
using Privito.Abstractions;
using Privito.Communication;
using Privito.Discovering;

namespace ValUE.Business
{
    public static class ChipExtensions
    {
        public static bool SupportsSmartErase(this Chip chip)
        {
            // Sector-erase support in the family is not enough: a waiting or unknown chip is also
            // excluded.
            return chip.Family.SupportsSectorErase() && !chip.IsWaitState && !chip.IsWaitForHost && !chip.IsUnknown;
        }

        public static bool IsVa7031B0(this IChip chip) => chip.IsVa7031() && chip.IsVa70xxB0();

        public static string CustomMonitoringPortName(this Chip chip, string sep = "-")
        {
            string chipName = chip.PortName ?? string.Empty;
            return AppendClusterNumberIfApplicable(chipName, chip.Port, sep);
        }

        public static string CustomMonitoringPortNameShort(this Chip chip, string sep = "-")
        {
            string chipName = chip.PortLocalName ?? string.Empty;
            return AppendClusterNumberIfApplicable(chipName, chip.Port, sep);
        }

        private static string AppendClusterNumberIfApplicable(string chipName, Port port, string sep)
        {
            // Empty names, non-APhy ports and ports with no cluster number come back unchanged; a
            // null port name has already become an empty string.
            if(string.IsNullOrEmpty(chipName) || !port.Type.IsAPhyApp() || !port.APhyTopology.Cluster.HasValue)
            {
                return chipName;
            }

            // For example, name A, separator - and cluster 2 give A-CL_2.
            return string.Format("{0}{1}CL_{2}", chipName, sep, port.APhyTopology.Cluster);
        }
    }
}
