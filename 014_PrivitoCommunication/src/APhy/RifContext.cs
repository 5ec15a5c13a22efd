/*
 * Sequential parser context holding two inline 4096-byte arrays, positions into the raw buffer,
 * the state and current message type, payload size, a callback and three native pointers. The
 * delegate field marshals as a native function pointer, so the delegate must stay reachable while
 * native code may call it.
 */
using System.Runtime.InteropServices;

namespace Privito.Communication.APhy;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct RifContext
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
    public byte[] rawBuffer;
    public ulong rawBufConsumePos;
    public ulong rawBufAppendPos;
    public RifStateEnum fsmState;
    public RifMsgTypeEnum fsmCurrentMsgType;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
    public byte[] payload;
    public ulong payloadSize;
    public FwLogHandlerFunc logHandler;
    public nint pFile; // FILE*
    public nint pTotalCount; // uint32_t*
    public nint pTotalSize; // uint32_t*
}
