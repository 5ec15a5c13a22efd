/*
 * Byte boot mode for VA7044: secured app 0, SW protocol 1.
 */
namespace Privito.Communication.APhy;

public enum Va7044BootModeEnum : byte
{
    VA7044_BOOT_SECURED_APP = 0,
    VA7044_BOOT_SW_PROTOCOL
}
