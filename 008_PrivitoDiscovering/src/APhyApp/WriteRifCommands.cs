/*
 * Writes one or many RIF registers through RIF_REG_WRITE, expecting no response bytes. The written
 * address and value are read back from the request Parameter.
 */
using System.Collections.Generic;
using System.Linq;
using Privito.Communication.APhy;
using Privito.Common.Bytes;
using Privito.Regs;

namespace Privito.Discovering.APhyApp
{
    public class WriteRifRegCommand : RifRegCommand
    {
        public WriteRifRegCommand()
            : base(HostCmdEnum.RIF_REG_WRITE, 0)
        {
        }

        public uint Address
        {
            get
            {
                // Offsets 4 and 12 point past the four-byte count into the first register's bytes,
                // the same offsets the single read command uses.
                return ByteConverter.ToUInt32(Parameter, 4);
            }
        }

        public uint Value
        {
            get
            {
                return ByteConverter.ToUInt32(Parameter, 12);
            }
        }
    }

    public class WriteRifMultipleRegsCommand : RifRegCommand
    {
        public WriteRifMultipleRegsCommand()
            : base(HostCmdEnum.RIF_REG_WRITE, 0)
        {
        }

        public void Init(Reg[] regs)
        {
            Parameter = SerializeData(regs);
        }

        public static byte[] SerializeData(Reg[] regs)
        {
            List<byte> data = new List<byte>();

            // Writes the register count as four bytes, then each register's serialised bytes; an
            // empty array gives only the count.
            data.AddRange(ByteConverter.GetBytes((uint)regs.Length));
            foreach (var reg in regs)
            {
                data.AddRange(RifRegCommand.SerializeRegisterData((uint)reg.Address, reg.Value));
            }

            return data.ToArray();
        }

    }

}
