using Privito.Abstractions;
using Privito.Communication.Hif;

namespace Privito.Discovering.Hif
{
    /// <summary>
    /// First fluent step: holds the API, the command and the leaf (already initialised) until a
    /// target chip is chosen.
    /// </summary>
    public class HifApiFluentStep1<TLeaf> where TLeaf : Leaf
    {
        public HifApi Api { get; }
        public HifCommandType Command { get; }
        public TLeaf Leaf { get; }

        public HifApiFluentStep1(HifApi api, HifCommandType command, TLeaf leaf)
        {
            Api = api;
            Command = command;
            Leaf = leaf;
        }

        public HifApiFluentStep2<TLeaf> On(IChip target)
        {
            return new HifApiFluentStep2<TLeaf>(this, target);
        }

        /// <summary>
        /// The local chip at the local VCP address, known only by its firmware.
        /// </summary>
        public HifApiFluentStep2<TLeaf> OnLocal(IFirmware firmware)
        {
            return On(new ChipInfo { Address = VcpNetworkAddress.Local, IsLocal = true, Firmware = firmware });
        }
    }
}
