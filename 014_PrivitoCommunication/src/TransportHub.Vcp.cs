using System;

namespace Privito.Communication
{
    /// <summary>
    /// VCP/HIF half of the hub. The VCP stack (VcpTransport and its carriers, HifApi, Hif1Api) is
    /// written by its own issue; until then a VCP protocol cannot be built here.
    /// </summary>
    public partial class TransportHub
    {
        private ITransport CreateVcpTransport(ProtocolType protocol)
        {
            throw new NotSupportedException($"The VCP transport for {protocol} is not available yet.");
        }
    }
}
