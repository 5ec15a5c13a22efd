/*
 * Reads 32-bit MSE values into four channels, with payload size and byte order chosen by the chip
 * family of the firmware.
 */
using Privito.Abstractions;
using Privito.Leaves;
using Privito.Common.Bytes;

namespace Privito.Discovering.Hif
{
    public class MseLeaf : Leaf
    {
        public MseLeaf()
            : base(LeafAddresses.Mse)
        {
        }

        protected override bool IsFirmwareSpecific => true;

        /// <summary>
        /// Rx uses 8 bytes; every other family, or no firmware at all, uses 16.
        /// </summary>
        protected override ushort DefaultSize => (ushort)(Firmware?.Family == ChipFamily.Rx ? 8 : 16);

        public Channels<int> Mse
        {
            get
            {
                CheckIsValid();
                switch (Firmware?.Family ?? ChipFamily.SwitchFabricGen1)
                {
                    case ChipFamily.Tpg:
                        return new Channels<int>(
                            ByteConverter.ToInt32(Data, 0),
                            ByteConverter.ToInt32(Data, 4),
                            ByteConverter.ToInt32(Data, 8),
                            ByteConverter.ToInt32(Data, 12)
                        );
                    case ChipFamily.Rx:
                        // Rx carries only two values, so the last two channels are 0.
                        return new Channels<int>(ByteConverter.ToInt32(Data, 0), ByteConverter.ToInt32(Data, 4), 0, 0);
                    // Other families, including the SwitchFabricGen1 fallback when no firmware is
                    // set, store channels in reverse: the value at offset 12 becomes the first
                    // channel.
                    default:
                        return new Channels<int>(
                            ByteConverter.ToInt32(Data, 12),
                            ByteConverter.ToInt32(Data, 8),
                            ByteConverter.ToInt32(Data, 4),
                            ByteConverter.ToInt32(Data, 0)
                        );
                }
            }
        }
    }
}
