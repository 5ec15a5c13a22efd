/*
 * Forwards the native RIF message helpers: resetting and running the parser on an IntPtr,
 * serializing a typed payload into an output buffer, and the rif_is_valid_for_atomic_message check
 * on the same handle. None of them log.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Privito.Communication.APhy;
using static Privito.Communication.APhy.libvalens_aphy;

namespace Privito.Communication.APhy
{
    public static partial class APhySdk
    {
				public static void rif_reset_parser(IntPtr pRif) {
						libvalens_aphy.rif_reset_parser(pRif);
				}




				/// <summary>
				/// pPayload is the first byte of the payload, passed by ref. actualSize receives
				/// the bytes written into pOut, whose room is outSize, and addTailStub is passed
				/// through. The int status suits the int ValidateStatusCode overload.
				/// </summary>
				public static int rif_serialize(ref byte pPayload, uint payloadSize, RifMsgTypeEnum type, [In, Out] byte[] pOut, uint outSize, ref uint actualSize, bool addTailStub) {
						var __result__ = libvalens_aphy.rif_serialize(ref pPayload, payloadSize, type, pOut, outSize, ref actualSize, addTailStub);
						return (__result__);
				}










				public static void rif_run_parser(IntPtr pRif) {
						libvalens_aphy.rif_run_parser(pRif);
				}




























				/// <summary>
				/// allowDamagedRifMsg is passed straight to native code, and the bool comes back
				/// unchanged.
				/// </summary>
				public static bool rif_is_valid_for_atomic_message(IntPtr pRif, bool allowDamagedRifMsg) {
						var __result__ = libvalens_aphy.rif_is_valid_for_atomic_message(pRif, allowDamagedRifMsg);
						return (__result__);
				}








		}
}
