/*
 * Reads and writes device registers through one leaf. InitReadRange and InitReadList record the
 * expected Addresses and put a serialized ReadRequest into Parameter. After the exchange,
 * ParseReadRegs matches the returned values to those addresses. InitWriteList and InitWriteRange
 * put a WriteRequest into Data, and ParseWriteRegs checks the reply's status bits. Each Init sets
 * Firmware first, because ADDRESS_MASK reads its family while the request is serialized.
 */
using System;
using System.Linq;

namespace Privito.Discovering.Hif
{
    using Privito.Abstractions;
    using Privito.Communication.Utils;
    using Privito.Leaves;
    using Privito.Regs;

    public class RegistersLeaf : Leaf
    {
        public RegistersLeaf()
            : base((LeafAddress)LeafAddresses.Registers, 1024)
        {
        }

        protected override bool IsDynamicSize { get { return true; } }

        protected override bool IsFirmwareSpecific
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Every outgoing address is XORed with this mask, so for Spiderman and Charger 0x00001000
        /// is sent as 0xC0001000; other families send addresses unchanged.
        /// </summary>
        public uint ADDRESS_MASK
        {
            get
            {
                switch (Firmware.Family)
                {
                    case ChipFamily.Spiderman:
                    case ChipFamily.Charger:
                        return 0xC0000000;

                    default:
                        return 0x0;
                }
            }
        }
        public const int BLOCK_SIZE_REGS = 88;
        public const uint BLOCK_SIZE_BYTES = 88 * 4;
        public uint[] Addresses { get; private set; } = new uint[0];

        public void InitReadRange(IFirmware firmware, uint first, uint last)
        {
            Firmware = firmware;
            
            // Expands the inclusive range into word-aligned addresses: first 0x100 and last 0x10C
            // give 0x100, 0x104, 0x108, 0x10C.
            Addresses = Enumerable.Range(0, (int)(last - first) + 4)
                .Where(x => x % 4 == 0)
                .Select(x => (uint)(first + x)).ToArray();

            var request = new ReadRequest(this, first, last);
			Parameter = request.Serialize();
		}

        public void InitReadList(IFirmware firmware, uint[] addresses)
        {
            Firmware = firmware;
            Addresses = addresses;

            var request = new ReadRequest(this, Addresses);
			Parameter = request.Serialize();
		}

        public Reg[] ParseReadRegs()
        {
            var (regs, missingRegs) = new ResponseParser().ParseReadResult(Data, Addresses);

            // Throws when any address is flagged as failed, listing all such addresses in hex.
            if (missingRegs.Any())
            {
                throw new Exception("Failed to read registers - " + string.Join(", ", missingRegs.Select(x => string.Format("0x{0:X8}", x))));
            }

            return regs;
        }

        public void InitWriteList(IFirmware firmware, Reg[] registers)
        {
            Firmware = firmware;
            Addresses = registers.Select(x => x.Address).ToArray();

            var request = new WriteRequest(this, registers);
			Data = request.Serialize();
		}

        public void InitWriteRange(IFirmware firmware, uint startAddress, Reg[] registers)
        {
            Firmware = firmware;
            Addresses = registers.Select(x => x.Address).ToArray();

            var request = new WriteRequest(this, startAddress, registers);
            Data = request.Serialize();
        }

        public void ParseWriteRegs()
        {
            var missingRegs = new ResponseParser().ParseWriteResult(Data, Addresses);

            if (missingRegs.Any())
            {
                throw new Exception("Failed to write registers - " + string.Join(", ", missingRegs.Select(x => string.Format("0x{0:X8}", x))));
            }
        }
    }
}
