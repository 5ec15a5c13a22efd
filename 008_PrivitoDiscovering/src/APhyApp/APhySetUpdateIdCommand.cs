/*
 * Builds the set-update-id command for a port. Init puts the port first as one byte, appends the
 * bytes ByteConverter yields for the 16-bit update id, and stores the list as the parameter array.
 */
using System.Collections.Generic;
using Privito.Common.Bytes;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class APhySetUpdateIdCommand : APhyAppCommand
    {
        #region Constructors

        public APhySetUpdateIdCommand()
            : base(HostCmdEnum.HOST_CMD_APHY_SET_UPDATE_ID, 0) { }

        public APhySetUpdateIdCommand(APhyPortEnum port, ushort updateId)
            : base(HostCmdEnum.HOST_CMD_APHY_SET_UPDATE_ID, 0) => Init(port, updateId);

        #endregion

        #region Public methods

        public void Init(APhyPortEnum port, ushort updateId)
        {
            var data = new List<byte>
            {
                (byte)port
            };
            data.AddRange(ByteConverter.GetBytes(updateId));
            Parameter = data.ToArray();
        }
        #endregion
    }
}
