namespace Privito.Communication.Hif;

/// <summary>
/// 16-bit command code sent to the device.
/// </summary>
public enum HifCommandType : ushort
{
    Get = 0,
    Set = 1,
    GetP = 2,

    // Other spellings used by the callers.
    CONTENT_GET = Get,
    Read = Get,
    CONTENT_SET = Set,
    Write = Set
}
