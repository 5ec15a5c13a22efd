/*
 * Parses the topology response into clusters by reading 16-bit fields in sequence, so the field
 * order in the reader calls must match the wire layout exactly.
 */
using Privito.Common.Bytes;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class GetTopologyCommand : APhyAppCommand
    {
        public GetTopologyCommand() : base(HostCmdEnum.HOST_CMD_GET_TOPOLOGY, (ushort)1000)
        {
        }

        protected override bool IsDynamicSize => true;

        public APhyClusterInfo[] Clusters
        {
            get
            {
                var reader = new ByteReader(Data);
                // The first 16-bit field is read only to step past it, and the next one gives the
                // cluster count.
                var notNeeded = reader.ReadUInt16();
                APhyClusterInfo[] clusters = new APhyClusterInfo[reader.ReadUInt16()];

                for (int i = 0; i < clusters.Length; ++i)
                {
                    var numberOfVa7031Apps = reader.ReadUInt16();

                    // Cluster numbers come from the loop index narrowed to a byte. Each cluster
                    // record is a 16-bit app count, a 4-byte Va7044 entry, and then 6 bytes for
                    // each app, so a cluster with 3 apps takes 2 + 4 + 18 = 24 bytes.
                    clusters[i] = new APhyClusterInfo() { Number = (byte)i, Va7031Apps = new HostApplication[numberOfVa7031Apps] };

                    var cluster = clusters[i];

                    // Object initializers evaluate in written order, so deviceId is read before
                    // socket; swapping them would swap the values.
                    cluster.Va7044App = new HostApplication
                    {
                        deviceId = reader.ReadUInt16(),
                        socket = reader.ReadUInt16()
                    };

                    for (int j = 0; j < cluster.Va7031Apps.Length; ++j)
                    {
                        // Each app entry is read as deviceId, socket and aphyPort, which consumes
                        // three 16-bit fields.
                        cluster.Va7031Apps[j] = new HostApplication
                        {
                            deviceId = reader.ReadUInt16(),
                            socket = reader.ReadUInt16(),
                            aphyPort = reader.ReadUInt16()
                        };
                    }
                }

                return clusters;
            }
        }
    }
}
