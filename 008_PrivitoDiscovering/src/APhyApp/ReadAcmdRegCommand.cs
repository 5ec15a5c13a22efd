/*
 * Builds a read of one or more ACMD registers starting at an address, and sizes the reply to fit
 * them.
 */
using System;
using Privito.Abstractions;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class ReadAcmdRegCommand : AcmdRegCommand
    {
        public ReadAcmdRegCommand()
            : base(HostCmdEnum.READ_ACMD_REG) { }

        public ReadAcmdRegCommand(UInt16 address)
            : base(HostCmdEnum.READ_ACMD_REG)
            => Init(address);

        public ReadAcmdRegCommand(UInt16 address, UInt16 count)
            : base(HostCmdEnum.READ_ACMD_REG)
            => Init(address, count);

        protected override bool IsDynamicSize => true;

        protected override UInt16 DefaultSize => 0x1000;

        public void Init(UInt16 address) => Init(address, 1);

        public void Init(UInt16 address, UInt16 count)
        {
            // The reply size is the 8-byte count-and-address header plus 4 bytes per register, so
            // 3 registers give 20. The result is cut to 16 bits, so counts above 16381 wrap.
            Size = (UInt16)(8 + count * 4);
            Parameter = SerializeReadData(address, count);
        }
    }
}
