/*
 * Set and get commands for SPI CS negation. Set sends one byte via Convert.ToByte, 1 for true and
 * 0 for false, and defaults to false. Get expects one Data byte and treats any nonzero value as
 * enabled.
 */
using System;

namespace Privito.Discovering.APhyApp
{
    public class SpiSetCsNegationCommand : APhyAppCommand
    {
        public SpiSetCsNegationCommand() : this(false)
        {
        }

        public SpiSetCsNegationCommand(bool enabled) : base(Communication.APhy.HostCmdEnum.APhySpiSetCsNegationEnabled, 0)
        {
            Init(enabled);
        }

        public void Init(bool enabled)
        {
            Parameter = new byte[] { Convert.ToByte(enabled) };
        }
    }

    public class SpiGetCsNegationCommand : APhyAppCommand
    {
        public SpiGetCsNegationCommand() : base(Communication.APhy.HostCmdEnum.APhySpiGetCsNegationEnabled, 1)
        {
        }

        public bool IsNegationEnabled
        {
            get
            {
                CheckIsValid();
                return Data[0] != 0;
            }
        }
    }
}
