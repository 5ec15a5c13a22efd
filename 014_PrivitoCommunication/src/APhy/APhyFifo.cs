/*
 * Sequential-layout mirror of a native FIFO and SPI state structure, so it can be marshalled
 * inside APhyNative. The native mutex, thread and condition handles are held as plain ints, and
 * each boolean is marshalled as one byte. The response buffer is a fixed 4096-byte inline array,
 * with responseSize stored beside it.
 */
using System.Runtime.InteropServices;

namespace Privito.Communication.APhy
{
    [StructLayout(LayoutKind.Sequential)]
    public struct APhyFifo
    {
        public int mutex;
        public int thread;
        public int vcpMutex;
        public int vcpCond;

        [MarshalAs(UnmanagedType.I1)]
        public bool threadRun;

        [MarshalAs(UnmanagedType.I1)]
        public bool bIgnoreIoErrors;

        [MarshalAs(UnmanagedType.I1)]
        public bool vcpTransactionInProgress;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
        public byte[] response;

        public ulong responseSize;
        public FifoIfEnum fifoIf;
        public byte spiBus;
        public byte spiSlave;
        public uint spiBitrateKHz;
        public byte spiBpw;
        public byte spiMode;
        public byte spiLsbFirst;
        public byte spiWorkingMode;
        public SpiGpioConf spiGpioConf;
        public SpiPinmuxConf spiPinmuxConf;
        public SpiDiscreteRemConf spiDiscreteRemConf;
    }
}
