/*
 * Reads which FuSa channels are enabled; the chip family set at construction or through Init
 * decides how many ports are reported.
 */
using Privito.Abstractions;
using Privito.Communication.APhy;
using System;
using System.Collections.Generic;

namespace Privito.Discovering.APhyApp
{
    public class FusaGetChannelsEnabledCommand : APhyAppCommand
    {
        /// <summary>
        /// Stays at the enum's default value when the parameterless constructor is used and Init is
        /// never called, so only the first port is reported.
        /// </summary>
        private ChipFamily _family;
        public FusaGetChannelsEnabledCommand() : base(HostCmdEnum.HOST_CMD_FUSA_CHANNEL_GET_STATUS, 4)
        {
        }

        public FusaGetChannelsEnabledCommand(ChipFamily family) : base(HostCmdEnum.HOST_CMD_FUSA_CHANNEL_GET_STATUS, 4)
        {
            _family = family;
        }

        public void Init(ChipFamily family)
        {
            _family = family;
        }

        protected override bool IsDynamicSize => true;

        public System.Collections.Generic.IEnumerable<(APhyPortEnum port, bool enable)> States
        {
            get
            {
                // States is an iterator, so this check and every Data read run on the first
                // MoveNext and not when the property is fetched.
                CheckIsValid();
                yield return (APhyPortEnum.EA_APHY_PORT, Convert.ToBoolean(Data[0]));
                // Va7000 reports four ports from bytes 0 to 3, and any other family reports only
                // EA from byte 0; for example, bytes {1, 0, 1, 1} give EA on, EB off, WA on and WB
                // on.
                if (_family == ChipFamily.Va7000)
                {
                    yield return (APhyPortEnum.EB_APHY_PORT, Convert.ToBoolean(Data[1]));
                    yield return (APhyPortEnum.WA_APHY_PORT, Convert.ToBoolean(Data[2]));
                    yield return (APhyPortEnum.WB_APHY_PORT, Convert.ToBoolean(Data[3]));
                }
            }
        }
    }
}
