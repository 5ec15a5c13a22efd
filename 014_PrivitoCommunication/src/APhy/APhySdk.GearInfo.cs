/*
 * Forwards gear and strap queries to native code. get_des_available_modes and
 * get_ser_available_modes fill a caller's StrapsRecord and a size from a firmware version and
 * cable straps. The get_*gear_info_native calls read gear mode, TX level, the virtual strap and
 * two strap values, either through an ACMP handle or through a Uart struct. The generic and des
 * variants take an APhyPortEnum; the ser variants do not. Values come back only through ref
 * arguments, and status comes back as NativeStatusEnum where the call returns one.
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
				/// pResult is a single ref StrapsRecord, meaning the first element of the caller's
				/// storage. pResultSize is ref, so native code can both read and set it.
				/// </summary>
				public static void get_des_available_modes([In, Out] ref VersionInfo pFwVersion, TwoBitsStrapsEnum cableStraps, [In, Out] ref StrapsRecord pResult, ref byte pResultSize) {
						libvalens_aphy.get_des_available_modes(ref pFwVersion, cableStraps, ref pResult, ref pResultSize);
				}




				/// <summary>
				/// This is the serializer counterpart. It additionally takes a ChipIdEnum, which
				/// the des variant does not.
				/// </summary>
				public static void get_ser_available_modes(ChipIdEnum chipId, [In, Out] ref VersionInfo pFwVersion, TwoBitsStrapsEnum cableStraps, [In, Out] ref StrapsRecord pResult, ref byte pResultSize) {
						libvalens_aphy.get_ser_available_modes(chipId, ref pFwVersion, cableStraps, ref pResult, ref pResultSize);
				}







				/// <summary>
				/// There are five ref outputs. C# requires them to be definitely assigned before
				/// the call, even though native code writes them.
				/// </summary>
				public static NativeStatusEnum get_gear_info_native(IntPtr pAcmp, APhyPortEnum aphyPort, ref GearModeEnum pGearMode, ref TxLevelEnum pTxLevel, ref bool pVirtualStrap, ref TwoBitsStrapsEnum pCableStraps, ref TwoBitsStrapsEnum pGearStraps) {
						var __result__ = libvalens_aphy.get_gear_info_native(pAcmp, aphyPort, ref pGearMode, ref pTxLevel, ref pVirtualStrap, ref pCableStraps, ref pGearStraps);
						return (__result__);
				}




				public static NativeStatusEnum get_des_gear_info_native(IntPtr pAcmp, APhyPortEnum aphyPort, ref GearModeEnum pGearMode, ref TxLevelEnum pTxLevel, ref bool pVirtualStrap, ref TwoBitsStrapsEnum pCableStraps, ref TwoBitsStrapsEnum pGearStraps) {
						var __result__ = libvalens_aphy.get_des_gear_info_native(pAcmp, aphyPort, ref pGearMode, ref pTxLevel, ref pVirtualStrap, ref pCableStraps, ref pGearStraps);
						return (__result__);
				}




				public static NativeStatusEnum get_ser_gear_info_native(IntPtr pAcmp, ref GearModeEnum pGearMode, ref TxLevelEnum pTxLevel, ref bool pVirtualStrap, ref TwoBitsStrapsEnum pCableStraps, ref TwoBitsStrapsEnum pGearStraps) {
						var __result__ = libvalens_aphy.get_ser_gear_info_native(pAcmp, ref pGearMode, ref pTxLevel, ref pVirtualStrap, ref pCableStraps, ref pGearStraps);
						return (__result__);
				}








				/// <summary>
				/// Reads the chip id over UART into pChipId. pUart is ref, so native code works on
				/// the caller's struct.
				/// </summary>
				public static NativeStatusEnum uart_get_product_id([In, Out] ref Uart pUart, ref ChipIdEnum pChipId) {
						var __result__ = libvalens_aphy.uart_get_product_id(ref pUart, ref pChipId);
						return (__result__);
				}








				/// <summary>
				/// This has the same outputs as get_gear_info_native but reaches the device through
				/// a Uart struct instead of an ACMP handle.
				/// </summary>
				public static NativeStatusEnum get_gear_info_native_uart([In, Out] ref Uart pUart, APhyPortEnum aphyPort, ref GearModeEnum pGearMode, ref TxLevelEnum pTxLevel, ref bool pVirtualStrap, ref TwoBitsStrapsEnum pCableStraps, ref TwoBitsStrapsEnum pGearStraps) {
						var __result__ = libvalens_aphy.get_gear_info_native_uart(ref pUart, aphyPort, ref pGearMode, ref pTxLevel, ref pVirtualStrap, ref pCableStraps, ref pGearStraps);
						return (__result__);
				}




				public static NativeStatusEnum get_des_gear_info_native_uart([In, Out] ref Uart pUart, APhyPortEnum aphyPort, ref GearModeEnum pGearMode, ref TxLevelEnum pTxLevel, ref bool pVirtualStrap, ref TwoBitsStrapsEnum pCableStraps, ref TwoBitsStrapsEnum pGearStraps) {
						var __result__ = libvalens_aphy.get_des_gear_info_native_uart(ref pUart, aphyPort, ref pGearMode, ref pTxLevel, ref pVirtualStrap, ref pCableStraps, ref pGearStraps);
						return (__result__);
				}




				/// <summary>
				/// This is the serializer form over UART and, like get_ser_gear_info_native, takes
				/// no APhyPortEnum.
				/// </summary>
				public static NativeStatusEnum get_ser_gear_info_native_uart([In, Out] ref Uart pUart, ref GearModeEnum pGearMode, ref TxLevelEnum pTxLevel, ref bool pVirtualStrap, ref TwoBitsStrapsEnum pCableStraps, ref TwoBitsStrapsEnum pGearStraps) {
						var __result__ = libvalens_aphy.get_ser_gear_info_native_uart(ref pUart, ref pGearMode, ref pTxLevel, ref pVirtualStrap, ref pCableStraps, ref pGearStraps);
						return (__result__);
				}




		}
}
