/*
 * Provides single and bulk access to RIF and ACMD registers through an ACMP handle.
 * Single-register calls take an address and either a value or a ref destination, and they log a
 * request and a response when APhySdkFunctionsLoggingEnabled is set. Range calls take a base
 * address, a count and a uint array, and they do not log. acmp_read_rif_registers and
 * acmp_write_rif_registers work on RegInfo arrays instead, and only the read logs. RIF addresses
 * are uint and ACMD addresses are ushort.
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
				/// Writes one 32-bit value to a RIF address and returns the native status
				/// unchanged.
				/// </summary>
				public static NativeStatusEnum acmp_write_rif_reg(IntPtr pAcmp, uint address, uint data) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.acmp_write_rif_reg.CreateRequestLogMessageStatic(GetAcmpAddressByHandle(pAcmp), pAcmp, address, data);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.acmp_write_rif_reg(pAcmp, address, data);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.acmp_write_rif_reg.CreateResponseLogMessageStatic(__result__, GetAcmpAddressByHandle(pAcmp), pAcmp, address, data);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}




				/// <summary>
				/// Writes regsCount values from pRegs starting at baseAddress. Native code gets the
				/// count, not the array length, so pRegs must hold at least regsCount elements.
				/// </summary>
				public static NativeStatusEnum acmp_write_rif_reg_range(IntPtr pAcmp, uint baseAddress, uint regsCount, [In] uint[] pRegs) {
						var __result__ = libvalens_aphy.acmp_write_rif_reg_range(pAcmp, baseAddress, regsCount, pRegs);
						return (__result__);
				}








				/// <summary>
				/// pData goes by ref into both log builders and the native call. The request log
				/// sees the caller's initial value, and the response log sees the value native code
				/// left there.
				/// </summary>
				public static NativeStatusEnum acmp_read_rif_reg(IntPtr pAcmp, uint address, ref uint pData) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.acmp_read_rif_reg.CreateRequestLogMessageStatic(GetAcmpAddressByHandle(pAcmp), pAcmp, address, ref pData);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.acmp_read_rif_reg(pAcmp, address, ref pData);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.acmp_read_rif_reg.CreateResponseLogMessageStatic(__result__, GetAcmpAddressByHandle(pAcmp), pAcmp, address, ref pData);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}




				/// <summary>
				/// [In, Out] lets native code fill regsCount entries of pRegs in place. These range
				/// calls skip logging, so they leave no trace even with the flag on.
				/// </summary>
				public static NativeStatusEnum acmp_read_rif_reg_range(IntPtr pAcmp, uint baseAddress, uint regsCount, [In, Out] uint[] pRegs) {
						var __result__ = libvalens_aphy.acmp_read_rif_reg_range(pAcmp, baseAddress, regsCount, pRegs);
						return (__result__);
				}







				/// <summary>
				/// Each RegInfo entry is marshaled in and, through [In, Out], back out after native
				/// code fills it. countOfRegs sets how many entries native code handles and should
				/// not exceed the array length.
				/// </summary>
				public static NativeStatusEnum acmp_read_rif_registers(IntPtr pAcmp, [In, Out] RegInfo[] pRegsArray, uint countOfRegs) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.acmp_read_rif_registers.CreateRequestLogMessageStatic(GetAcmpAddressByHandle(pAcmp), pAcmp, pRegsArray, countOfRegs);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.acmp_read_rif_registers(pAcmp, pRegsArray, countOfRegs);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.acmp_read_rif_registers.CreateResponseLogMessageStatic(__result__, GetAcmpAddressByHandle(pAcmp), pAcmp, pRegsArray, countOfRegs);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}

				/// <summary>
				/// This is the write side of the RegInfo batch. The entries go in only, and the
				/// call is not logged, unlike its read counterpart.
				/// </summary>
				public static NativeStatusEnum acmp_write_rif_registers(IntPtr pAcmp, [In] RegInfo[] pRegsArray, uint countOfRegs) {
						var __result__ = libvalens_aphy.acmp_write_rif_registers(pAcmp, pRegsArray, countOfRegs);
						return (__result__);
				}








				/// <summary>
				/// ACMD single-register write. The address is a ushort, so it tops out at 65535,
				/// unlike the uint RIF addresses.
				/// </summary>
				public static NativeStatusEnum acmp_write_acmd_reg(IntPtr pAcmp, ushort address, uint data) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.acmp_write_acmd_reg.CreateRequestLogMessageStatic(GetAcmpAddressByHandle(pAcmp), pAcmp, address, data);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.acmp_write_acmd_reg(pAcmp, address, data);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.acmp_write_acmd_reg.CreateResponseLogMessageStatic(__result__, GetAcmpAddressByHandle(pAcmp), pAcmp, address, data);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}




				public static NativeStatusEnum acmp_write_acmd_reg_range(IntPtr pAcmp, ushort baseAddress, uint regsCount, [In] uint[] pRegs) {
						var __result__ = libvalens_aphy.acmp_write_acmd_reg_range(pAcmp, baseAddress, regsCount, pRegs);
						return (__result__);
				}








				/// <summary>
				/// pData passes through the logs and the native call in the same way as in
				/// acmp_read_rif_reg.
				/// </summary>
				public static NativeStatusEnum acmp_read_acmd_reg(IntPtr pAcmp, ushort address, ref uint pData) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.acmp_read_acmd_reg.CreateRequestLogMessageStatic(GetAcmpAddressByHandle(pAcmp), pAcmp, address, ref pData);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.acmp_read_acmd_reg(pAcmp, address, ref pData);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.acmp_read_acmd_reg.CreateResponseLogMessageStatic(__result__, GetAcmpAddressByHandle(pAcmp), pAcmp, address, ref pData);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}




				/// <summary>
				/// This is an ACMD range read with a ushort base address. Like the other range
				/// calls, it is unlogged.
				/// </summary>
				public static NativeStatusEnum acmp_read_acmd_reg_range(IntPtr pAcmp, ushort baseAddress, uint regsCount, [In, Out] uint[] pRegs) {
						var __result__ = libvalens_aphy.acmp_read_acmd_reg_range(pAcmp, baseAddress, regsCount, pRegs);
						return (__result__);
				}




		}
}
