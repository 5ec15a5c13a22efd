/*
 * Byte boot source for VA7044: ROM 0, flash 1.
 */
namespace Privito.Communication.APhy;

public enum Va7044BootFromEnum : byte
{
    VA7044_BOOT_ROM = 0,
    VA7044_BOOT_FLASH
}
