namespace Privito.Communication.Rif
{
    /// <summary>
    /// Values are the leading byte identifying a message kind; 0xA5 to 0xAE are unassigned here.
    /// </summary>
    public enum RifMessageType : byte
    {
        Log = 0xA1,
        Vcp = 0xA2,
        MultipleLog = 0xA3,
        MultipleVcp = 0xA4,
        LogWithTimestamp = 0xAF,

        // Other spellings used by Privito.Discovering.
        SIMPLEVCPMESSAGE = Vcp,
        RemoteLog = Log,
    }
}
