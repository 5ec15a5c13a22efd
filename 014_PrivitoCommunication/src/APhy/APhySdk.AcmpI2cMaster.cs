/*
 * Forwards the native I2C master calls, each of which works on an AcmpI2cMaster struct passed by
 * ref, so native code can update the caller's copy on every call. A transfer is made of start,
 * data and stop steps. Each step reports through a ref CyletraReturnEnum status and takes a
 * timeout. FIFO flush and size queries sit alongside, and none of these wrappers log.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Privito.Communication.APhy;
using static Privito.Communication.APhy.libvalens_aphy;

namespace Privito.Communication.APhy
{
    public static partial class APhySdk
    {
				/// <summary>
				/// pSelf is passed by ref. Pass the same variable to the later calls so that any
				/// state native code stores in it carries over.
				/// </summary>
				public static void va7031_acmp_init([In, Out] ref AcmpI2cMaster pSelf, I2cAcmpBitRateEnum bitrate) {
						libvalens_aphy.va7031_acmp_init(ref pSelf, bitrate);
				}




				/// <summary>
				/// status is written through ref rather than returned. Check it with the
				/// CyletraReturnEnum overload of ValidateStatusCode, which throws unless it is
				/// CYLETRA_RET_OK.
				/// </summary>
				public static void va7031_acmp_start_write([In, Out] ref AcmpI2cMaster pSelf, byte address, ref CyletraReturnEnum status, uint timeout) {
						libvalens_aphy.va7031_acmp_start_write(ref pSelf, address, ref status, timeout);
				}




				public static void va7031_acmp_start_read([In, Out] ref AcmpI2cMaster pSelf, byte address, ref CyletraReturnEnum status, uint timeout) {
						libvalens_aphy.va7031_acmp_start_read(ref pSelf, address, ref status, timeout);
				}




				/// <summary>
				/// dataBuff is the first byte of the caller's buffer passed by ref, for example ref
				/// buffer[0], with length bytes available after it. The uint count comes back from
				/// native code unchanged.
				/// </summary>
				public static uint va7031_acmp_read_data([In, Out] ref AcmpI2cMaster pSelf, ref byte dataBuff, uint length, ref CyletraReturnEnum status, uint timeout) {
						var __result__ = libvalens_aphy.va7031_acmp_read_data(ref pSelf, ref dataBuff, length, ref status, timeout);
						return (__result__);
				}




				/// <summary>
				/// This is the write counterpart of va7031_acmp_read_data, with the same
				/// ref-first-byte buffer convention.
				/// </summary>
				public static uint va7031_acmp_write_data([In, Out] ref AcmpI2cMaster pSelf, ref byte dataBuff, uint length, ref CyletraReturnEnum status, uint timeout) {
						var __result__ = libvalens_aphy.va7031_acmp_write_data(ref pSelf, ref dataBuff, length, ref status, timeout);
						return (__result__);
				}




				public static void va7031_acmp_stop_read([In, Out] ref AcmpI2cMaster pSelf, ref CyletraReturnEnum status, uint timeout) {
						libvalens_aphy.va7031_acmp_stop_read(ref pSelf, ref status, timeout);
				}




				public static void va7031_acmp_stop_write([In, Out] ref AcmpI2cMaster pSelf, ref CyletraReturnEnum status, uint timeout) {
						libvalens_aphy.va7031_acmp_stop_write(ref pSelf, ref status, timeout);
				}




				/// <summary>
				/// The flush calls and the FIFO size queries return no status. They only act on, or
				/// read from, the struct in pSelf.
				/// </summary>
				public static void va7031_acmp_flush_rxfifo([In, Out] ref AcmpI2cMaster pSelf) {
						libvalens_aphy.va7031_acmp_flush_rxfifo(ref pSelf);
				}

				public static void va7031_acmp_flush_txfifo([In, Out] ref AcmpI2cMaster pSelf) {
						libvalens_aphy.va7031_acmp_flush_txfifo(ref pSelf);
				}

				public static uint va7031_acmp_get_txfifo_size([In, Out] ref AcmpI2cMaster pSelf) {
						var __result__ = libvalens_aphy.va7031_acmp_get_txfifo_size(ref pSelf);
						return (__result__);
				}

				public static uint va7031_acmp_get_rxfifo_size([In, Out] ref AcmpI2cMaster pSelf) {
						var __result__ = libvalens_aphy.va7031_acmp_get_rxfifo_size(ref pSelf);
						return (__result__);
				}










		}
}
