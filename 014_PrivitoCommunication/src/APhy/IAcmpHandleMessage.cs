/*
 * Same addressing members as the FIFO variant: logical and physical bytes plus the handle.
 */
namespace Privito.Communication.APhy;

public interface IAcmpHandleMessage : IHandleMessage
{
    byte logical { get; }
    byte physical { get; }
}
