namespace Privito.Communication.Hif;

/// <summary>
/// Codes start at 97 and increase by one, so READY is 100 and NOT_READY is 101.
/// </summary>
public enum HifReturnCode : ushort
{
    Placeholder  = 0x0000,
    WrongInput = 97, // 0x61
    CommandNotSupported, // 0x62
    CommandFailed, // 0x63
    CommandReady, // 0x64
    CommandNotReady, // 0x65

    // Other spellings used by the programs.
    Ok = CommandReady,
    WaitForCompletion = CommandNotReady,
}
