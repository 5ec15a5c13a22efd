/*
 * Builds a single ACMD register write. Init serializes a count of 1, the address widened to 32
 * bits, and the value.
 */
using System;
using Privito.Abstractions;
using Privito.Communication.APhy;

namespace Privito.Discovering.APhyApp
{
    public class WriteAcmdRegCommand : AcmdRegCommand
    {
        public WriteAcmdRegCommand()
            : base(HostCmdEnum.WRITE_ACMD_REG, 0) { }

        public void Init(UInt16 address, UInt32 value) => Parameter = SerializeWriteData(address, value);
    }
}
