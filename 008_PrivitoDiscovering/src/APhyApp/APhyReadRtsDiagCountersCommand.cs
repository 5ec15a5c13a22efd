/*
 * Reads a port's RTS diagnostic counters. The base constructor reserves 60 bytes and the size is
 * marked dynamic. Counters runs Parse, which reads the reply as 32-bit values in a fixed order.
 */
using Privito.Common.Bytes;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class APhyReadRtsDiagCountersCommand : APhyAppCommand
    {
        #region Constructors

        public APhyReadRtsDiagCountersCommand()
            : base(HostCmdEnum.HOST_CMD_APHY_READ_RTS_DIAG_COUNTERS, 60)
        {
        }

        public APhyReadRtsDiagCountersCommand(APhyPortEnum port)
            : base(HostCmdEnum.HOST_CMD_APHY_READ_RTS_DIAG_COUNTERS, 60) => Init(port);

        #endregion

        protected override bool IsDynamicSize => true;

        #region Public methods

        public void Init(APhyPortEnum port) => Parameter = new[] { (byte)port };

        public APhyRxDiagCounters Counters
        {
            get
            {
                CheckIsValid();
                return Parse();
            }
        }

        private APhyRxDiagCounters Parse()
        {
            // Fields are filled in declaration order from one advancing reader, so reordering this
            // initializer changes which reply word each counter gets.
            var reader = new ByteReader(Data);
            var counters = new APhyRxDiagCounters
            {
                good_delivered = reader.ReadUInt32(),
                good_received = reader.ReadUInt32(),
                bad_delivered = reader.ReadUInt32(),
                bad_received = reader.ReadUInt32(),
                good_original_received = reader.ReadUInt32(),
                good_rst_received = reader.ReadUInt32(),
                bad_original_received = reader.ReadUInt32(),
                bad_rst_received = reader.ReadUInt32(),
                rts_request_sent = reader.ReadUInt32(),
                gaps = reader.ReadUInt32(),
                drops = reader.ReadUInt32(),
                rts_pid_requested = reader.ReadUInt32()
            };
            // Twelve counters take the first 48 bytes. The last three are read only when CanRead
            // reports more data, so a 48-byte reply leaves not_delivered, good_original_delivered
            // and miss_original_received unset, while a 60-byte reply (15 × 4) fills all fifteen.
            if (reader.CanRead())
            {
                counters.not_delivered = reader.ReadUInt32();
                counters.good_original_delivered = reader.ReadUInt32();
                counters.miss_original_received = reader.ReadUInt32();
            }
            return counters;
        }

        #endregion
    }
}
