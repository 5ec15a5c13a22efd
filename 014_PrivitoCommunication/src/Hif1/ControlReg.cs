/*
 * Packs an 8-bit state into bits 0–7 and an 8-bit length into bits 8–15 of one register value, and
 * unpacks them again.
 */
namespace Privito.Communication.Hif1
{
    using System;

    public class ControlReg
    {
        private const uint STATE_MASK = 255u;
        private const uint LENGTH_MASK = 65280u;
        private const int LENGTH_OFFSET = 8;

        private ControlReg() { }

        /// <summary>
        /// Takes a raw register value unchecked; bits above 15 are kept in Value but ignored by
        /// Length and State.
        /// </summary>
        public ControlReg(uint value) : this()
        {
            Value = value;
        }

        public ControlReg(RegState state, uint length)
        {
            // Length 5 with WRITE_CMD gives 0x500 | 0x02 = 0x502, while length 256 shifts to
            // 0x10000, which lies outside the mask and is rejected.
            int v = (int)length << LENGTH_OFFSET;
            if ((v & ~LENGTH_MASK) != 0)
            {
                throw new ArgumentException(
                    string.Format("Given length {0} is out of range",
                    length));
            }

            Value = ((uint)(v & LENGTH_MASK)) | ((uint)state & STATE_MASK);
        }

        public uint Value { get; private set; }

        public uint Length
        {
            get { return (Value & LENGTH_MASK) >> LENGTH_OFFSET; }
        }

        public RegState State
        {
            get { return (RegState)(Value & STATE_MASK); }
        }

        public enum RegState : uint
        {
            WRITE_CMD = 0x02,
            CAN_READ_STATUS = 0x03
        }
    }
}
