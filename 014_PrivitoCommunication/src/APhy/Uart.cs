/*
 * Sequential pair: an int mutex field, then a native adapter pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Privito.Communication.APhy;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct Uart
{
    public int mutex;
    public IntPtr pAdapter; // struct i2c_adapter*
}
