/*
 * Forwards version comparisons that test a VersionInfo against a major, minor and patch triple.
 * The struct goes by ref and is marked [In] only. For a check on the SDK's own version in managed
 * code, APhySdk.VersionIsGE does the same kind of test on Version.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Privito.Communication.APhy;
using static Privito.Communication.APhy.libvalens_aphy;

namespace Privito.Communication.APhy
{
    public static partial class APhySdk
    {
				public static bool ver_gr_or_eq([In] ref VersionInfo pVersion, byte majorVal, byte minorVal, byte patchVal) {
						var __result__ = libvalens_aphy.ver_gr_or_eq(ref pVersion, majorVal, minorVal, patchVal);
						return (__result__);
				}




				public static bool ver_less([In] ref VersionInfo pVersion, byte majorVal, byte minorVal, byte patchVal) {
						var __result__ = libvalens_aphy.ver_less(ref pVersion, majorVal, minorVal, patchVal);
						return (__result__);
				}




				public static bool ver_eq([In] ref VersionInfo pVersion, byte majorVal, byte minorVal, byte patchVal) {
						var __result__ = libvalens_aphy.ver_eq(ref pVersion, majorVal, minorVal, patchVal);
						return (__result__);
				}




				}
}
