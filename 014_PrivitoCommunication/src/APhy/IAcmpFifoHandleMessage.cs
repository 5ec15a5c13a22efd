/*
 * Adds logical and physical byte addresses to the settable handle of IHandleMessage.
 */
namespace Privito.Communication.APhy;

public interface IAcmpFifoHandleMessage : IHandleMessage
{
    byte logical { get; }
    byte physical { get; }
}
