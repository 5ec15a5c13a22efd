/*
 * Turns a register address size into its byte count and truncates addresses to that width; unknown
 * sizes throw in both methods.
 */
using System;
using Privito.Abstractions;
using Privito.Common.Bytes;

namespace Privito.Images
{
    public static class APhyConfigTargetRegAddressSizeExtensions
    {
        public static byte ToNumber(this APhyConfigTargetRegAddressSize size)
        {
            switch (size)
            {
                case APhyConfigTargetRegAddressSize.OneByte: return 1;
                case APhyConfigTargetRegAddressSize.TwoBytes: return 2;
                case APhyConfigTargetRegAddressSize.FourBytes: return 4;
                default: throw new Exception($"Unknown size: {size}.");
            }
        }

        public static uint AlignAddress(this APhyConfigTargetRegAddressSize size, uint address)
        {
            switch (size)
            {
                // The casts drop the high bits: TwoBytes turns 0x12345678 into 0x5678, and OneByte
                // turns it into 0x78.
                case APhyConfigTargetRegAddressSize.OneByte: return (byte)address;
                case APhyConfigTargetRegAddressSize.TwoBytes: return (ushort)address;
                case APhyConfigTargetRegAddressSize.FourBytes: return address;
                default: throw new Exception($"Unknown size: {size}.");
            }
        }
    }
}
