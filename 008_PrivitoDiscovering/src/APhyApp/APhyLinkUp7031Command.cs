/*
 * Builds the 7031 link-up command. Its parameter is the port byte followed by the bytes
 * ByteConverter produces for rtdValue. The port constructor chains to the parameterless one and
 * then calls Init.
 */
using System.Collections.Generic;
using Privito.Common.Bytes;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class APhyLinkUp7031Command : APhyAppCommand
    {
        #region Constructors

        public APhyLinkUp7031Command()
            : base(HostCmdEnum.HOST_CMD_APHY_LINK_UP_7031, 0) { }

        public APhyLinkUp7031Command(APhyPortEnum port,uint rtdValue)
            : this() => Init(port, rtdValue);

        #endregion

        #region Public methods

        public void Init(APhyPortEnum port, uint rtdValue)
        {
            var data = new List<byte>() { (byte)port };
            data.AddRange(ByteConverter.GetBytes(rtdValue));
            Parameter = data.ToArray();
        }

        #endregion
    }
}
