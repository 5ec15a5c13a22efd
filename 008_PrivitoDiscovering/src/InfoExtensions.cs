/*
 * Fluent builders that change a ChipInfo in place and return the same instance, so calls can be
 * chained. Port methods rebuild the Ports array with one new port appended. TGroup methods
 * concatenate onto TGroups and build each bitmap from the chip's Firmware at call time. Methods
 * that change an existing port look it up by id with Single, so that port must be added first and
 * its id must appear only once.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Privito.Common;
using Privito.Abstractions;
using Privito.Communication.Acmp;

namespace Privito.Discovering
{
    public static class InfoExtensions
    {
        /// <summary>
        /// Decodes the string through HexString.ToBytes and uses only the first six bytes. Any
        /// later bytes are ignored, and a result shorter than six bytes makes the indexing throw.
        /// </summary>
        public static ChipInfo WithUniqueId(this ChipInfo chip, string id)
        {
            byte[] value = HexString.ToBytes(id);
            return chip.WithUniqueId(value[0], value[1], value[2], value[3], value[4], value[5]);
        }

        /// <summary>
        /// Puts the byte last after five zeros, so id 7 gives the identity {0,0,0,0,0,7}.
        /// </summary>
        public static ChipInfo WithUniqueId(this ChipInfo chip, byte id)
        {
            return chip.WithUniqueId(0, 0, 0, 0, 0, id);
        }

        /// <summary>
        /// Replaces any earlier identity and keeps the six bytes in argument order.
        /// </summary>
        public static ChipInfo WithUniqueId(this ChipInfo chip, byte b1, byte b2, byte b3, byte b4, byte b5, byte b6)
        {
            chip.UniqueId = new ChipIdentity(new byte[] { b1, b2, b3, b4, b5, b6 });
            return chip;
        }

        public static ChipInfo WithGenderTx(this ChipInfo chip)
        {
            return chip.WithGender(ChipGender.Tx);
        }

        public static ChipInfo WithGenderRx(this ChipInfo chip)
        {
            return chip.WithGender(ChipGender.Rx);
        }

        public static ChipInfo WithGender(this ChipInfo chip, ChipGender gender)
        {
            chip.Gender = gender;
            return chip;
        }

        public static ChipInfo WithHdbtPort(this ChipInfo chip, ushort id)
        {
            return chip.WithPort(id, LinkType.HDBT);
        }
        
        public static ChipInfo WithHdbtPort(this ChipInfo chip, ushort id, bool enabled)
        {
            return chip.WithPort(id, LinkType.HDBT, enabled);
        }

        public static ChipInfo WithHdiPort(this ChipInfo chip, ushort id)
        {
            return chip.WithPort(id, LinkType.HDI);
        }
        
        public static ChipInfo WithHdiPort(this ChipInfo chip, ushort id, bool enabled)
        {
            return chip.WithPort(id, LinkType.HDI, enabled);
        }

        public static ChipInfo WithUartPort(this ChipInfo chip, ushort id)
        {
            return chip.WithPort(id, LinkType.UART);
        }

        public static ChipInfo WithUartPort(this ChipInfo chip, ushort id, bool enabled)
        {
            return chip.WithPort(id, LinkType.UART, enabled);
        }

        /// <summary>
        /// Defaults to an enabled port with phandle and partner both zero.
        /// </summary>
        public static ChipInfo WithAPhyPort(this ChipInfo chip, ushort id)
        {
            return chip.WithAPhyPort(id, true, 0x0, 0x0);
        }

        public static ChipInfo WithAPhyPort(this ChipInfo chip, ushort id, uint phandle, uint partner)
        {
            return chip.WithAPhyPort(id, true, phandle, partner);
        }

        /// <summary>
        /// Here phandle comes before enabled, unlike the four-argument overload, and the partner
        /// stays zero.
        /// </summary>
        public static ChipInfo WithAPhyPort(this ChipInfo chip, ushort id, uint phandle, bool enabled)
        {
            return chip.WithAPhyPort(id, enabled, phandle, 0x0);
        }

        /// <summary>
        /// Uses the factory overload of WithPort because Phandle and PartnerPhandle are set in an
        /// object initializer, which the id/type overloads do not allow.
        /// </summary>
        public static ChipInfo WithAPhyPort(this ChipInfo chip, ushort id, bool enabled, uint phandle, uint partner)
        {
            return chip.WithPort(() =>
            {
                return new ChipPortInfo(id, LinkType.APhy, enabled)
                {
                    Phandle = phandle,
                    PartnerPhandle = partner
                };
            });
        }

        /// <summary>
        /// Reads the bytes as address/value pairs, so {0x10, 0x20, 0x30, 0x40} gives the entries
        /// (0x10,0x20) and (0x30,0x40), and an odd trailing byte is dropped. The new table replaces
        /// the port's existing one.
        /// </summary>
        public static ChipInfo WithAPhyPortAddressTable(this ChipInfo chip, ushort id, params byte[] addresses)
        {
            var table = new List<AcmpAddress>();
            for (var i = 1; i < addresses.Length; i = i + 2)
            {
                var address = addresses[i - 1];
                var value = addresses[i];
                table.Add(new AcmpAddress(address, value));
            }

            chip.Ports.Single(x => x.Id == id).AcmpAddressTable = table.ToArray();
            return chip;
        }

        public static ChipInfo WithCsiInPort(this ChipInfo chip, ushort id)
        {
            return chip.WithCsiPort(id, PortSide.In);
        }

        public static ChipInfo WithCsiOutPort(this ChipInfo chip, ushort id)
        {
            return chip.WithCsiPort(id, PortSide.Out);
        }

        public static ChipInfo WithCsiPort(this ChipInfo chip, ushort id, PortSide side)
        {
            return chip.WithPort(() => new ChipPortInfo(id, LinkType.CSI, side));
        }

        public static ChipInfo WithPort(this ChipInfo chip, ushort id, LinkType type)
        {
            var port = new ChipPortInfo(id, type);
            // Copies the current ports into a new list and appends to it, so the chip gets a fresh
            // array. Ids are not checked here, so adding an id twice makes the later Single
            // lookups for that id throw.
            chip.Ports = (new List<ChipPortInfo>(chip.Ports) { port }).ToArray();
            return chip;
        }

        public static ChipInfo WithPort(this ChipInfo chip, ushort id, LinkType type, bool enabled)
        {
            var port = new ChipPortInfo(id, type, enabled);
            chip.Ports = (new List<ChipPortInfo>(chip.Ports) { port }).ToArray();
            return chip;
        }
        
        /// <summary>
        /// The factory runs once, during this call, and its port is appended like in the other
        /// overloads.
        /// </summary>
        public static ChipInfo WithPort(this ChipInfo chip, Func<ChipPortInfo> port)
        {
            chip.Ports = (new List<ChipPortInfo>(chip.Ports) { port() }).ToArray();
            return chip;
        }

        /// <summary>
        /// Stores the given array itself as the port's device list. Single throws if no port, or
        /// more than one port, has portId.
        /// </summary>
        public static ChipInfo WithPortExternalDevices(this ChipInfo chip, ushort portId, params ushort[] devices)
        {
            var port = chip.Ports.Single(x => x.Id == portId);
            port.ExternalDevices = devices;
            return chip;
        }

        public static ChipInfo WithPortExternalTGroups(this ChipInfo chip, ushort portId, params uint[] tgroups)
        {
            var port = chip.Ports.Single(x => x.Id == portId);
            port.ExternalTGroups = tgroups;
            return chip;
        }

        /// <summary>
        /// Encodes the adaptor types into a bitmap using the chip's Firmware. The bitmap overload
        /// then wraps that value again with the same firmware.
        /// </summary>
        public static ChipInfo WithTGroup(this ChipInfo chip, ushort id, params TAdaptorType[] types)
        {
            return chip.WithTGroup(id, new TAdaptorBitmap(chip.Firmware, types).Value);
        }

        public static ChipInfo WithTGroup(this ChipInfo chip, ushort id, uint bitmap)
        {
            // Concat followed by ToArray builds a new array with the group at the end, keeping
            // earlier groups and their order.
            chip.TGroups = chip.TGroups.Concat(new TGroupInfo[] {
                new TGroupInfo(id, new TAdaptorBitmap(chip.Firmware, bitmap))
            }).ToArray();

            return chip;
        }

        /// <summary>
        /// Unlike the other overloads, this takes a byte id and also sets PartnerTGroupId.
        /// </summary>
        public static ChipInfo WithTGroup(this ChipInfo chip, byte id, uint bitmap, byte partnerId)
        {
            chip.TGroups = chip.TGroups.Concat(new TGroupInfo[] {
                new TGroupInfo(id, new TAdaptorBitmap(chip.Firmware, bitmap)) { PartnerTGroupId = partnerId }
            }).ToArray();

            return chip;
        }

        /// <summary>
        /// Appends the groups in argument order in one step. The three- and six-group overloads
        /// work the same way.
        /// </summary>
        public static ChipInfo WithTGroups(this ChipInfo chip, ushort id1, uint bitmap1, ushort id2, uint bitmap2)
        {
            chip.TGroups = chip.TGroups.Concat(new TGroupInfo[] {
                new TGroupInfo(id1, new TAdaptorBitmap(chip.Firmware, bitmap1)),
                new TGroupInfo(id2, new TAdaptorBitmap(chip.Firmware, bitmap2))
            }).ToArray();

            return chip;
        }

        public static ChipInfo WithTGroups(this ChipInfo chip, ushort id1, uint bitmap1, ushort id2, uint bitmap2, ushort id3, uint bitmap3)
        {
            chip.TGroups = chip.TGroups.Concat(new TGroupInfo[] {
                new TGroupInfo(id1, new TAdaptorBitmap(chip.Firmware, bitmap1)),
                new TGroupInfo(id2, new TAdaptorBitmap(chip.Firmware, bitmap2)),
                new TGroupInfo(id3, new TAdaptorBitmap(chip.Firmware, bitmap3))
            }).ToArray();

            return chip;
        }

        public static ChipInfo WithTGroups(this ChipInfo chip, ushort id1, uint bitmap1, ushort id2, uint bitmap2, ushort id3, uint bitmap3, ushort id4, uint bitmap4, ushort id5, uint bitmap5, ushort id6, uint bitmap6)
        {
            chip.TGroups = chip.TGroups.Concat(new TGroupInfo[] {
                new TGroupInfo(id1, new TAdaptorBitmap(chip.Firmware, bitmap1)),
                new TGroupInfo(id2, new TAdaptorBitmap(chip.Firmware, bitmap2)),
                new TGroupInfo(id3, new TAdaptorBitmap(chip.Firmware, bitmap3)),
                new TGroupInfo(id4, new TAdaptorBitmap(chip.Firmware, bitmap4)),
                new TGroupInfo(id5, new TAdaptorBitmap(chip.Firmware, bitmap5)),
                new TGroupInfo(id6, new TAdaptorBitmap(chip.Firmware, bitmap6))
            }).ToArray();

            return chip;
        }
    }
}
