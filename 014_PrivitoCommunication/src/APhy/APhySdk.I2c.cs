/*
 * Wraps the native I2C adapter API: global adapter setup and teardown, listing available adapters,
 * opening an adapter by device name and baud rate, and raw or register-level transfers to a slave
 * address. An adapter is an IntPtr handle from i2c_get_or_create_adapter, which also reports a
 * NativeStatusEnum through a ref argument, and each transfer call takes that handle. The
 * lifecycle, baud-rate read and transfer calls log a request and a response when
 * APhySdkFunctionsLoggingEnabled is set. Global setup, baud-rate setting and adapter listing do
 * not log. These logs pass the adapter handle itself, with no address lookup.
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
				/// Returns the native status unlogged; ValidateStatusCode turns any result other
				/// than ACMP_STATUS_OK into an exception.
				/// </summary>
				public static NativeStatusEnum i2c_init_adapters()

		{
						var __result__ = libvalens_aphy.i2c_init_adapters();
						return (__result__);
				}










				/// <summary>
				/// This is the global counterpart of i2c_init_adapters. It is also unlogged, unlike
				/// i2c_destroy_adapter for a single handle.
				/// </summary>
				public static NativeStatusEnum i2c_destroy_adapters()

		{
						var __result__ = libvalens_aphy.i2c_destroy_adapters();
						return (__result__);
				}





				/// <summary>
				/// The rate is a ushort in kHz, going by the parameter name. Read it back with
				/// i2c_get_baudrate.
				/// </summary>
				public static NativeStatusEnum i2c_set_baudrate(IntPtr pAdapter, ushort i2cBaudrateKHz) {
						var __result__ = libvalens_aphy.i2c_set_baudrate(pAdapter, i2cBaudrateKHz);
						return (__result__);
				}




				/// <summary>
				/// The ref value flows into the request log as the caller passed it, and into the
				/// response log as native code left it.
				/// </summary>
				public static NativeStatusEnum i2c_get_baudrate(IntPtr pAdapter, ref ushort pI2cBaudrateKHz) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.i2c_get_baudrate.CreateRequestLogMessageStatic( pAdapter, ref pI2cBaudrateKHz);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.i2c_get_baudrate(pAdapter, ref pI2cBaudrateKHz);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.i2c_get_baudrate.CreateResponseLogMessageStatic(__result__, pAdapter, ref pI2cBaudrateKHz);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}




				/// <summary>
				/// The handle is returned and the status is written to pStatus. Pass pStatus to
				/// ValidateStatusCode to throw on anything but ACMP_STATUS_OK.
				/// </summary>
				public static IntPtr i2c_get_or_create_adapter(string devName, ushort i2cBaudrateKHz, ref NativeStatusEnum pStatus) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.i2c_get_or_create_adapter.CreateRequestLogMessageStatic(devName, i2cBaudrateKHz, ref pStatus);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.i2c_get_or_create_adapter(devName, i2cBaudrateKHz, ref pStatus);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.i2c_get_or_create_adapter.CreateResponseLogMessageStatic(__result__, devName, i2cBaudrateKHz, ref pStatus);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}

				/// <summary>
				/// Unlike the ACMP destroy wrapper, this one returns a NativeStatusEnum, and its
				/// logs take the handle directly.
				/// </summary>
				public static NativeStatusEnum i2c_destroy_adapter(IntPtr handle) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.i2c_destroy_adapter.CreateRequestLogMessageStatic(handle);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.i2c_destroy_adapter(handle);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.i2c_destroy_adapter.CreateResponseLogMessageStatic(__result__, handle);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}

				/// <summary>
				/// Sends msgLen bytes of pBytesArray to the slave at addr. msgLen is a ushort, so
				/// one call sends at most 65535 bytes.
				/// </summary>
				public static NativeStatusEnum i2c_adapter_write(IntPtr pAdapter, byte addr, [In] byte[] pBytesArray, ushort msgLen) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.i2c_adapter_write.CreateRequestLogMessageStatic(pAdapter, addr, pBytesArray, msgLen);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.i2c_adapter_write(pAdapter, addr, pBytesArray, msgLen);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.i2c_adapter_write.CreateResponseLogMessageStatic(__result__, pAdapter, addr, pBytesArray, msgLen);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}

				/// <summary>
				/// [In, Out] lets native code fill pReadBytesArray. The response log is built after
				/// the call, so it shows what was read.
				/// </summary>
				public static NativeStatusEnum i2c_adapter_read(IntPtr pAdapter, byte addr, [In, Out] byte[] pReadBytesArray, ushort readDataLen) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.i2c_adapter_read.CreateRequestLogMessageStatic(pAdapter, addr, pReadBytesArray, readDataLen);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.i2c_adapter_read(pAdapter, addr, pReadBytesArray, readDataLen);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.i2c_adapter_read.CreateResponseLogMessageStatic(__result__, pAdapter, addr, pReadBytesArray, readDataLen);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}

				/// <summary>
				/// This takes separate ushort lengths for the outgoing and incoming arrays. Each
				/// length should stay within its own array's size.
				/// </summary>
				public static NativeStatusEnum i2c_adapter_write_read(IntPtr pAdapter, byte addr, [In] byte[] pBytesToWriteArray, ushort bytesToWriteLen, [In, Out] byte[] pReadBytesArray, ushort readDataLen) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.i2c_adapter_write_read.CreateRequestLogMessageStatic(pAdapter, addr, pBytesToWriteArray, bytesToWriteLen, pReadBytesArray, readDataLen);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.i2c_adapter_write_read(pAdapter, addr, pBytesToWriteArray, bytesToWriteLen, pReadBytesArray, readDataLen);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.i2c_adapter_write_read.CreateResponseLogMessageStatic(__result__, pAdapter, addr, pBytesToWriteArray, bytesToWriteLen, pReadBytesArray, readDataLen);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}

				/// <summary>
				/// This has the same arguments and logging as i2c_adapter_write_read but calls a
				/// separate native function. How the two differ is decided in native code.
				/// </summary>
				public static NativeStatusEnum i2c_adapter_write_read_err_is_possible(IntPtr pAdapter, byte addr, [In] byte[] pBytesToWriteArray, ushort bytesToWriteLen, [In, Out] byte[] pReadBytesArray, ushort readDataLen) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.i2c_adapter_write_read_err_is_possible.CreateRequestLogMessageStatic(pAdapter, addr, pBytesToWriteArray, bytesToWriteLen, pReadBytesArray, readDataLen);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.i2c_adapter_write_read_err_is_possible(pAdapter, addr, pBytesToWriteArray, bytesToWriteLen, pReadBytesArray, readDataLen);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.i2c_adapter_write_read_err_is_possible.CreateResponseLogMessageStatic(__result__, pAdapter, addr, pBytesToWriteArray, bytesToWriteLen, pReadBytesArray, readDataLen);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}








				/// <summary>
				/// maxAdaptersCount tells native code the capacity of pAdaptersArray, so it should
				/// not exceed the array length. The number found comes back through pAdaptersCount.
				/// </summary>
				public static NativeStatusEnum i2c_get_available_adapters_info([In, Out] I2cAdapterInfo[] pAdaptersArray, uint maxAdaptersCount, ref uint pAdaptersCount) {
						var __result__ = libvalens_aphy.i2c_get_available_adapters_info(pAdaptersArray, maxAdaptersCount, ref pAdaptersCount);
						return (__result__);
				}




				/// <summary>
				/// regAddrSize and regValueSize are passed once and apply to the whole batch of
				/// countOfRegs I2cRegInfo entries.
				/// </summary>
				public static NativeStatusEnum i2c_adapter_write_regs(IntPtr pAdapter, byte slaveAddr, byte regAddrSize, byte regValueSize, [In] I2cRegInfo[] pRegsArray, uint countOfRegs) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.i2c_adapter_write_regs.CreateRequestLogMessageStatic(pAdapter, slaveAddr, regAddrSize, regValueSize, pRegsArray, countOfRegs);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.i2c_adapter_write_regs(pAdapter, slaveAddr, regAddrSize, regValueSize, pRegsArray, countOfRegs);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.i2c_adapter_write_regs.CreateResponseLogMessageStatic(__result__, pAdapter, slaveAddr, regAddrSize, regValueSize, pRegsArray, countOfRegs);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}

				/// <summary>
				/// [In, Out] lets native code write the read values back into pRegsArray. The
				/// response log is built after the call, so it shows them.
				/// </summary>
				public static NativeStatusEnum i2c_adapter_read_regs(IntPtr pAdapter, byte slaveAddr, byte regAddrSize, byte regValueSize, [In, Out] I2cRegInfo[] pRegsArray, uint countOfRegs) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.i2c_adapter_read_regs.CreateRequestLogMessageStatic(pAdapter, slaveAddr, regAddrSize, regValueSize, pRegsArray, countOfRegs);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.i2c_adapter_read_regs(pAdapter, slaveAddr, regAddrSize, regValueSize, pRegsArray, countOfRegs);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.i2c_adapter_read_regs.CreateResponseLogMessageStatic(__result__, pAdapter, slaveAddr, regAddrSize, regValueSize, pRegsArray, countOfRegs);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}

		}
}
