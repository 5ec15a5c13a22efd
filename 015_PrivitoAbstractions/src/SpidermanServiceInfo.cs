/*
 * Decodes the raw service bytes of Spiderman firmware into a nullable type, host mode and role.
 * Each flag is 0 or 1, and any other byte means unknown (null). The extension maps type A to the
 * TX side and type B to RX.
 */
using System;

namespace Privito.Abstractions
{
    public static class SpidermanTypeExtensions
    {
        public static ChipSide ToChipSide(this SpidermanType type)
        {
            switch (type)
            {
                case SpidermanType.A:
                    return ChipSide.TX;
                case SpidermanType.B:
                    return ChipSide.RX;
                default:
                    throw new ArgumentException("Unknown SpidermanType enum member:" + type);
            }
        }
    }

    public sealed class SpidermanServiceInfo
    {
        public SpidermanType? SpidermanType { get; set; }

        public bool? HostMode { get; private set; }

        public SpidermanRole? Role { get; private set; }

        /// <summary>
        /// The all-zero default gives no type, host mode false and role Repeater, not all-null.
        /// </summary>
        public SpidermanServiceInfo() : this(0, 0, 0, 0)
        {
        }

        public SpidermanServiceInfo(byte aSign, byte bSign, byte hostMode, byte role)
        {
            SpidermanType = ParseFwType(aSign, bSign);
            HostMode = ParseHostMode(hostMode);
            Role = ParseChipRole(role);
        }

        SpidermanType? ParseFwType(byte aSign, byte bSign)
        {
            // aSign is checked first, so when both signs are 1 the type is A.
            if (aSign == 1)
                return Privito.Abstractions.SpidermanType.A;

            if (bSign == 1)
                return Privito.Abstractions.SpidermanType.B;

            return new SpidermanType?();
        }

        bool? ParseHostMode(byte hostMode)
        {
            if (hostMode == 1)
                return true;
            if (hostMode == 0)
                return false;
            return null;
        }

        /// <summary>
        /// 1 means Receiver and 0 means Repeater. For example, byte.MaxValue leaves Role null.
        /// </summary>
        SpidermanRole? ParseChipRole(byte signByte)
        {
            if (signByte == 1)
                return SpidermanRole.Receiver;

            if (signByte == 0)
                return SpidermanRole.Repeater;

            return new SpidermanRole?();
        }
    }
}
