namespace Privito.Communication.APhy;

/// <summary>
/// Byte-sized native flag with disable as zero.
/// </summary>
public enum EnDisStateEnum : byte
{
    STATE_DISABLE = 0,
    STATE_ENABLE
}
