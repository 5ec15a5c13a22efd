/*
 * Exposes bit 0 of a software interrupt source register as a wait-for-host flag.
 */
using System;
using Privito.Regs;

namespace Privito.Discovering
{
    [Regs.RegDefinition(0x90004004)]
    internal class SwIntSrc1Reg : Reg
    {
        [Regs.RegFieldDefinition(0, 1)]
        public bool IsWaitForHost => Convert.ToBoolean(FieldValue("IsWaitForHost"));
    }
}
