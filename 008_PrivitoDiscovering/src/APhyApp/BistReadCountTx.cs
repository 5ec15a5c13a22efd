/*
 * Reads a port's transmitted BIST packet count. Init sends the port id byte, the base constructor
 * reserves four reply bytes, and TxPacketCount decodes them as one 32-bit value.
 */
using Privito.Common.Bytes;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class BistReadCountTx : APhyAppCommand
    {
        #region Constructors

        public BistReadCountTx()
            : base(HostCmdEnum.HOST_CMD_BIST_READ_COUNT_TX, 4) {}

        public BistReadCountTx(byte portId)
            : base(HostCmdEnum.HOST_CMD_BIST_READ_COUNT_TX, 4) => Init(portId);

        #endregion

        #region Public methods

        public void Init(byte portId) => Parameter = new[] { portId };

        public uint TxPacketCount
        {
            get
            {
                CheckIsValid();
                return ByteConverter.ToUInt32(Data);
            }
        }
        
        #endregion
    }
}
