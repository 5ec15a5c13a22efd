namespace Privito.Communication.Vcp
{
    public enum VcpTransportPayloadType
    {
        /// <summary>
        /// Selects how the transported payload is framed.
        /// </summary>
        Tlv,
        VcpFrame,

        // The callers' names for a payload that goes out as it is (already a whole VCP frame).
        Rif = VcpFrame,
        Raw = VcpFrame
    }
}
