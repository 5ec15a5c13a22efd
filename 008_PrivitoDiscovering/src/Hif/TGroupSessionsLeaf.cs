/*
 * Reads a 14-byte, firmware-specific t-group session record. The first four bytes form a UInt32
 * adaptor bitmap, interpreted through the current Firmware by TAdaptorBitmap. Byte 4 is the
 * t-group id and byte 5 is the partner t-group id.
 */
using System;
using System.Linq;
using Privito.Abstractions;
using Privito.Common.Bytes;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class TGroupSessionsLeaf : Leaf
    {
        public TGroupSessionsLeaf()
            : base(LeafAddresses.TGroupSessions, 14)
        { }

        protected override Boolean IsFirmwareSpecific
        {
            get { return true; }
        }

        public Boolean HasValidTGroup
        {
            get
            {
                CheckIsValid();

                // True only when the bitmap reports exactly one type; zero types or several types
                // give false.
                return ParseBitmap(Data, Firmware).Types.Count() == 1;
            }
        }

        public TGroupInfo GetTGroup()
        {
            CheckIsValid();

            return Parse(Data, Firmware);
        }

        /// <summary>
        /// Re-parses Data on every call, building a fresh TGroupInfo. Bytes 6 to 13 of the record
        /// are not read.
        /// </summary>
        private static TGroupInfo Parse(Byte[] data, IFirmware firmware)
        {
            var bitmap = ParseBitmap(data, firmware);

            Byte tGroupId = data[4];
            Byte partnerTGroupId = data[5];

            return new TGroupInfo(tGroupId, bitmap)
            {
                PartnerTGroupId = partnerTGroupId
            };
        }

        private static TAdaptorBitmap ParseBitmap(Byte[] data, IFirmware firmware)
        {
            UInt32 bitmap = ByteConverter.ToUInt32(data.Take(4).ToArray());

            return new TAdaptorBitmap(firmware, bitmap);
        }
    }
}
