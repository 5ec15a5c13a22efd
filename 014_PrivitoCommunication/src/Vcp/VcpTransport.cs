using System;
using System.Linq;

namespace Privito.Communication.Vcp
{
    /// <summary>
    /// VCP framing over a carrier (VcpRifTransport, VcpRifLiteTransport, VcpI2cTransport,
    /// VcpDbgTransport, VcpEthernetTransport, a server transport ...), which moves whole frames.
    /// As an ITransport it takes HIF TLVs and the target in Options.Vcp.Address and returns the
    /// reply's TLVs; a pass-through or an already framed payload goes to the carrier unchanged.
    /// </summary>
    public class VcpTransport : ITransport
    {
        public VcpTransport(ITransport inner)
        {
            Inner = inner ?? throw new ArgumentNullException(nameof(inner));
        }

        public ITransport Inner { get; }

        public ProtocolType Protocol => Inner.Protocol;

        public string PortName => Inner.PortName;

        public PortName PortDefinition => Inner.PortDefinition;

        public byte[] Exchange(byte[] request, TransportContext context)
        {
            if (context.Options.PassThrough || context.Options.Vcp.PayloadType != VcpTransportPayloadType.Tlv)
            {
                return Inner.Exchange(request, context);
            }

            var address = context.Options.Vcp.Address ?? throw new InvalidOperationException("No VCP address in the transport context.");
            var response = Exchange(CreateFrame(address, VcpTlv.Split(request), context), context);
            response.Header.ThrowIfRetCodeIsNegative();
            return response.Tlvs.SelectMany(x => x.Bytes).ToArray();
        }

        /// <summary>
        /// The subsystem id goes into the frame when the context says so.
        /// </summary>
        public VcpFrame CreateFrame(VcpAddress address, VcpTlv tlv, TransportContext context)
        {
            return CreateFrame(address, new[] { tlv }, context);
        }

        public VcpFrame CreateFrame(VcpAddress address, VcpTlv[] tlvs, TransportContext context)
        {
            var options = context.Options.Vcp.SubsystemIdExists ? VcpOptions.SubsystemIdExists : VcpOptions.None;
            return new VcpFrame(new VcpFrameHeader { Address = address, Options = options }, tlvs);
        }

        /// <summary>
        /// Sends one frame and reads the reply frame. The context is marked as carrying this
        /// frame's address and a framed payload while the carrier runs, so a carrier that routes
        /// by address (Hif1Transport) or a VcpTransport below passes it on unchanged.
        /// </summary>
        public VcpFrame Exchange(VcpFrame frame, TransportContext context)
        {
            var vcp = context.Options.Vcp;
            var address = vcp.Address;
            var payloadType = vcp.PayloadType;
            vcp.Address = frame.Header.Address;
            vcp.PayloadType = VcpTransportPayloadType.VcpFrame;
            try
            {
                if (CommunicationOptions.VcpLoggingEnabled)
                {
                    Logs.Get(PortName).Info(new VcpRequestLogMessage(frame));
                }

                var response = new VcpFrame(Inner.Exchange(frame.Bytes, context));

                if (CommunicationOptions.VcpLoggingEnabled)
                {
                    Logs.Get(PortName).Info(new VcpResponseLogMessage(response));
                }

                return response;
            }
            finally
            {
                vcp.Address = address;
                vcp.PayloadType = payloadType;
            }
        }

        /// <summary>
        /// A frame's bytes out, the reply's bytes back, with the port's communication options.
        /// </summary>
        public byte[] Exchange(byte[] frame)
        {
            return Exchange(new VcpFrame(frame), TransportContext.Create().ApplyCommunicationOptions(PortDefinition)).Bytes;
        }
    }
}
