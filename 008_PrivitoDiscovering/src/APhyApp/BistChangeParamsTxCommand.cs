/*
 * Builds the transmit-side BIST change-param command. The parameter is the port id byte, then the
 * parameter id widened to a uint, then the value.
 */
using System.Linq;
using Privito.Common.Bytes;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class BistChangeParamsTxCommand : APhyAppCommand
    {
        #region Constructors

        public BistChangeParamsTxCommand()
            : base(HostCmdEnum.HOST_CMD_BIST_CHANGE_PARAM_TX, 0) { }

        public BistChangeParamsTxCommand(byte portId, CyletraBistParamE param, uint value)
            : base(HostCmdEnum.HOST_CMD_BIST_CHANGE_PARAM_TX, 0) => Init(portId, param, value);

        #endregion

        #region Public methods

        public void Init(byte portId, CyletraBistParamE param, uint value)
        {
            Parameter = new[] { portId };
            // This statement appends to the one-byte Parameter set just above, so the two
            // assignments must stay in this order.
            Parameter = Parameter.Concat(ByteConverter.GetBytes((uint)param)).Concat(ByteConverter.GetBytes(value)).ToArray();
        }

        #endregion
    }
}
