/*
 * Decodes the HDMI input and output control-status leaves and the TMDS leaves. Each control-status
 * getter reverses the two bytes of Data before building a BitArray, so bit positions count from
 * the least significant bit of the last byte, as if Data were a big-endian 16-bit word. The TMDS
 * leaves pass their four bytes to ByteConverter.ToUInt32.
 */
using System;
using System.Collections;
using System.Linq;

using Privito.Leaves;
using Privito.Common.Bytes;

namespace Privito.Discovering.Hif
{
    public class Vs3kHdmiInControlStatusLeaf : Leaf
    {
        public Vs3kHdmiInControlStatusLeaf() : base(LeafAddresses.HdmiInControlStatus, 2) { }

        public bool Hdmi5VFromSourceStatus
        {
            get
            {
                CheckIsValid();

                // After the reversal, bit 0 is the lowest bit of Data[1] and bit 4 is its fifth
                // bit. Bits 8 to 11 are the low nibble of Data[0].
                var bits = new BitArray(Data.Reverse().ToArray());
                return bits.Get(0);
            }
        }

        public bool HpdToSourceStatus
        {
            get
            {
                CheckIsValid();

                var bits = new BitArray(Data.Reverse().ToArray());
                return bits.Get(4);
            }
        }

        public byte RxSenseToSource
        {
            get
            {
                CheckIsValid();

                var bits = new BitArray(Data.Reverse().ToArray());
                // Yields 1 only when bits 8 to 11 are all set. For example, Data {0x0F, 0x11}
                // gives 1 and Data {0x07, 0x11} gives 0.
                return Convert.ToByte(bits[8] && bits[9] && bits[10] && bits[11]);
            }
        }
    }

    public class Vs3kHdmiOutControlStatusLeaf : Leaf
    {
        public Vs3kHdmiOutControlStatusLeaf() : base(LeafAddresses.HdmiOutControlStatus, 2) { }

        public bool Hdmi5VToSourceStatus
        {
            get
            {
                CheckIsValid();

                var bits = new BitArray(Data.Reverse().ToArray());
                return bits.Get(0);
            }
        }

        public bool HpdFromSourceStatus
        {
            get
            {
                CheckIsValid();

                var bits = new BitArray(Data.Reverse().ToArray());
                return bits.Get(4);
            }
        }

        public byte RxSenseFromSink
        {
            get
            {
                CheckIsValid();

                var bits = new BitArray(Data.Reverse().ToArray());
                // Same rule as the input leaf: the result is 1 only when the low nibble of Data[0]
                // is 0xF.
                return Convert.ToByte(bits[8] && bits[9] && bits[10] && bits[11]);
            }
        }
    }

    
    public class Vs3kHdmiInTmdsLeaf : Leaf
    {
        public Vs3kHdmiInTmdsLeaf() : base(LeafAddresses.HdmiInTmds, 4) { }

        public uint Tmds
        {
            get
            {
                CheckIsValid();
                return ByteConverter.ToUInt32(Data);
            }
        }
    }

    public class Vs3kHdmiOutTmdsLeaf : Leaf
    {
        public Vs3kHdmiOutTmdsLeaf() : base(LeafAddresses.HdmiOutTmds, 4) { }

        public uint Tmds
        {
            get
            {
                CheckIsValid();
                return ByteConverter.ToUInt32(Data);
            }
        }
    }
}
