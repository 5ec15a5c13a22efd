/*
 * First stage of a fluent HIF-over-VCP call: it holds the API, the HIF command type and the leaf.
 * On chooses the target chip and returns the step that sends.
 */
using Privito.Abstractions;
using Privito.Common;
using Privito.Communication;
using Privito.Communication.APhyApp;
using Privito.Communication.Hif;
using Privito.Communication.Rif;
using Privito.Communication.Vcp;
using Privito.Discovering.Hif;

namespace Privito.Discovering.APhyApp
{
    public class APhyAppVcpFluentStep1<TLeaf> where TLeaf : Leaf
    {
        public APhyAppApi Api { get; }
        public HifCommandType Command { get; }
        public TLeaf Leaf { get; }

        public APhyAppVcpFluentStep1(APhyAppApi api, HifCommandType command, TLeaf leaf)
        {
            Api = api;
            Command = command;
            Leaf = leaf;
        }

        public APhyAppVcpFluentStep2<TLeaf> On(IChip target)
        {
            // Copies the chip's firmware onto the leaf before anything is sent; only the chip's
            // address goes to step two.
            Leaf.Firmware = target.Firmware;
            return new APhyAppVcpFluentStep2<TLeaf>(this, target.Address);
        }
    }
}
