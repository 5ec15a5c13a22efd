/*
 * Loads one word of an HDCD write: argument byte 0 holds the word index and bytes 1 to 4 hold the
 * data.
 */
using System;
using System.Linq;
using Privito.Communication.Hif1;

namespace Privito.Discovering.Hif1
{
    public class WriteHdcdLoadBufferCommand : Hif1Command
    {
        public WriteHdcdLoadBufferCommand()
            : base(Hif1CommandType.WriteHdcdLoadBuffer)
        {
        }

        public byte Index
        {
            get
            {
                return Argument[0];
            }
            set
            {
                Argument[0] = value;
            }
        }

        public byte[] EntityData
        {
            get
            {
                return Argument.Skip(1).Take(4).ToArray();
            }
            set
            {
                // Shorter input is zero-padded, so {0xAA, 0xBB} is sent as AA BB 00 00. A null
                // value throws at value.Length, and the argument must be at least 5 bytes long.
                if (value.Length > 4)
                    throw new ArgumentException("EntityData maximum length is 4");

                var newValue = new byte[4];
                Array.Copy(value, newValue, value.Length);
                Array.Copy(newValue, 0, Argument, 1, 4);
            }
        }
    }
}
