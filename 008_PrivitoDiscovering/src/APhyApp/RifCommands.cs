/*
 * Reads one or many RIF registers through RIF_REG_READ. The single read takes Address from its own
 * Parameter at offset 4 and Value from the 16-byte response at offset 12. The multiple read parses
 * a count-prefixed list of address, mask and value entries.
 */
using System.Linq;
using Privito.Communication.APhy;
using Privito.Common.Bytes;
using System.Collections.Generic;
using Privito.Regs;

namespace Privito.Discovering.APhyApp
{
    public class ReadRifRegCommand : RifRegCommand
    {
        public ReadRifRegCommand()
            : base(HostCmdEnum.RIF_REG_READ, 16)
        {
        }

        public uint Address
        {
            get
            {
                return ByteConverter.ToUInt32(Parameter, 4);
            }
        }

        public uint Value
        {
            get
            {
                CheckIsValid();
                return ByteConverter.ToUInt32(Data, 12);
            }
        }
    }

    public class ReadRifMultipleRegsCommand : RifRegCommand
    {
        public ReadRifMultipleRegsCommand()
            : base(HostCmdEnum.RIF_REG_READ, 4096)
        {
        }

        public Reg[] Registers
        {
            get
            {
                CheckIsValid();
                return Parse();
            }
        }

        protected override bool IsDynamicSize => true;

        public void Init(uint[] addresses)
        {
            // Fills Parameter with the address list through the SerializeData overload for
            // addresses.
            Parameter = SerializeData(addresses);
        }

        private Reg[] Parse()
        {

            ByteReader bytes = new ByteReader(Data);

            // Each entry is 12 bytes after the four-byte count, so two registers take 4 + 2*12 =
            // 28 bytes; the count comes from the response itself.
            uint numOfRegs = bytes.ReadUInt32();

            List<Reg> regs = new List<Reg>();

            for (uint i = 0; i < numOfRegs; i++)
            {
                uint add = bytes.ReadUInt32();
                bytes.ReadUInt32(); // skip read Mask
                uint value = bytes.ReadUInt32();
                regs.Add(new Reg(add, value));
            }

            return regs.ToArray();
        }
    }
}
