/*
 * Builds EPROM command payloads. Each Init method replaces Data with an opcode byte, usually a
 * bank byte, and then the sizes, addresses or data the command needs. InitRead, InitWrite, the
 * Gen3 erases and InitReadStatus also point the leaf at a chosen address, defaulting to the EPROM
 * leaf. The other Init methods keep whatever Address the leaf already has. Sizes and addresses are
 * encoded with Packer, except in InitEraseSectors, which reverses BitConverter bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privito.Communication;
using Privito.Communication.Utils;
using Privito.Leaves;
using Opcode = Privito.Discovering.Hif.EpromOpcode;

namespace Privito.Discovering.Hif
{
    public class EpromLeaf : Leaf
    {
        public EpromLeaf()
            : base(LeafAddresses.Eprom)
        {
        }

        /// <summary>
        /// The payload is opcode, bank, the ushort size and the uint address from Packer. The
        /// optional leaf argument sends the same command to a different leaf address.
        /// </summary>
        public void InitRead(byte bank, uint address, ushort size, LeafAddress? leaf = null)
        {
            var data = new List<byte>();
            data.Add((byte)Opcode.Read);
            data.Add(bank);
            data.AddRange(Packer.GetBytes(size));
            data.AddRange(Packer.GetBytes(address));
            Data = data.ToArray();
            Address = leaf ?? LeafAddresses.Eprom;
        }

        public void InitWrite(byte bank, uint address, byte[] data, LeafAddress? leaf = null)
        {
            var list = new List<byte>();
            list.Add((byte)Opcode.Write);
            list.Add(bank);
            // The length field is a ushort, so one write carries at most 65535 bytes.
            list.AddRange(Packer.GetBytes((ushort)data.Length));
            list.AddRange(Packer.GetBytes(address));
            list.AddRange(data);
            Data = list.ToArray();
            Address = leaf ?? LeafAddresses.Eprom;
        }

        public void InitEraseFull()
        {
            // A full erase is sent as an erase of bank 0xFF.
            InitEraseBank(0xFF);
        }

        public void InitEraseBank(byte bank)
        {
            var data = new List<byte>();
            data.Add((byte)Opcode.Erase);
            data.Add(bank);
            // Only banks 0 and 1 get a size field (0x7E and 0x1 respectively); every other bank,
            // including 0xFF, sends just the opcode and bank.
            if (bank == 0 || bank == 1)
            {
                var size = bank == 0 ? (ushort)0x7E : (ushort)0x1;
                data.AddRange(Packer.GetBytes(size));
            }

            Data = data.ToArray();
        }

        public void InitEraseFullGen3(LeafAddress? leaf = null)
        {
            InitEraseBankGen3(0xFF, leaf);
        }

        public void InitEraseBankGen3(byte bank, LeafAddress? leaf = null)
        {
            var data = new List<byte>();
            data.Add((byte)Opcode.Erase);
            data.Add(bank);
            // Instead of a size, the Gen3 erase pads with six zero bytes, giving an eight-byte
            // payload.
            data.AddRange(new byte[6]);

            Data = data.ToArray();
            Address = leaf ?? LeafAddresses.Eprom;
        }

        public void InitReadStatus(LeafAddress? leaf = null)
        {
            var data = new List<byte>();
            data.Add((byte)Opcode.ReadStatus);
            Data = data.ToArray();
            Address = leaf ?? LeafAddresses.Eprom;
        }

        public void InitFastVerify(byte bank)
        {
            var data = new List<byte>();
            data.Add((byte)Opcode.FastVerify);
            data.Add(bank);
            // Six zero bytes follow the bank, making eight bytes in all.
            data.AddRange(new byte[2]);
            data.AddRange(new byte[4]);

            Data = data.ToArray();
        }

        public void InitEraseBankAyalon(byte bank)
        {
            var data = new List<byte>();
            data.Add((byte)Opcode.Erase);
            // Opcode and bank only, with no size field for any bank.
            data.Add(bank);

            Data = data.ToArray();
        }

        public void InitStartSafeBurn(byte bank)
        {
            var data = new List<byte>();
            data.Add((byte)Opcode.StartSafeBurn);
            data.Add(bank);

            Data = data.ToArray();
        }

        public void InitStartFwValidation()
        {
            var data = new List<byte>();
            data.Add((byte)Opcode.StartFwValidation);

            Data = data.ToArray();
        }

        public void InitEraseSectors(byte bank, ushort size, uint address)
        {
            var data = new List<byte>();
            data.Add((byte)Opcode.Erase);
            data.Add(bank);
            // On a little-endian host, size and address go out most significant byte first: size 2
            // and address 0x1000 give 00 02 and 00 00 10 00.
            data.AddRange(BitConverter.GetBytes(size).Reverse());
            data.AddRange(BitConverter.GetBytes(address).Reverse());

            Data = data.ToArray();
        }
    }
}
