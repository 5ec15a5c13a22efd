/*
 * Base network detector, and a factory that picks a detector from what local detection found. The
 * base Detect sends nothing to the device. It wraps the local chip, if any, in a NetworkInfo and
 * sets the local protocol, or NONE when there is no local result. Create picks a specialised
 * detector from the chip family and the port's interface type, falling back to this class.
 */
using Privito.Abstractions;
using Privito.Communication;
using Privito.Discovering.APhy;

namespace Privito.Discovering
{
    public class NetworkDetector
    {
        public IPortConnection Port { get; }
        public IDiscoveryLog DiscoveryLog { get; }

        public LocalInfo Local { get; }

        public NetworkDetector(IPortConnection port, LocalInfo local) : this(port, null, local)
        {
        }

        public NetworkDetector(IPortConnection port, IDiscoveryLog log, LocalInfo local)
        {
            Port = port;
            DiscoveryLog = log is not null ? log : new DefaultDiscoveryLog(Port.Interface.Name);
            Local = local;
        }

        public virtual NetworkInfo Detect()
        {
            var network = Local is not null ? new NetworkInfo(Local.Chip) : new NetworkInfo();
            network.Protocol = Local?.Protocol ?? ProtocolType.NONE;
            return network;
        }

        public static NetworkDetector Create(IPortConnection port, IDiscoveryLog log, LocalInfo local, APhyDeviceTree dt, IAPhyAppTopology topology = null)
        {
            // This check comes first, so an HDBT local chip gets the HDBT detector even on an aPhy
            // app or ACMP port.
            if (local is not null && local.Chip.Family.IsHdbt())
            {
                return new HdbtNetworkDetector(port, log, local);
            }

            // The aPhy app detector needs the app topology, which the caller loads.
            if (port.Interface.Type.IsAPhyApp() && topology is not null)
            {
                return new APhyAppNetworkDetector(port, local, dt, topology);
            }

            if (port.Interface.Type.IsAcmp())
            {
                return new AcmpNetworkDetector(port, log, local, dt);
            }

            // An aPhy app port without a topology falls through to the ACMP check or to this base
            // detector.
            return new NetworkDetector(port, log, local);
        }
    }
}
