/*
 * Sends a HIF leaf request to a chip by wrapping it in several protocol layers, then unwraps the
 * reply the same way. ExecuteInternal builds a HIF request from the step-one command and leaf, and
 * puts it in a VCP frame from the local VCP address. That frame goes into a simple-VCP RIF
 * message, which is serialized, aligned and sent as a FwProgNextCommand. The method then waits for
 * a FifoEvent and parses its payload back through RIF, VCP and HIF. The returned leaf data is
 * stored on the leaf, which Execute returns.
 */
using System;
using System.Linq;
using Privito.Common.Bytes;
using Privito.Communication;
using Privito.Communication.APhyApp;
using Privito.Communication.Hif;
using Privito.Communication.Rif;
using Privito.Communication.Vcp;
using Privito.Discovering.Hif;

namespace Privito.Discovering.APhyApp
{
    public class APhyAppVcpFluentStep2<TLeaf> where TLeaf : Leaf
    {
        public APhyAppVcpFluentStep1<TLeaf> LeafStep { get; }
        public NetworkAddress Target { get; }
        public APhyAppApi Api => LeafStep.Api;
        public HifCommandType Command => LeafStep.Command;
        public TLeaf Leaf => LeafStep.Leaf;

        public APhyAppVcpFluentStep2(APhyAppVcpFluentStep1<TLeaf> leafStep, NetworkAddress target)
        {
            LeafStep = leafStep;
            Target = target;
        }

        public TLeaf Execute()
        {
            ExecuteInternal();
            return Leaf;
        }

        public TResult Execute<TResult>(Func<TLeaf, TResult> converter)
        {
            ExecuteInternal();
            return converter(Leaf);
        }

        private void ExecuteInternal()
        {
            var hifPacket = HifPacket.CreateRequest(Command, (uint)Leaf.Address, Leaf.Size, Leaf.Parameter, Leaf.Data);
            var vcpFrame = new VcpFrame(VcpNetworkAddress.Local.VcpAddress, hifPacket);
            var rifMessage = new RifMessage(RifMessageType.SIMPLEVCPMESSAGE, vcpFrame.Bytes);
            var serializedRifMessage = ByteConverter.Align32(RifSerializer.Serialize(rifMessage, true));
            var rifCommand = new FwProgNextCommand(serializedRifMessage);
            var fifoEvent = Api.RunCommandAndWaitEvent<FifoEvent>(Target, rifCommand, CommunicationOptions.APhyAppResponseTimeout);
            // A FIFO payload that does not parse as a RIF message throws instead of being ignored.
            if (!RifMessage.TryParse(fifoEvent.Data.ToArray(), out var fifoRifMessage))
            {
                throw new Exception("FIFO event payload is not valid RIF message.");
            }
            var fifoVcpFrame = new VcpFrame(fifoRifMessage.Payload);
            // Return codes are checked at both the VCP header and the HIF packet layer. A negative
            // code at either layer throws and leaves Leaf.Data unchanged.
            fifoVcpFrame.Header.ThrowIfRetCodeIsNegative();
            var fifoHifPacket = new HifPacket(fifoVcpFrame.Payload.Bytes);
            fifoHifPacket.ThrowIfRetCodeIsNegative();
            Leaf.Data = fifoHifPacket.LeafData;
        }
    }
}
