/*
 * Decodes a 14-byte leaf that describes the automotive T-group. Bytes 0-3 hold a 32-bit adaptor
 * bitmap, which is interpreted against the current firmware. Byte 4 holds the group id and byte 5
 * the partner group id.
 */
using System;
using System.Linq;
using Privito.Abstractions;
using Privito.Communication;
using Privito.Communication.APhy;
using Privito.Common.Bytes;
using Privito.DeviceTree;
using Privito.Leaves;
using Privito.Regs;
using Privito.Regs.Apb;
using Privito.Regs.APhy;
using Privito.Regs.Hif;
using Privito.Common;

namespace Privito.Discovering.Hif
{
    public class AutomotiveTGroupLeaf : Leaf
    {
        public AutomotiveTGroupLeaf() : base(LeafAddresses.AutomotiveTGroup, 14) { }

        protected override bool IsFirmwareSpecific => true;

        public bool HasValidTGroup
        {
            get
            {
                CheckIsValid();
                // Valid means the bitmap names exactly one adaptor type; a bitmap with no types or
                // with several types gives false.
                return ParseBitmap(Data, Firmware).Types.Count() == 1;
            }
        }

        public TGroupInfo GetTGroup()
        {
            // GetTGroup builds the group whatever HasValidTGroup reports.
            CheckIsValid();
            return Parse(Data, Firmware);
        }

        static TGroupInfo Parse(byte[] data, IFirmware firmware)
        {
            var types = ParseBitmap(data, firmware);
            var id = data[4];
            var partnerId = data[5];

            return new TGroupInfo(id, types)
            {
                PartnerTGroupId = partnerId,
            };
        }

        private static TAdaptorBitmap ParseBitmap(byte[] data, IFirmware firmware)
        {
            var bitmap = ByteConverter.ToUInt32(data.Take(4).ToArray());
            return new TAdaptorBitmap(firmware, bitmap);
        }
    }
}
