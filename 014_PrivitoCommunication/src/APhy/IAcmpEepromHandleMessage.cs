/*
 * Adds logical, physical and eeprom byte addresses to the settable native handle.
 */
namespace Privito.Communication.APhy;

public interface IAcmpEepromHandleMessage : IHandleMessage
{
    byte logical { get; }
    byte physical { get; }
    byte eeprom { get; }
}
