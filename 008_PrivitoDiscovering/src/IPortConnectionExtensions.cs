/*
 * Adds shortcuts on a port connection that forward to the port's transport collection, either
 * returning the transport for a protocol or creating a protocol API. GetActiveTransport picks the
 * transport by the port's own current protocol. The detecting states use GetTransport to open the
 * transport their probe needs.
 */
using Privito.Communication;
using Privito.Communication.Acmp;
using Privito.Communication.APhyApp;
using Privito.Communication.Dbg;
using Privito.Communication.Hif;
using Privito.Communication.Hif1;

namespace Privito.Discovering
{
    public static class IPortConnectionExtensions
    {
        public static ITransport GetTransport(this IPortConnection port, ProtocolType protocol)
        {
            return port.Transports.GetTransport(protocol);
        }

        public static ITransport GetVcpTransport(this IPortConnection port)
        {
            return port.Transports.GetVcpTransport();
        }

        public static ITransport GetHif1Transport(this IPortConnection port)
        {
            return port.Transports.GetHif1Transport();
        }

        public static ITransport GetActiveTransport(this IPortConnection port)
        {
            // Uses port.Protocol, so the result follows whichever protocol the port reports at the
            // time of the call.
            return port.GetTransport(port.Protocol);
        }

        public static DbgApi CreateDbgApi(this IPortConnection port)
        {
            return port.Transports.CreateDbgApi();
        }
        
        public static Hif1Api CreateHif1Api(this IPortConnection port)
        {
            return port.Transports.CreateHif1Api();
        }
        
        public static HifApi CreateHifApi(this IPortConnection port)
        {
            return port.Transports.CreateHifApi();
        }

        public static AcmpApi CreateAcmpApi(this IPortConnection port)
        {
            return port.Transports.CreateAcmpApi();
        }

        public static APhyAppApi CreateAPhyApi(this IPortConnection port)
        {
            return port.Transports.CreateAPhyApi();
        }
    }
}
