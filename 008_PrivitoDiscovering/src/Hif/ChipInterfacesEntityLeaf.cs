/*
 * Reads the chip-interfaces entity. The transaction first sets an EntityIdLeaf that selects the
 * entity, then gets a ChipInterfacesEntityLeaf whose data holds a feature bitmap. Each of the
 * transaction's four flags passes through to that leaf, which decodes the bitmap again on every
 * call.
 */
using System.Linq;
using Privito.Communication;
using Privito.Leaves;
using Privito.Abstractions;

namespace Privito.Discovering.Hif
{
    public class ChipInterfacesEntityTransaction : LeafTransaction
    {
        public ChipInterfacesEntityTransaction()
        {
            Set(new EntityIdLeaf(HdcdEntityId.ChipInterfaces));
            Get<ChipInterfacesEntityLeaf>();
        }

        /// <summary>
        /// Single throws unless exactly one ChipInterfacesEntityLeaf is among the transaction's
        /// leaves.
        /// </summary>
        private ChipInterfacesEntityLeaf Info => Leaves.OfType<ChipInterfacesEntityLeaf>().Single();

        public bool EthernetEnabled => Info.EthernetEnabled;

        public bool UartEnabled => Info.UartEnabled;

        public bool IrRxEnabled => Info.IrRxEnabled;

        public bool IrTxEnabled => Info.IrTxEnabled;
    }

    public class ChipInterfacesEntityLeaf : Leaf
    {
        public ChipInterfacesEntityLeaf()
            : base(LeafAddresses.EntityData, 255)
        {
        }

        public bool EthernetEnabled => IsEnabled(TAdaptorType.Ethernet);

        public bool UartEnabled => IsEnabled(TAdaptorType.Uart);

        public bool IrRxEnabled => IsEnabled(TAdaptorType.IrRx);

        public bool IrTxEnabled => IsEnabled(TAdaptorType.IrTx);

        private bool IsEnabled(TAdaptorType type)
        {
            // Data is reread as a 32-bit value on every call, so each flag reflects whatever Data
            // holds at that moment.
            var value = Privito.Common.Bytes.ByteConverter.ToUInt32(Data);
            var bitmap = new Spec1FeaturesBitmap(value);
            return bitmap.ContainsType(type);
        }
    }
}
