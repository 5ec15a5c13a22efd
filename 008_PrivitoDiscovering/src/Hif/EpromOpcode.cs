/*
 * Byte opcodes 0 to 6 for EPROM operations. ReadStatus equals ReadStatusRegister, which is 3.
 */
namespace Privito.Discovering.Hif;

public enum EpromOpcode : byte
{
    Read = 0,
    Write = 1,
    Erase = 2,
    ReadStatusRegister = 3,
    StartSafeBurn = 4,
    StartFwValidation = 5,
    FastVerify = 6,

    // Other spelling used by EpromLeaf.
    ReadStatus = ReadStatusRegister,
};
