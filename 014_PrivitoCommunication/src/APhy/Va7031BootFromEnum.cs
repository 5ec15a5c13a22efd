/*
 * Byte boot source for VA7031: ROM 0, EEPROM 1.
 */
namespace Privito.Communication.APhy;

public enum Va7031BootFromEnum : byte
{
    VA7031_BOOT_ROM = 0,
    VA7031_BOOT_EEPROM
}
