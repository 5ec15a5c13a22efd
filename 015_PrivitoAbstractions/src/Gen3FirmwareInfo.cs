/*
 * Holds firmware info for any HDBT Gen3 chip family, keeping the family in a mutable field instead
 * of fixing it per class. Both constructors reject a family for which IsHdbtGen3 returns false
 * before storing it.
 */
using System;
using Privito.Common;

namespace Privito.Abstractions
{
    public class Gen3FirmwareInfo : FirmwareInfo
    {
        ChipFamily _family;

        public override ChipFamily Family => _family;

        public override bool IsWaitState { get; set; }

        public override bool IsWaitForHost { get; set; }

        public Gen3FirmwareInfo(ChipFamily family)
        {
            if (!family.IsHdbtGen3())
                throw new ArgumentException(string.Format("Gen3 family expected. Actual: {0}", family));

            _family = family;
            // The family-only constructor parses nothing and marks the info as full.
            IsFull = true;
        }

        public Gen3FirmwareInfo(ChipFamily family, string data) : this(family, HexString.ToBytes(data, ""))
        {
        }

        public Gen3FirmwareInfo(ChipFamily family, byte[] data)
        {
            if (!family.IsHdbtGen3())
                throw new ArgumentException(string.Format("Gen3 family expected. Actual: {0}", family));

            _family = family;
            Deserialize(data);
        }

        public override void Deserialize(byte[] bytes)
        {
            base.Deserialize(bytes);

            // Only an eight-byte payload carries the wait-state flag, in bit 0 of its last byte.
            // Other lengths leave IsWaitState unchanged.
            if (bytes.Length == 8)
            {
                IsWaitState = Convert.ToBoolean(bytes[7] & 0x01);
            }
        }

        public void ChangeFamily(ChipFamily family)
        {
            _family = family;
        }
    }
}
