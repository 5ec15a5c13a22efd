/*
 * Commands that read and write a CSI sink's virtual-channel routing table. Both encode each route
 * as three bytes: new VC, original VC, then input port. The read command expects exactly 48 Data
 * bytes back, which is 16 entries. The write command puts the port id followed by the routes into
 * Parameter and has a dynamic Size of 0.
 */
using System.Collections.Generic;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class CsiSnkReadVCMappingsCommand : APhyAppCommand
    {
        public CsiSnkReadVCMappingsCommand() : base(HostCmdEnum.APhyCsiSnkReadVcRoutingTable, 48)
        {
        }

        /// <summary>
        /// Parameter holds the single port id byte; the parameterless constructor leaves Parameter
        /// empty.
        /// </summary>
        public CsiSnkReadVCMappingsCommand(byte portId) : base(HostCmdEnum.APhyCsiSnkReadVcRoutingTable, 48)
        {
            Parameter = new byte[] { portId };
        }

        /// <summary>
        /// Validates first, then decodes 16 entries at offsets 0, 3, up to 45. For example, entry 1
        /// reads bytes 3, 4 and 5 as new VC, original VC and port. The iterator runs lazily, so
        /// validation happens only when enumeration starts.
        /// </summary>
        public IEnumerable<CsiVcRoutingInfo> Mappings
        {
            get
            {
                CheckIsValid();
                byte[] mappingsArray = Data;
                for (byte ii = 0; ii <= 15; ii++)
                {
                    byte vcOut = mappingsArray[ii * 3];
                    byte vcIn = mappingsArray[ii * 3 + 1];
                    byte port = mappingsArray[ii * 3 + 2];
                    yield return new CsiVcRoutingInfo
                    {
                        inputPort = port,
                        originalVc = vcIn,
                        newVc = vcOut,
                    };
                }
            }
        }
    }

    public class CsiSnkWriteVCMappingsCommand : APhyAppCommand
    {
        public CsiSnkWriteVCMappingsCommand() : base(HostCmdEnum.APhyCsiSnkWriteVcRoutingTable, 0)
        {
        }

        /// <summary>
        /// Parameter is portId followed by 3 bytes per route, so two routes give 7 bytes.
        /// </summary>
        public CsiSnkWriteVCMappingsCommand(byte portId, IEnumerable<CsiVcRoutingInfo> routes) : base(HostCmdEnum.APhyCsiSnkWriteVcRoutingTable, 0)
        {
            List<byte> mappings = new List<byte>();
            foreach (var route in routes)
            {
                mappings.AddRange(new byte[] { route.newVc, route.originalVc, route.inputPort });
            }
            var data = new List<byte> { portId };
            data.AddRange(mappings);
            Parameter = data.ToArray();
        }

        protected override bool IsDynamicSize => true;
    }
}
