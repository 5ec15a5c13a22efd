/*
 * Wraps the native EEPROM-over-ACMP calls. va7031_acmp_create_eeprom returns an IntPtr handle, and
 * init, read, write and destroy all take that handle as pSelf. The read and write calls move
 * dataSize bytes at a memory address. Apart from creation, each call returns a CyletraReturnEnum
 * or nothing, rather than the NativeStatusEnum used by the ACMP wrappers. All five calls log a
 * request and a response when APhySdkFunctionsLoggingEnabled is set.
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
				/// This takes both I2C addresses plus a separate eepromAddress and an I2C host
				/// rate. The returned handle is passed back without any check.
				/// </summary>
				public static IntPtr va7031_acmp_create_eeprom(string devName, byte logicalAddr, byte physicalAddr, byte eepromAddress, ushort i2cHostRate) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.va7031_acmp_create_eeprom.CreateRequestLogMessageStatic(devName, logicalAddr, physicalAddr, eepromAddress, i2cHostRate);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.va7031_acmp_create_eeprom(devName, logicalAddr, physicalAddr, eepromAddress, i2cHostRate);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.va7031_acmp_create_eeprom.CreateResponseLogMessageStatic(__result__, devName, logicalAddr, physicalAddr, eepromAddress, i2cHostRate);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}

				/// <summary>
				/// Returns a CyletraReturnEnum; check it with the internal ValidateStatusCode
				/// overload.
				/// </summary>
				public static CyletraReturnEnum va7031_acmp_init_eeprom(IntPtr pSelf) {

						// The log uses GetAcmpEepromAddressByHandle, matching the kind of handle
						// that va7031_acmp_create_eeprom returns, not the ACMP lookup.
						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.va7031_acmp_init_eeprom.CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpEepromAddressByHandle(pSelf), pSelf);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.va7031_acmp_init_eeprom(pSelf);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.va7031_acmp_init_eeprom.CreateResponseLogMessageStatic(__result__, libvalens_aphy.GetAcmpEepromAddressByHandle(pSelf), pSelf);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}

				/// <summary>
				/// As with acmp_destroy, the handle lookup for logging runs only when the flag is
				/// set. The response log is built from the same pointer after the native destroy.
				/// </summary>
				public static void va7031_acmp_destroy_eeprom(IntPtr pSelf) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.va7031_acmp_destroy_eeprom.CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpEepromAddressByHandle(pSelf), pSelf);
							Logs.Default.Info(msg);
						}

						libvalens_aphy.va7031_acmp_destroy_eeprom(pSelf);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.va7031_acmp_destroy_eeprom.CreateResponseLogMessageStatic(libvalens_aphy.GetAcmpEepromAddressByHandle(pSelf), pSelf);
							Logs.Default.Info(msg);
						}

				}

				/// <summary>
				/// The argument order differs from acmp_write: the buffer comes before dataSize.
				/// Code adapted from the ACMP wrappers must reorder the arguments, and dataSize
				/// should not exceed pBytesArray's length.
				/// </summary>
				public static CyletraReturnEnum va7031_acmp_write_eeprom(IntPtr pSelf, uint memoryAddress, [In] byte[] pBytesArray, uint dataSize) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.va7031_acmp_write_eeprom.CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpEepromAddressByHandle(pSelf), pSelf, memoryAddress, pBytesArray, dataSize);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.va7031_acmp_write_eeprom(pSelf, memoryAddress, pBytesArray, dataSize);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.va7031_acmp_write_eeprom.CreateResponseLogMessageStatic(__result__, libvalens_aphy.GetAcmpEepromAddressByHandle(pSelf), pSelf, memoryAddress, pBytesArray, dataSize);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}

				/// <summary>
				/// [In, Out] lets native code fill pBytesArray. The response log is built after the
				/// call, so it shows the bytes read.
				/// </summary>
				public static CyletraReturnEnum va7031_acmp_read_eeprom(IntPtr pSelf, uint memoryAddress, [In, Out] byte[] pBytesArray, uint dataSize) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.va7031_acmp_read_eeprom.CreateRequestLogMessageStatic(libvalens_aphy.GetAcmpEepromAddressByHandle(pSelf), pSelf, memoryAddress, pBytesArray, dataSize);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.va7031_acmp_read_eeprom(pSelf, memoryAddress, pBytesArray, dataSize);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.va7031_acmp_read_eeprom.CreateResponseLogMessageStatic(__result__, libvalens_aphy.GetAcmpEepromAddressByHandle(pSelf), pSelf, memoryAddress, pBytesArray, dataSize);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}

		}
}
