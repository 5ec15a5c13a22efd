using Privito.Communication.APhy;
using Privito.Discovering;

namespace ValUE.Business
{
    /// <summary>
    /// A signal queued for the A-PHY sync state machine, with the address it concerns (may be
    /// null).
    /// </summary>
    public class APhySyncFsmInput
    {
        public APhySyncFsmInput(SyncFsmSignalEnum signal, APhyNetworkAddress address)
        {
            Signal = signal;
            Address = address;
        }

        public SyncFsmSignalEnum Signal { get; }

        public APhyNetworkAddress Address { get; }

        public override string ToString() => Address == null ? $"{Signal}" : $"{Signal} ({Address})";
    }

    /// <summary>
    /// A transition of the A-PHY sync state machine.
    /// </summary>
    public class APhySyncFsmMove
    {
        public APhySyncFsmMove(SyncFsmStateEnum from, SyncFsmSignalEnum signal, SyncFsmStateEnum to)
        {
            From = from;
            Signal = signal;
            To = to;
        }

        public SyncFsmStateEnum From { get; }

        public SyncFsmSignalEnum Signal { get; }

        public SyncFsmStateEnum To { get; }

        public override string ToString() => $"{From} => {Signal} => {To}";
    }
}
