using System;
using System.Runtime.InteropServices;

namespace Privito.Communication.APhy
{
    public static partial class APhySdk
    {
				/// <summary>
				/// Opens (or reuses) the UDP transport to one app; logged around the native call when
				/// logging is enabled.
				/// </summary>
				public static IntPtr app_transport_get_or_create(string pIpAddress, ushort devId, ushort udpPort, ref AppTransportStatusEnum pStatus) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.app_transport_get_or_create.CreateRequestLogMessageStatic(pIpAddress, devId, udpPort, ref pStatus);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.app_transport_get_or_create(pIpAddress, devId, udpPort, ref pStatus);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.app_transport_get_or_create.CreateResponseLogMessageStatic(__result__, pIpAddress, devId, udpPort, ref pStatus);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}

				public static AppTransportStatusEnum app_transport_send(IntPtr pTransport, [In] byte[] pData, uint dataSize) {
						return libvalens_aphy.app_transport_send(pTransport, pData, dataSize);
				}

				/// <summary>
				/// Waits up to timeoutMs for one datagram; a zero pReceivedSize means none came.
				/// </summary>
				public static AppTransportStatusEnum app_transport_receive(IntPtr pTransport, [In, Out] byte[] pBuffer, uint bufferSize, ref uint pReceivedSize, int timeoutMs) {
						return libvalens_aphy.app_transport_receive(pTransport, pBuffer, bufferSize, ref pReceivedSize, timeoutMs);
				}

				public static AppTransportStatusEnum app_transport_destroy(IntPtr pTransport) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.app_transport_destroy.CreateRequestLogMessageStatic(pTransport);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.app_transport_destroy(pTransport);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.app_transport_destroy.CreateResponseLogMessageStatic(__result__, pTransport);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}

				/// <summary>
				/// Turns the SDK's own console output off; the file log set up by Init stays.
				/// </summary>
				public static void InitLogsConsoleDisabled()
				{
						libvalens_aphy.logging_set_severity(LogOutputFlagEnum.LOG_OUTPUT_STDOUT, string.Empty);
				}

				/// <summary>
				/// Prints the SDK's messages of the given severity letters on the console in the given
				/// format.
				/// </summary>
				public static void InitLogsConsoleEnabled(string format, string severities)
				{
						libvalens_aphy.logging_set_format(LogOutputIdEnum.LOG_OUTPUT_ID_STDOUT, format);
						libvalens_aphy.logging_set_severity(LogOutputFlagEnum.LOG_OUTPUT_STDOUT, severities);
				}
    }
}
