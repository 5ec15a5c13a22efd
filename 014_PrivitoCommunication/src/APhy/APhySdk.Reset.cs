/*
 * Wraps reset-related native calls. It has a logged software warm reset through an ACMP handle
 * and, separately for va7044 and va7031, helpers that convert between a ResetConfig struct and
 * register values or that fill RegInfo arrays. unpack reads three register values into pConfig.
 * pack writes pConfig out as the ovd and sel values. The fill functions populate a caller's
 * RegInfo array of countOfRegs entries.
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
				/// Logged like the ACMP wrappers, and returns a NativeStatusEnum for
				/// ValidateStatusCode.
				/// </summary>
				public static NativeStatusEnum run_sw_warm_reset_va70xx(IntPtr pAcmp) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.run_sw_warm_reset_va70xx.CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpAddressByHandle(pAcmp), pAcmp);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.run_sw_warm_reset_va70xx(pAcmp);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.run_sw_warm_reset_va70xx.CreateResponseLogMessageStatic(__result__, libvalens_aphy.GetAcmpAddressByHandle(pAcmp), pAcmp);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}





				/// <summary>
				/// unpack takes three register values but pack returns only the ovd and sel pair,
				/// so a round trip does not reproduce actualRegValue.
				/// </summary>
				public static void reset_config_unpack_va7044(uint actualRegValue, uint ovdRegValue, uint selRegValue, [In, Out] ref ResetConfig pConfig) {
						libvalens_aphy.reset_config_unpack_va7044(actualRegValue, ovdRegValue, selRegValue, ref pConfig);
				}




				public static void reset_config_pack_va7044([In] ref ResetConfig pConfig, ref uint pOvdRegValue, ref uint pSelRegValue) {
						libvalens_aphy.reset_config_pack_va7044(ref pConfig, ref pOvdRegValue, ref pSelRegValue);
				}




				/// <summary>
				/// [In, Out] lets native code fill the entries in place, and countOfRegs should not
				/// exceed the array length. The reset_fill_regs variant below uses the same array
				/// contract.
				/// </summary>
				public static NativeStatusEnum reset_config_fill_regs_va7044([In, Out] RegInfo[] pRegsArray, uint countOfRegs) {
						var __result__ = libvalens_aphy.reset_config_fill_regs_va7044(pRegsArray, countOfRegs);
						return (__result__);
				}

				public static NativeStatusEnum reset_fill_regs_va7044([In, Out] RegInfo[] pRegsArray, uint countOfRegs) {
						var __result__ = libvalens_aphy.reset_fill_regs_va7044(pRegsArray, countOfRegs);
						return (__result__);
				}




				public static void reset_config_unpack_va7031(uint actualRegValue, uint ovdRegValue, uint selRegValue, [In, Out] ref ResetConfig pConfig) {
						libvalens_aphy.reset_config_unpack_va7031(actualRegValue, ovdRegValue, selRegValue, ref pConfig);
				}




				public static void reset_config_pack_va7031([In] ref ResetConfig pConfig, ref uint pOvdRegValue, ref uint pSelRegValue) {
						libvalens_aphy.reset_config_pack_va7031(ref pConfig, ref pOvdRegValue, ref pSelRegValue);
				}




				public static NativeStatusEnum reset_config_fill_regs_va7031([In, Out] RegInfo[] pRegsArray, uint countOfRegs) {
						var __result__ = libvalens_aphy.reset_config_fill_regs_va7031(pRegsArray, countOfRegs);
						return (__result__);
				}

				public static NativeStatusEnum reset_fill_regs_va7031([In, Out] RegInfo[] pRegsArray, uint countOfRegs) {
						var __result__ = libvalens_aphy.reset_fill_regs_va7031(pRegsArray, countOfRegs);
						return (__result__);
				}










		}
}
