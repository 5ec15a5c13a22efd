/*
 * Sequential-layout aggregate of two native handles, FIFO state and RIF context, for marshalling.
 */
using System;
using System.Runtime.InteropServices;

namespace Privito.Communication.APhy
{
    [StructLayout(LayoutKind.Sequential)]
    public struct APhyNative
    {
        public IntPtr acmpHandle;
        public IntPtr spiHandle;
        public APhyFifo fifo;
        public RifContext rif;
    }
}
