/*
 * Reads per-channel maximum error counts whose payload size depends on the chip family of the
 * attached firmware, then unpacks them into four channels.
 */
using System;
using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class MaxErrLeaf : Leaf
    {
        public MaxErrLeaf()
            : base(LeafAddresses.MaxErr)
        {
        }

        protected override ushort DefaultSize
        {
            get
            {
                // Without firmware the family defaults to SwitchFabricGen1, which falls to the
                // default case and gives a 4-byte size.
                var c = Firmware?.Family ?? ChipFamily.SwitchFabricGen1;
                switch (c)
                {
                    case ChipFamily.Tpg:
                        return 16;
                    case ChipFamily.Rx:
                        return 8;
                    default:
                        return 4;
                }
            }
        }

        public Channels<int?> MaxErr
        {
            get
            {
                CheckIsValid();
                switch (Size)
                {
                    case 4:
                        // The 4-byte layout holds one byte per channel in reverse order, so
                        // Data[3] becomes the first channel.
                        return new Channels<int?>(Data[3], Data[2], Data[1], Data[0]);
                    case 8:
                        // The 8-byte layout holds two 32-bit values for the first two channels;
                        // the last two channels are set to 0.
                        return new Channels<int?>(ByteConverter.ToInt32(Data, 0), ByteConverter.ToInt32(Data, 4), 0, 0);
                    case 16:
                        return new Channels<int?>(
                            ByteConverter.ToInt32(Data, 0),
                            ByteConverter.ToInt32(Data, 4),
                            ByteConverter.ToInt32(Data, 8),
                            ByteConverter.ToInt32(Data, 12)
                        );
                    default:
                        throw new InvalidOperationException(string.Format("Expected size 4 or 16. Actual: {0}.", Size));
                }
            }
        }
    }
}
