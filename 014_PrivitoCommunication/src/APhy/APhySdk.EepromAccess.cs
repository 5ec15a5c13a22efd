/*
 * Forwards a streaming EEPROM access API keyed by an IntPtr. By name, reads pair startRead,
 * contRead and stopRead, and writes pair startWrite, contWrite and stopWrite, with
 * acknowledgePolling alongside. Every step reports through a ref CyletraReturnEnum status, and
 * none of them log.
 */
using System;
using System.Runtime.CompilerServices;
using Privito.Communication.APhy;
using static Privito.Communication.APhy.libvalens_aphy;

namespace Privito.Communication.APhy
{
    public static partial class APhySdk
    {
				public static void startRead(IntPtr pSelf, uint address, ref CyletraReturnEnum status) {
						libvalens_aphy.startRead(pSelf, address, ref status);
				}




				/// <summary>
				/// dataBuff is the first byte of a buffer passed by ref, with length bytes after
				/// it. The uint result comes straight from native code.
				/// </summary>
				public static uint contRead(IntPtr pSelf, ref byte dataBuff, uint length, ref CyletraReturnEnum status) {
						var __result__ = libvalens_aphy.contRead(pSelf, ref dataBuff, length, ref status);
						return (__result__);
				}




				public static void stopRead(IntPtr pSelf, ref CyletraReturnEnum status) {
						libvalens_aphy.stopRead(pSelf, ref status);
				}




				public static void startWrite(IntPtr pSelf, uint address, ref CyletraReturnEnum status) {
						libvalens_aphy.startWrite(pSelf, address, ref status);
				}




				/// <summary>
				/// This has no return value; the outcome is only in status, so check that after the
				/// call.
				/// </summary>
				public static void acknowledgePolling(IntPtr pSelf, ref CyletraReturnEnum status) {
						libvalens_aphy.acknowledgePolling(pSelf, ref status);
				}




				public static uint contWrite(IntPtr pSelf, ref byte dataBuff, uint length, ref CyletraReturnEnum status) {
						var __result__ = libvalens_aphy.contWrite(pSelf, ref dataBuff, length, ref status);
						return (__result__);
				}




				public static void stopWrite(IntPtr pSelf, ref CyletraReturnEnum status) {
						libvalens_aphy.stopWrite(pSelf, ref status);
				}




				}
}
