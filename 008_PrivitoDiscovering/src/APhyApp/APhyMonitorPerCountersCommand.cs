/*
 * Reads a port's PER counters. The base constructor reserves 24 reply bytes, and Counters decodes
 * them as three consecutive 64-bit values.
 */
using Privito.Common.Bytes;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class APhyMonitorPerCountersCommand : APhyAppCommand
    {
        #region Constructors

        public APhyMonitorPerCountersCommand()
            : base(HostCmdEnum.HOST_CMD_APHY_MONITOR_PER_COUNTERS, 24) { }

        public APhyMonitorPerCountersCommand(APhyPortEnum port)
            : base(HostCmdEnum.HOST_CMD_APHY_MONITOR_PER_COUNTERS, 24) => Init(port);

        #endregion

        public APhyRxCounters Counters
        {
            get
            {
                CheckIsValid();
                var info = new APhyRxCounters();
                // The reader advances on each call, so the three reads must stay in this order:
                // bytes 0-7 go to nrmlAccumGoodDelivered, 8-15 to accumGoodOrigDelivered and 16-23
                // to accumTotalDelivered.
                var reader = new ByteReader(Data);
                info.nrmlAccumGoodDelivered = reader.ReadUInt64();
                info.accumGoodOrigDelivered = reader.ReadUInt64();
                info.accumTotalDelivered = reader.ReadUInt64();
                return info;
            }
        }

        #region Public methods

        public void Init(APhyPortEnum port) => Parameter = new byte[] { (byte)port };

        #endregion
    }
}
