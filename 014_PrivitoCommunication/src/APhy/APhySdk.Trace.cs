/*
 * Returns the native library's text for a CyletraReturnEnum, which is handy next to the Cyletra
 * overload of ValidateStatusCode when building messages.
 */
using System.Runtime.CompilerServices;
using Privito.Communication.APhy;
using static Privito.Communication.APhy.libvalens_aphy;

namespace Privito.Communication.APhy
{
    public static partial class APhySdk
    {
				public static string  trace_cyletra_status(CyletraReturnEnum status) {
						var __result__ = libvalens_aphy.trace_cyletra_status(status);
						return (__result__);
				}




				}
}
