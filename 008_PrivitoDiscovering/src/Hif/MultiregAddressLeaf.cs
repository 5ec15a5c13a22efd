/*
 * Builds the request payload for a multi-register read: each 32-bit address is rewritten for the
 * chip family of the supplied firmware, and the results are concatenated as bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class MultiregAddressLeaf : Leaf
    {
        public uint[] Addresses { get; private set; }

        public MultiregAddressLeaf(uint[] addresses, IFirmware firmware)
            : base(LeafAddresses.MultiregAddress)
        {
            // Firmware must be set before GetData runs, because the address rewriting depends on
            // its family.
            Firmware = firmware;
            Data = GetData(addresses);
            Addresses = addresses;
        }

        private byte[] GetData(uint[] addresses)
        {
            var adjustedAddresses = new List<uint>();
            var family = Firmware?.Family ?? ChipFamily.SwitchFabricGen1;
            foreach (var address in addresses)
            {
                // hbo holds the address bytes in host order, lowest byte first on a little-endian
                // host.
                var hbo = BitConverter.GetBytes(address);

                if (family == ChipFamily.Engine)
                {
                    // Reverses the byte order, so 0x12345678 becomes 0x78563412 on a little-endian
                    // host.
                    adjustedAddresses.Add(BitConverter.ToUInt32(new byte[] { hbo[3], hbo[2], hbo[1], hbo[0] }, 0));
                }
                else if (family == ChipFamily.GeneralPurpose)
                {
                    adjustedAddresses.Add(BitConverter.ToUInt32(new byte[] { 0xBF, hbo[3], hbo[1], hbo[0] }, 0));
                }
                else
                {
                    // Top bytes from 0x40 to 0xBF are lowered by 0x40 before the swap; for
                    // example, 0x80001000 has top byte 0x80, which becomes 0x40 before the bytes
                    // are reversed.
                    if (hbo[3] >= 0x40 && hbo[3] <= 0xbf)
                    {
                        hbo[3] = Convert.ToByte(hbo[3] - 0x40);
                    }

                    adjustedAddresses.Add(BitConverter.ToUInt32(new byte[] { hbo[3], hbo[2], hbo[1], hbo[0] }, 0));
                }
            }
            return adjustedAddresses.SelectMany(BitConverter.GetBytes).ToArray();
        }
    }
}
