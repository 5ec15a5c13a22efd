using Privito.Regs.Hif;
using Privito.Common.Bytes;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    /// <summary>
    /// Reads 8 bytes: the received count is a 32-bit value at offset 0, and the error count is
    /// another at offset 4.
    /// </summary>
    public class TotalDeliveredPacketLeaf : Leaf
    {
        public TotalDeliveredPacketLeaf() : base(LeafAddresses.TotalDeliveredPacket, 8) { }

        /// <summary>
        /// Number of packets received in total (inclue ParityError, FramingError where target and payload match) at AB-Net through A-Port
        /// </summary>
        public uint ReceivedPacketsCount
        {
            get
            {
                CheckIsValid();
                return ByteConverter.ToUInt32(Data);
            }
        }

        /// <summary>
        /// Number of transmission error packets received in total (e.g., ParityError, FramingError where target and payload match) at AB-Net through A-Port
        /// </summary>
        public uint ErrorPacketsCount
        {
            get
            {
                CheckIsValid();
                return ByteConverter.ToUInt32(Data, 4);
            }
        }
    }
}
