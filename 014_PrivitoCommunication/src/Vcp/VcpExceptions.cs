using System;

namespace Privito.Communication.Vcp
{
    /// <summary>
    /// Bytes that do not read as the VCP frame, TLV or leaf they should be.
    /// </summary>
    public class VcpParseException : Exception
    {
        public VcpParseException(string message, byte[] bytes)
            : base(message + " Bytes: " + BitConverter.ToString(bytes ?? Array.Empty<byte>()))
        {
            Bytes = bytes;
        }

        public byte[] Bytes { get; }
    }

    /// <summary>
    /// The chip answered a frame with a VCP return code other than Acknowledgement.
    /// </summary>
    public class VcpReturnCodeException : TransportException
    {
        public VcpReturnCodeException(VcpReturnCode code)
            : base($"VCP return code 0x{(byte)code:X2} ({code}).")
        {
            Code = code;
        }

        public VcpReturnCode Code { get; }
    }
}
