namespace Privito.Communication.Vcp
{
    public enum VcpType : byte
    {
        /// <summary>
        /// Zero is the only defined type.
        /// </summary>
        HostIf = 0,

        // Other spelling used by the programs.
        Hif = HostIf
    }
}
