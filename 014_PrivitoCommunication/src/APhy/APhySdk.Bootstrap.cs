/*
 * Passes two boot-mode bytes for the device behind an ACMP handle to the native bootstrap setter
 * and returns the NativeStatusEnum unlogged.
 */
using System;
using System.Runtime.CompilerServices;
using Privito.Communication.APhy;
using static Privito.Communication.APhy.libvalens_aphy;

namespace Privito.Communication.APhy
{
    public static partial class APhySdk
    {
				public static NativeStatusEnum set_bootstrap_mode_va70xx(IntPtr pAcmp, byte bootMode0, byte bootMode1) {
						var __result__ = libvalens_aphy.set_bootstrap_mode_va70xx(pAcmp, bootMode0, bootMode1);
						return (__result__);
				}




		}
}
