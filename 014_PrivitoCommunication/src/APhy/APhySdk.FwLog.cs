/*
 * Forwards firmware-log helpers: timestamp serialization to and from bytes, prefixing a payload
 * with a timestamp, and a stream save handler. The int results are status codes that suit the int
 * overload of ValidateStatusCode, which throws on anything but zero.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Privito.Communication.APhy;
using static Privito.Communication.APhy.libvalens_aphy;

namespace Privito.Communication.APhy
{
    public static partial class APhySdk
    {
				public static int fwlog_timestamp_deserialize(ref ulong timestampUs, ref byte bytes, uint size) {
						var __result__ = libvalens_aphy.fwlog_timestamp_deserialize(ref timestampUs, ref bytes, size);
						return (__result__);
				}




				/// <summary>
				/// size gives the room in the bytes buffer that starts at the ref first byte.
				/// actualSize receives the byte count native code reports.
				/// </summary>
				public static int fwlog_timestamp_serialize(ref byte bytes, uint size, ulong timestampUs, ref uint actualSize) {
						var __result__ = libvalens_aphy.fwlog_timestamp_serialize(ref bytes, size, timestampUs, ref actualSize);
						return (__result__);
				}




				/// <summary>
				/// This copies payloadSize bytes from the ref first byte into pOut, whose room is
				/// outSize. pActualOutSize returns the resulting length.
				/// </summary>
				public static int fwlog_add_timestamp(ref byte pPayload, uint payloadSize, [In, Out] byte[] pOut, uint outSize, ref uint pActualOutSize) {
						var __result__ = libvalens_aphy.fwlog_add_timestamp(ref pPayload, payloadSize, pOut, outSize, ref pActualOutSize);
						return (__result__);
				}








				/// <summary>
				/// pFile, pTotalCount and pTotalSize are ref. Reusing the same variables across
				/// calls lets the totals native code keeps in them carry over.
				/// </summary>
				public static void fwlog_stream_save_handler(RifMsgTypeEnum type, [In] byte[] pLogPayload, uint logPayloadSize, ref int pFile, ref uint pTotalCount, ref uint pTotalSize) {
						libvalens_aphy.fwlog_stream_save_handler(type, pLogPayload, logPayloadSize, ref pFile, ref pTotalCount, ref pTotalSize);
				}







				}
}
