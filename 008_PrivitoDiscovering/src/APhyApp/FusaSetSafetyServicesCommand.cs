/*
 * Builds a FuSa set-configuration request that turns a set of services on or off; with the
 * parameterless constructor, Init must supply both values.
 */
using Privito.Common.Bytes;
using Privito.Communication.APhy;
using System;
using System.Collections.Generic;

namespace Privito.Discovering.APhyApp
{
    public class FusaSetSafetyServicesCommand : APhyAppCommand
    {
        public FusaSetSafetyServicesCommand() : base(HostCmdEnum.HOST_CMD_FUSA_SET_CONF)
        {
        }

        public FusaSetSafetyServicesCommand(int services, bool enabled) : base(HostCmdEnum.HOST_CMD_FUSA_SET_CONF)
        {
            Init(services, enabled);
        }

        public void Init(int services, bool enabled)
        {
            List<byte> paramList = new List<byte>();
            paramList.AddRange(ByteConverter.GetBytes(services));
            // The flag comes after the services value as a single byte, 1 for enabled and 0 for
            // disabled.
            paramList.Add(Convert.ToByte(enabled));
            
            Parameter = paramList.ToArray();
        }
    }
}
