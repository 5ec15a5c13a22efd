/*
 * Reads the chip-interfaces bitmap HDCD entity, one word at the default size, and reports per
 * interface whether its adaptor type is set. Each property decodes the bitmap again from Data, so
 * Data must be filled by a run first.
 */
using Privito.Abstractions;
using Privito.Common.Bytes;

namespace Privito.Discovering.Hif1
{
    public class ChipInterfacesHdcdTransaction : ReadHdcdTransaction
    {
        public ChipInterfacesHdcdTransaction()
            : base(HdcdEntityId.ChipInterfacesBitmap)
        {
        }

        public bool EthernetEnabled => IsEnabled(TAdaptorType.ETHERNET);

        public bool UartEnabled => IsEnabled(TAdaptorType.UART);

        public bool IrRxEnabled => IsEnabled(TAdaptorType.IRRX);

        public bool IrTxEnabled => IsEnabled(TAdaptorType.IRTX);

        private bool IsEnabled(TAdaptorType type)
        {
            var bitmap = Data.ToUInt32();
            var spec1Flags = new Spec1FeaturesBitmap(bitmap);
            return spec1Flags.ContainsType(type);
        }
    }
}
