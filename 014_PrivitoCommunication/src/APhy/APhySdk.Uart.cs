/*
 * Wraps native UART access. uart_create returns a Uart struct by value plus a status through
 * pStatus, and uart_destroy and the register calls take that struct by ref. Keep the struct in one
 * variable and pass it by ref each time, so that changes native code makes reach later calls.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Privito.Communication.APhy;
using static Privito.Communication.APhy.libvalens_aphy;

namespace Privito.Communication.APhy
{
    public static partial class APhySdk
    {
				public static Uart uart_create(string devName, uint rate, ref NativeStatusEnum pStatus) {
						var __result__ = libvalens_aphy.uart_create(devName, rate, ref pStatus);
						return (__result__);
				}




				public static NativeStatusEnum uart_destroy([In, Out] ref Uart pUart) {
						var __result__ = libvalens_aphy.uart_destroy(ref pUart);
						return (__result__);
				}





				public static NativeStatusEnum uart_write_reg([In, Out] ref Uart pUart, uint address, uint data) {
						var __result__ = libvalens_aphy.uart_write_reg(ref pUart, address, data);
						return (__result__);
				}




				/// <summary>
				/// The register value comes back through pData, and the status is returned
				/// separately.
				/// </summary>
				public static NativeStatusEnum uart_read_reg([In, Out] ref Uart pUart, uint address, ref uint pData) {
						var __result__ = libvalens_aphy.uart_read_reg(ref pUart, address, ref pData);
						return (__result__);
				}




				}
}
