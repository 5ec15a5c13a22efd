/*
 * Reads 64-bit USB 3 transfer counters from a dynamic-size record with a default size of 131
 * bytes; the leaf Parameter chooses the direction. When Parameter is the single byte 1, the In
 * counters sit at offsets 34, 42 and 50. When it is the single byte 2, the Out counters sit at
 * offsets 2, 10 and 18.
 */
using System;
using Privito.Common;
using Privito.Common.Bytes;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
	public class Usb3StatisticsAllDataLeaf : Leaf
    {
		public Usb3StatisticsAllDataLeaf()
            : base( LeafAddresses.Usb3StatisticsAllData, 131)
        {
        }

		protected override Boolean IsDynamicSize
        {
			get{return true;}
		}

        public UInt64 IN_D2H_1KByte
        {
            get
            {
                CheckIsValidIn();

                return ByteConverter.ToUInt64(Data, 34);
            }
        }

        public UInt64 IN_D2H_ShortPackets
        {
            get
            {
                CheckIsValidIn();

                return ByteConverter.ToUInt64(Data, 42);
            }
        }

        public UInt64 IN_D2H_ShortPacketBytes
        {
            get
            {
                CheckIsValidIn();

                return ByteConverter.ToUInt64(Data, 50);
            }
        }

        public UInt64 OUT_H2D_1KByte
        {
            get
            {
                CheckIsValidOut();

                return ByteConverter.ToUInt64(Data, 2);
            }
        }

        public UInt64 OUT_H2D_ShortPackets
        {
            get
            {
                CheckIsValidOut();

                return ByteConverter.ToUInt64(Data, 10);
            }
        }

        public UInt64 OUT_H2D_ShortPacketBytes
        {
            get
            {
                CheckIsValidOut();

                return ByteConverter.ToUInt64(Data, 18);
            }
        }

        /// <summary>
        /// Every In getter runs this check before reading. A parameter of the wrong value or of any
        /// length other than one throws, with the parameter bytes in hex in the message.
        /// </summary>
        private void CheckIsValidIn()
        {
            CheckIsValid();

            if (Parameter.Length != 1 || Parameter[0] != 1)
            {
                throw new Exception("Leaf parameter is not valid for parsing In counters: \"" + HexString.ToHex(Parameter, "") + "\".");
            }
        }

        /// <summary>
        /// The Out counterpart: only a one-byte parameter equal to 2 passes. Asking for Out
        /// counters on an In record therefore throws.
        /// </summary>
        private void CheckIsValidOut()
        {
            CheckIsValid();

            if (Parameter.Length != 1 || Parameter[0] != 2)
            {
                throw new Exception("Leaf parameter is not valid for parsing Out counters: \"" + HexString.ToHex(Parameter, "") + "\".");
            }
        }
    }
}
