namespace Privito.Communication.APhy;

/// <summary>
/// NONE is zero; the four VA7031 entries distinguish up to four devices of that chip.
/// </summary>
public enum Va70xxDeviceIdEnum : byte
{
    NONE = 0,
    VA7044,
    VA7031_0,
    VA7031_1,
    VA7031_2,
    VA7031_3
}
