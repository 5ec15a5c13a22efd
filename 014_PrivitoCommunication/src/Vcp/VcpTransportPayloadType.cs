namespace Privito.Communication.Vcp
{
    public enum VcpTransportPayloadType
    {
        /// <summary>
        /// Selects how the transported payload is framed.
        /// </summary>
        Tlv,
        VcpFrame
    }
}
