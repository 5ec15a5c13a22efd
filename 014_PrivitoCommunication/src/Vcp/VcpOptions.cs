/*
 * Independent bit flags 1, 2 and 4 that combine by OR; None is zero.
 */
using System;

namespace Privito.Communication.Vcp
{
    [Flags]
    public enum VcpOptions : byte
    {
        None = 0,
        ChecksumExists = 1,
        ReservedForFw1 = 2,
        SubsystemIdExists = 4
    }
}
