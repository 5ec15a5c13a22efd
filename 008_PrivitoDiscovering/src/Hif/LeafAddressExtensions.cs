/*
 * Extension methods that answer whether a leaf address is supported by a firmware family and
 * version. Both forms delegate to LeafAddresses.SupportedIn.
 */
using System;
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public static class LeafAddressExtensions
    {
        public static bool Supports(this IFirmware firmware, LeafAddress address)
        {
            return address.SupportedIn(firmware.Family, firmware.Version);
        }

        public static bool SupportedIn(this LeafAddress address, ChipFamily family, FirmwareVersion version)
        {
            return LeafAddresses.SupportedIn(address, family, version);
        }
    }
}
