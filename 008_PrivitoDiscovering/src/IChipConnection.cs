/*
 * A chip that also exposes its port connection and transport handle and can run discovery.
 */
using Privito.Communication;

namespace Privito.Discovering;

public interface IChipConnection : IChip
{
    IPortConnection PortConnection { get; }
    IntPtr TransportHandle { get; }

    void Discover();
}
