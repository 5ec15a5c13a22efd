/*
 * Mutable IAPhyApp implementation; the shared Empty instance has an empty version and leaves
 * Family at its default.
 */
using System;

namespace Privito.Abstractions
{
    public class APhyAppInfo : IAPhyApp
    {
        public static readonly APhyAppInfo Empty = new APhyAppInfo
        {
            Version = APhyAppVersion.Empty
        };

        public ChipFamily Family { get; set; }
        public APhyAppVersion Version { get; set; }
    }
}
