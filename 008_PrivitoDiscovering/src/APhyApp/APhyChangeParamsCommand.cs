/*
 * Builds the change-params command, which carries a port, a configuration parameter id and a
 * 64-bit value.
 */
using System.Collections.Generic;
using Privito.Common.Bytes;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class APhyChangeParamsCommand : APhyAppCommand
    {
        #region Constructors

        public APhyChangeParamsCommand()
            : base(HostCmdEnum.HOST_CMD_APHY_CHANGE_PARAMS, 0) { }

        public APhyChangeParamsCommand(APhyPortEnum port, APhyConfigParamEnum param, ulong value)
            : base(HostCmdEnum.HOST_CMD_APHY_CHANGE_PARAMS, 0) => Init(port, param, value);

        #endregion

        #region Public methods

        public void Init(APhyPortEnum port, APhyConfigParamEnum param, ulong value)
        {
            // The port and the parameter id each take one byte, so the bytes of the value always
            // start at offset 2 of the parameter.
            var data = new List<byte> { (byte)port, (byte)param };
            data.AddRange(ByteConverter.GetBytes(value));
            Parameter = data.ToArray();
        }

        #endregion
    }
}
