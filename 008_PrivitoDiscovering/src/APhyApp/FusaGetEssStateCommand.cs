/*
 * Reads whether ESS is enabled from the first byte of the response.
 */
using Privito.Communication.APhy;
using System;

namespace Privito.Discovering.APhyApp
{
    public class FusaGetEssStateCommand : APhyAppCommand
    {
        public FusaGetEssStateCommand() : base(HostCmdEnum.HOST_CMD_FUSA_ESS_GET_STATUS, 1)
        {
        }

        public bool IsEnabled
        {
            get
            {
                CheckIsValid();
                // Any nonzero byte counts as enabled and only 0 counts as disabled.
                return Convert.ToBoolean(Data[0]);
            }
        }
    }
}
