/*
 * Chooses the transport that carries VCP frames for each VCP protocol, and wraps the hub's
 * transports in the HIF API objects. CreateHifApi and CreateHif1Api go through the hub's counted
 * getters. CreateVcpTransport is reached only from CreateTransport, for protocols that support
 * VCP, so its result lands in the hub's raw cache.
 */
using System;
using Privito.Communication.Hif;
using Privito.Communication.Hif1;
using Privito.Communication.Vcp;

namespace Privito.Communication
{
    /// <summary>
    /// VCP/HIF half of the hub. A VCP protocol gets its carrier, which moves whole frames; HifApi
    /// puts the VCP framing (VcpTransport) on top.
    /// </summary>
    public partial class TransportHub
    {
        public HifApi CreateHifApi()
        {
            return new HifApi(GetVcpTransport());
        }

        public Hif1Api CreateHif1Api()
        {
            return new Hif1Api(GetHif1Transport());
        }

        private ITransport CreateVcpTransport(ProtocolType protocol)
        {
            switch (protocol)
            {
                case ProtocolType.VcpOverRif:
                    // The RIF background-thread option is read only when this transport is first
                    // built; the hub caches the result, so a later change takes effect only after
                    // Clear.
                    return CommunicationOptions.RifBackgroundThreadEnabled ? new VcpRifTransport(Interface) : new VcpRifLiteTransport(Interface);
                case ProtocolType.VcpOverDbg:
                    // DBG comes from the uncounted raw cache, so VCP and direct DBG users share
                    // one DBG transport.
                    return new VcpDbgTransport(GetRawTransport(ProtocolType.Dbg));
                case ProtocolType.VcpOverI2c:
                    return new VcpI2cTransport(Interface);
                case ProtocolType.VcpOverHid:
                    return new VcpPacketTransport(Interface, ProtocolType.VcpOverHid);
                case ProtocolType.VcpOverEthernet:
                    return new VcpEthernetTransport(Interface);
                default:
                    throw new NotSupportedException($"Protocol {protocol} is not available on port '{Interface.Name}'.");
            }
        }
    }
}
