/*
 * Reads or builds the BIST transmit mode leaf, a packet count whose width and byte offset depend
 * on chip family. Firmware must be known before the size or the count is read.
 */
using System;
using Privito.Leaves;
using Privito.Common.Bytes;
using System.Collections.Generic;
using System.Linq;
using Privito.Abstractions;

namespace Privito.Discovering.Hif
{
    public class BistTxModeLeaf : Leaf
    {
        public BistTxModeLeaf() : base(LeafAddresses.BistTxModeEn) { }

        public BistTxModeLeaf(UInt32 value, Nullable<byte> instance) : base(LeafAddresses.BistTxModeEn)
        {
            // The built form is an optional instance byte followed by the four ByteConverter bytes
            // of the 32-bit value.
            var data = new List<byte>();
            if (instance != null)
                data.Add((byte)instance);
            data.AddRange(ByteConverter.GetBytes(value));
            Data = data.ToArray();
        }

        // either Instance and/or TPG
        protected override bool IsFirmwareSpecific => true;
        protected override ushort DefaultSize
        {
            get
            {
                // Va3xxx is an instance byte plus a 32-bit count (5 bytes), Va41xx a single byte,
                // and any other family the bare 32-bit count (4 bytes).
                switch (Firmware.Family)
                {
                    case ChipFamily.Va3xxx: return 5;
                    case ChipFamily.Va41xx: return 1;
                    default: return 4;
                }
            }
        }

        public UInt32 NumberOfPackets
        {
            get
            {
                CheckIsValid();
                // Offsets follow DefaultSize. On Va3xxx the count starts at index 1 after the
                // instance byte; on Va41xx only the first byte counts, limiting the value to
                // 0-255.
                switch (Firmware.Family)
                {
                    case ChipFamily.Va3xxx: return ByteConverter.ToUInt32(Data, 1);
                    case ChipFamily.Va41xx: return Data[0];
                    default: return ByteConverter.ToUInt32(Data);
                }
            }
        }

        /// <summary>
        /// NumberOfMode returns the same value as NumberOfPackets.
        /// </summary>
        public UInt32 NumberOfMode => NumberOfPackets;
    }
}
