/*
 * Base contract: a pointer-sized handle that implementers must let callers both read and set.
 */
namespace Privito.Communication.APhy;

public interface IHandleMessage
{
    nint Handle { get; set; }
}
