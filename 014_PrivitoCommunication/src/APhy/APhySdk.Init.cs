/*
 * Logged wrappers for starting and stopping the native environment, plus an unlogged SDK version
 * query. APhySdk.Init calls privito_aphy_init(false) and then aphy_sdk_version, and Destroy calls
 * privito_aphy_destroy.
 */
using System.Runtime.CompilerServices;
using Privito.Communication.APhy;
using static Privito.Communication.APhy.libvalens_aphy;

namespace Privito.Communication.APhy
{
    public static partial class APhySdk
    {
				/// <summary>
				/// Returns the native bool as is; Init turns a false result into an exception.
				/// </summary>
				public static bool privito_aphy_init(bool nonBlockingAppTransportMode) {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.privito_aphy_init.CreateRequestLogMessageStatic(nonBlockingAppTransportMode);
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.privito_aphy_init(nonBlockingAppTransportMode);

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.privito_aphy_init.CreateResponseLogMessageStatic(__result__, nonBlockingAppTransportMode);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}

				public static bool privito_aphy_destroy() {

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.privito_aphy_destroy.CreateRequestLogMessageStatic();
							Logs.Default.Info(msg);
						}

						var __result__ = libvalens_aphy.privito_aphy_destroy();

						if(CommunicationOptions.APhySdkFunctionsLoggingEnabled)
						{
							var msg = Privito.Communication.APhy.privito_aphy_destroy.CreateResponseLogMessageStatic(__result__);
							Logs.Default.Info(msg);
						}

						return (__result__);
				}

				/// <summary>
				/// APhySdkVersion carries versionString as a pointer, which VersionString and Init
				/// turn into text with Marshal.PtrToStringAnsi.
				/// </summary>
				public static APhySdkVersion aphy_sdk_version() {
						var __result__ = libvalens_aphy.aphy_sdk_version();
						return (__result__);
				}






		}
}
