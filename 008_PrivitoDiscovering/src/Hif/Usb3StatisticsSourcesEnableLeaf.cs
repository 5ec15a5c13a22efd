/*
 * Builds the USB 3 statistics source selection. Data holds the bitmap only after Init converts the
 * 16-bit value to two bytes with ByteConverter.
 */
using Privito.Common.Bytes;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class Usb3StatisticsSourcesEnableLeaf : Leaf
    {
        public Usb3StatisticsSourcesEnableLeaf()
            : base(LeafAddresses.Usb3StatisticsSourcesEnable)
        {
        }

        public void Init(ushort bitmap)
        {
            Data = ByteConverter.GetBytes(bitmap);
        }
    }
}
