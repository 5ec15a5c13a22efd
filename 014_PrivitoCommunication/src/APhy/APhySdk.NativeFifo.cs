/*
 * Creates and drives a native FIFO channel to a device reached over both I2C and SPI.
 * aphy_native_create opens it from the two device names, the I2C addresses and both rates, and
 * returns an IntPtr handle. va70xx_native_fifo_init, va70xx_native_fifo_exchange and
 * va70xx_native_fifo_destroy take that handle, and aphy_native_destroy releases it. An exchange
 * sends a request buffer and fills a response buffer, reporting the response length by ref and the
 * outcome as a FifoExchangeCodeEnum. Every wrapper except va70xx_native_chip_fifo_init logs
 * through GetAcmpFifoAddressByHandle when logging is enabled.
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
				/// <summary>
				/// The returned handle is passed back unchecked, and it is the pHandle that the
				/// FIFO calls below expect.
				/// </summary>
				public static IntPtr aphy_native_create(string i2cDevName, byte logAddr, byte phyAddr, ushort i2cRate, string spiDevName, ushort spiRate) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.aphy_native_create.CreateRequestLogMessageStatic(i2cDevName, logAddr, phyAddr, i2cRate, spiDevName, spiRate);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.aphy_native_create(i2cDevName, logAddr, phyAddr, i2cRate, spiDevName, spiRate);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.aphy_native_create.CreateResponseLogMessageStatic(__result__, i2cDevName, logAddr, phyAddr, i2cRate, spiDevName, spiRate);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}

				/// <summary>
				/// The lookup for logging runs only with the flag on, and the response log is built
				/// from the same pointer after the native call.
				/// </summary>
				public static void aphy_native_destroy(IntPtr pHandle) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.aphy_native_destroy.CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpFifoAddressByHandle(pHandle), pHandle);
							Logs.Default.Info(msg);
						}

						libvalens_aphy.aphy_native_destroy(pHandle);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.aphy_native_destroy.CreateResponseLogMessageStatic(libvalens_aphy.GetAcmpFifoAddressByHandle(pHandle), pHandle);
							Logs.Default.Info(msg);
						}

				}





				/// <summary>
				/// This takes a pointer named pApi rather than the pHandle its siblings use.
				/// bFlushFifo chooses whether the FIFO is flushed. It is not logged.
				/// </summary>
				public static NativeStatusEnum va70xx_native_chip_fifo_init(IntPtr pApi, bool bFlushFifo) {
						var __result__ = libvalens_aphy.va70xx_native_chip_fifo_init(pApi, bFlushFifo);
						return (__result__);
				}


				/// <summary>
				/// The int result suits the int overload of ValidateStatusCode, which throws on any
				/// nonzero value.
				/// </summary>
				public static int va70xx_native_fifo_init(IntPtr pHandle) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.va70xx_native_fifo_init.CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpFifoAddressByHandle(pHandle), pHandle);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.va70xx_native_fifo_init(pHandle);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.va70xx_native_fifo_init.CreateResponseLogMessageStatic(__result__, libvalens_aphy.GetAcmpFifoAddressByHandle(pHandle), pHandle);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}

				public static void va70xx_native_fifo_destroy(IntPtr pHandle) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.va70xx_native_fifo_destroy.CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpFifoAddressByHandle(pHandle), pHandle);
							Logs.Default.Info(msg);
						}

						libvalens_aphy.va70xx_native_fifo_destroy(pHandle);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.va70xx_native_fifo_destroy.CreateResponseLogMessageStatic(libvalens_aphy.GetAcmpFifoAddressByHandle(pHandle), pHandle);
							Logs.Default.Info(msg);
						}

				}

				/// <summary>
				/// vcpResponseBufferSize tells native code how much room pVcpResponse has, and
				/// pActualVcpResponseSize receives the response length. The response log is built
				/// after the call, so it sees the filled buffer. Only FIFO_EXCHANGE_SUCCESS passes
				/// ValidateStatusCode.
				/// </summary>
				public static FifoExchangeCodeEnum va70xx_native_fifo_exchange(IntPtr pHandle, [In] byte[] pVcpRequest, uint vcpRequestSize, [In, Out] byte[] pVcpResponse, uint vcpResponseBufferSize, ref uint pActualVcpResponseSize) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.va70xx_native_fifo_exchange.CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpFifoAddressByHandle(pHandle), pHandle, pVcpRequest, vcpRequestSize, pVcpResponse, vcpResponseBufferSize, ref pActualVcpResponseSize);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.va70xx_native_fifo_exchange(pHandle, pVcpRequest, vcpRequestSize, pVcpResponse, vcpResponseBufferSize, ref pActualVcpResponseSize);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.va70xx_native_fifo_exchange.CreateResponseLogMessageStatic(__result__, libvalens_aphy.GetAcmpFifoAddressByHandle(pHandle), pHandle, pVcpRequest, vcpRequestSize, pVcpResponse, vcpResponseBufferSize, ref pActualVcpResponseSize);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}

		}
}
