/*
 * Reads MSE window values into four channels, taking 8 bytes for Rx and 16 for every other family.
 */
using Privito.Abstractions;
using Privito.Leaves;
using Privito.Common.Bytes;

namespace Privito.Discovering.Hif
{
    public class MseWindowLeaf : Leaf
    {
        public MseWindowLeaf()
            : base(LeafAddresses.MseWindow)
        {
        }

        protected override ushort DefaultSize => (ushort)(Firmware?.Family == ChipFamily.Rx ? 8 : 16);

        public Channels<int> MseWindow
        {
            get
            {
                // Missing firmware falls back to SwitchFabricGen1 and the 16-byte layout, where
                // offsets 0, 4, 8 and 12 map to the channels in order.
                switch (Firmware?.Family ?? ChipFamily.SwitchFabricGen1)
                {
                    case ChipFamily.Rx:
                        // Rx fills only the first two channels.
                        return new Channels<int>(ByteConverter.ToInt32(Data, 0), ByteConverter.ToInt32(Data, 4), 0, 0);
                    default:
                        return new Channels<int>(
                            ByteConverter.ToInt32(Data, 0),
                            ByteConverter.ToInt32(Data, 4),
                            ByteConverter.ToInt32(Data, 8),
                            ByteConverter.ToInt32(Data, 12)
                        );
                }
            }
        }
    }
}
