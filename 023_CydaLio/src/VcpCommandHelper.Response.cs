using System;
using Privito.Communication.Hif;
using Privito.Communication.Vcp;

namespace CydaLio
{
    public static partial class VcpCommandHelper
    {
        /// <summary>
        /// Splits a VCP response frame into its VCP return code, the HIF return code (left at its
        /// default unless the payload type is HIF) and the payload: the leaf data of a HIF reply,
        /// otherwise the value of the first TLV (empty when the frame has none).
        /// </summary>
        public static void ParseResponse(byte[] response, out VcpReturnCode responseCode, out HifReturnCode asyncResponseCode, out byte[] payload)
        {
            var frame = new VcpFrame(response);
            responseCode = frame.Header.RetCode;
            asyncResponseCode = default;
            payload = frame.Payload?.Value ?? Array.Empty<byte>();

            if (frame.Header.PayloadType == VcpType.Hif && frame.Payload != null)
            {
                var packet = new HifPacket(frame.Payload.Bytes);
                asyncResponseCode = packet.RetCode;
                payload = packet.LeafData;
            }
        }
    }
}
