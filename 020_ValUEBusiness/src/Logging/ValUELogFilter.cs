/*
 * Filters log events in two stages. The first is the inherited level match, and a message it
 * rejects is rejected here too. Level-accepted messages are then dropped in two cases: discovery
 * messages while discovery logging is turned off in settings, and VCP messages whose HIF payload
 * targets the RnD permission leaf when the edition is not RnD. Everything else passes.
 */
using System;
using Privito.Common.Logging;
using Tools.Log4Net;
using Privito.Communication.Hif;
using Privito.Communication.Vcp;
using Privito.Discovering;
using Privito.Discovering.Hif;
using ValUE.Common;
using ValUE.Common.Settings;

namespace ValUE.Business.Logging
{
    public class ValUELogFilter : LevelsMatchFilter
    {
        public ValUELogFilter(LogLevels levels) : base(levels)
        {
        }

        public override bool Accept(LogLevels level, object message, Exception exception)
        {
            var accepted = base.Accept(level, message, exception);
            if (!accepted)
            {
                return accepted;
            }

            if (message is DiscoveryLogMessage && !ValUESettings.DiscoveryLogging)
            {
                return false;
            }

            // A VCP message with a null payload cannot be parsed as a HIF packet, so it skips this
            // check and is accepted.
            if (message is VcpLogMessage vcpMessage && vcpMessage.Frame.Payload != null)
            {
                var hifPacket = new HifPacket(vcpMessage.Frame.Payload.Bytes);
                if (hifPacket.LeafAddress == (uint)LeafAddresses.RnDPermission && !ValUEEnv.Edition.IsRnD())
                {
                    return false;
                }
            }

            return true;
        }
    }
}
