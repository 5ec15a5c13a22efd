namespace Privito.Abstractions
{
    /// <summary>
    /// Where firmware info bytes come from. Only Register changes the parsing: a 4-byte register
    /// value holds the first word of the 8-byte info (see FirmwareInfo).
    /// </summary>
    public enum FirmwareParsingContext
    {
        None,
        Standard,
        Storage,
        Register,
        Upt,
        UPT = Upt,
    }
}
