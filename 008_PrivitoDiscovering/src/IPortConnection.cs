/*
 * Port link data: the interface, protocol type and transport hub used to reach a chip.
 */
using Privito.Communication;

namespace Privito.Discovering;

public interface IPortConnection
{
    IInterface Interface { get; }
    ProtocolType Protocol { get; }
    TransportHub Transports { get; }
}
