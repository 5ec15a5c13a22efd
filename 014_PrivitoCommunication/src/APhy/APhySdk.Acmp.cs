/*
 * Exposes the ACMP part of the native libvalens_aphy library as public static wrappers on APhySdk.
 * It covers subsystem setup and teardown, getting and destroying ACMP handles, register and FIFO
 * reads and writes, product-id queries and the response-timeout setting. A handle comes back as an
 * IntPtr from acmp_get_or_create or acmp_get_or_create_auto and is then passed to each call that
 * takes pAcmp, so it must be obtained before those calls. Calls that touch the device log a
 * request message before and a response message after the native call when
 * CommunicationOptions.APhySdkFunctionsLoggingEnabled is set; the query and parsing helpers call
 * straight through without logging.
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
				/// The libvalens_aphy prefix is required: inside APhySdk an unqualified
				/// acmp_init_subsystem binds to this method itself and would recurse, because a
				/// name found in the containing class wins over one imported with using static. The
				/// same holds for every forwarding call in these files.
				/// </summary>
				public static void acmp_init_subsystem()

		{
						libvalens_aphy.acmp_init_subsystem();
				}








				/// <summary>
				/// Counterpart of acmp_init_subsystem. It forwards with no logging and no status,
				/// so nothing here reports whether teardown worked.
				/// </summary>
				public static void acmp_destroy_subsystem()

		{
						libvalens_aphy.acmp_destroy_subsystem();
				}








				/// <summary>
				/// Returns the raw IntPtr the native call gives for devName and the logical and
				/// physical addresses. No check is made on it here, so callers test it themselves
				/// before passing it to the other wrappers.
				/// </summary>
				public static IntPtr acmp_get_or_create(string devName, byte logAddr, byte phyAddr, ushort rate, AcmpModeEnum mode) {

						// The flag is read once before and once after the native call. If it
						// changes in between, a request log can appear without its response log or
						// the reverse.
						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							// This is fully qualified because the bare name acmp_get_or_create
							// inside APhySdk means this method. The namespace-level type of the
							// same name supplies the static log-message builders.
							var msg = Privito.Communication.APhy.acmp_get_or_create.CreateRequestLogMessageStatic(devName, logAddr, phyAddr, rate, mode);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.acmp_get_or_create(devName, logAddr, phyAddr, rate, mode);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							// This is built after the call, so the message carries the returned
							// handle together with the same arguments.
							var msg = Privito.Communication.APhy.acmp_get_or_create.CreateResponseLogMessageStatic(__result__, devName, logAddr, phyAddr, rate, mode);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}

				/// <summary>
				/// This follows the same flow as acmp_get_or_create, but no AcmpModeEnum is passed
				/// to native code.
				/// </summary>
				public static IntPtr acmp_get_or_create_auto(string devName, byte logAddr, byte phyAddr, ushort rate) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.acmp_get_or_create_auto.CreateRequestLogMessageStatic(devName, logAddr, phyAddr, rate);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.acmp_get_or_create_auto(devName, logAddr, phyAddr, rate);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.acmp_get_or_create_auto.CreateResponseLogMessageStatic(__result__, devName, logAddr, phyAddr, rate);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}

				/// <summary>
				/// GetAcmpAddressByHandle is evaluated only inside the logging branches, so with
				/// logging off the handle goes straight to the native destroy. The response message
				/// is built after that call from the same handle value.
				/// </summary>
				public static void acmp_destroy(IntPtr pAcmp) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.acmp_destroy.CreateRequestLogMessageStatic(GetAcmpAddressByHandle(pAcmp), pAcmp);
							Logs.Default.Info(msg);
						}

						libvalens_aphy.acmp_destroy(pAcmp);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.acmp_destroy.CreateResponseLogMessageStatic(GetAcmpAddressByHandle(pAcmp), pAcmp);
							Logs.Default.Info(msg);
						}

				}

				/// <summary>
				/// The native parser receives both addresses by ref, so whatever it stores there
				/// reaches the caller. Its bool result is passed back unchanged and nothing is
				/// logged.
				/// </summary>
				public static bool acmp_parse_i2c_pair(string pStr, ref byte pLogicalAddr, ref byte pPhysicalAddr) {
						var __result__ = libvalens_aphy.acmp_parse_i2c_pair(pStr, ref pLogicalAddr, ref pPhysicalAddr);
						return (__result__);
				}


				public static AcmpModeEnum acmp_get_mode(IntPtr pAcmp) {
						var __result__ = libvalens_aphy.acmp_get_mode(pAcmp);
						return (__result__);
				}

				public static ChipIdEnum acmp_get_product_id(IntPtr pAcmp) {
						var __result__ = libvalens_aphy.acmp_get_product_id(pAcmp);
						return (__result__);
				}

				/// <summary>
				/// Returns a NativeStatusEnum; ValidateStatusCode turns anything but ACMP_STATUS_OK
				/// into an AcmpNegativeStatusException.
				/// </summary>
				public static NativeStatusEnum acmp_update_product_id(IntPtr pAcmp) {
						var __result__ = libvalens_aphy.acmp_update_product_id(pAcmp);
						return (__result__);
				}

				/// <summary>
				/// This takes a raw uint rather than ChipIdEnum, so a value from
				/// acmp_get_product_id needs an explicit cast before it is passed here or to the
				/// two predicates below.
				/// </summary>
				public static string  product_id2str(uint productId) {
						var __result__ = libvalens_aphy.product_id2str(productId);
						return (__result__);
				}

				public static bool product_id_is_des(uint productId) {
						var __result__ = libvalens_aphy.product_id_is_des(productId);
						return (__result__);
				}

				public static bool product_id_is_ser(uint productId) {
						var __result__ = libvalens_aphy.product_id_is_ser(productId);
						return (__result__);
				}

				/// <summary>
				/// Sends dataSize bytes of pData to regAddr. dataSize, not pData.Length, is what
				/// native code receives, so it should not exceed the array length.
				/// </summary>
				public static NativeStatusEnum acmp_write(IntPtr pAcmp, uint regAddr, uint dataSize, [In] byte[] pData) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.acmp_write.CreateRequestLogMessageStatic(GetAcmpAddressByHandle(pAcmp), pAcmp, regAddr, dataSize, pData);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.acmp_write(pAcmp, regAddr, dataSize, pData);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.acmp_write.CreateResponseLogMessageStatic(__result__, GetAcmpAddressByHandle(pAcmp), pAcmp, regAddr, dataSize, pData);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}




				/// <summary>
				/// [In, Out] lets the native read fill pData for the caller. The response log is
				/// built after the call, so it sees the filled buffer.
				/// </summary>
				public static NativeStatusEnum acmp_read(IntPtr pAcmp, uint regAddr, uint dataSize, [In, Out] byte[] pData) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.acmp_read.CreateRequestLogMessageStatic(GetAcmpAddressByHandle(pAcmp), pAcmp, regAddr, dataSize, pData);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.acmp_read(pAcmp, regAddr, dataSize, pData);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.acmp_read.CreateResponseLogMessageStatic(__result__, GetAcmpAddressByHandle(pAcmp), pAcmp, regAddr, dataSize, pData);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}




				/// <summary>
				/// This is the ACMD counterpart of acmp_write. regAddr is a ushort here, so
				/// addresses above 65535 cannot be expressed.
				/// </summary>
				public static NativeStatusEnum acmp_write_acmd(IntPtr pAcmp, ushort regAddr, uint dataSize, [In] byte[] pData) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.acmp_write_acmd.CreateRequestLogMessageStatic(GetAcmpAddressByHandle(pAcmp), pAcmp, regAddr, dataSize, pData);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.acmp_write_acmd(pAcmp, regAddr, dataSize, pData);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.acmp_write_acmd.CreateResponseLogMessageStatic(__result__, GetAcmpAddressByHandle(pAcmp), pAcmp, regAddr, dataSize, pData);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}




				/// <summary>
				/// This is the ACMD read. It has the same [In, Out] buffer handling and post-call
				/// response log as acmp_read, with a ushort register address.
				/// </summary>
				public static NativeStatusEnum acmp_read_acmd(IntPtr pAcmp, ushort regAddr, uint dataSize, [In, Out] byte[] pData) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.acmp_read_acmd.CreateRequestLogMessageStatic(GetAcmpAddressByHandle(pAcmp), pAcmp, regAddr, dataSize, pData);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.acmp_read_acmd(pAcmp, regAddr, dataSize, pData);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.acmp_read_acmd.CreateResponseLogMessageStatic(__result__, GetAcmpAddressByHandle(pAcmp), pAcmp, regAddr, dataSize, pData);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}













				/// <summary>
				/// FIFO write with the same logging pattern as acmp_write; the payload array is
				/// named pBytesArray here.
				/// </summary>
				public static NativeStatusEnum acmp_write_fifo(IntPtr pAcmp, uint regAddr, uint dataSize, [In] byte[] pBytesArray) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.acmp_write_fifo.CreateRequestLogMessageStatic(GetAcmpAddressByHandle(pAcmp), pAcmp, regAddr, dataSize, pBytesArray);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.acmp_write_fifo(pAcmp, regAddr, dataSize, pBytesArray);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.acmp_write_fifo.CreateResponseLogMessageStatic(__result__, GetAcmpAddressByHandle(pAcmp), pAcmp, regAddr, dataSize, pBytesArray);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}




				/// <summary>
				/// FIFO read. pData is filled through [In, Out] and is logged after the call, so
				/// the response message shows what was read.
				/// </summary>
				public static NativeStatusEnum acmp_read_fifo(IntPtr pAcmp, uint regAddr, uint dataSize, [In, Out] byte[] pData) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.acmp_read_fifo.CreateRequestLogMessageStatic(GetAcmpAddressByHandle(pAcmp), pAcmp, regAddr, dataSize, pData);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.acmp_read_fifo(pAcmp, regAddr, dataSize, pData);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.acmp_read_fifo.CreateResponseLogMessageStatic(__result__, GetAcmpAddressByHandle(pAcmp), pAcmp, regAddr, dataSize, pData);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}





				/// <summary>
				/// No handle is passed, so this value is set in native code for the library as a
				/// whole rather than per device. Read it back with
				/// aphy_settings_get_response_timeout_ms.
				/// </summary>
				public static void aphy_settings_set_response_timeout_ms(uint timeout) {
						libvalens_aphy.aphy_settings_set_response_timeout_ms(timeout);
				}

				public static uint aphy_settings_get_response_timeout_ms() {
						var __result__ = libvalens_aphy.aphy_settings_get_response_timeout_ms();
						return (__result__);
				}









				/// <summary>
				/// Native code decodes the two register values into pFwVersion. The struct is
				/// passed by ref, so the caller's variable receives the result.
				/// </summary>
				public static void aphy_common_parse_fw_version(uint fwInfoReg, uint fwInfoExtReg, [In, Out] ref VersionInfo pFwVersion) {
						libvalens_aphy.aphy_common_parse_fw_version(fwInfoReg, fwInfoExtReg, ref pFwVersion);
				}




		}
}
