/*
 * Reports cable length from a leaf whose size and decoding depend on chip family and firmware
 * version. A separate path handles a Va7xxx device facing a Va60xx partner. PartnerFirmware must
 * be set for that path to apply.
 */
using System;
using Privito.Leaves;
using Privito.Common.Bytes;
using Privito.Communication.Utils;
using Privito.Abstractions;
using Privito.Discovering.Hif1;

namespace Privito.Discovering.Hif
{
    public class CableLengthLeaf : Leaf
    {
        public CableLengthLeaf() : base(LeafAddresses.CableLength)
        { }
        public IFirmware PartnerFirmware { get; set; } // For Hif1 unique processing.
        /// <summary>
        /// Only Va3xxx firmware in the listed ranges uses a four-byte value: 4.0.23 through 4.0.*,
        /// 4.1.9 through 4.*, and 5.0.49 onward. Every other case uses one byte.
        /// </summary>
        protected override ushort DefaultSize
        {
            get
            {
                if (Firmware.Family == ChipFamily.Va3xxx)
                {
                    if (Firmware.Version.IsInRange("4.0.23-4.0.*, 4.1.9-4.*, 5.0.49-*"))
                        return 4;
                }
                return 1;
            }
        }
        protected override bool IsFirmwareSpecific => true;
        public override string ValidationError
        {
            get
            {
                // For Va7xxx the base validation error is replaced by null.
                if (Firmware.Family == ChipFamily.Va7xxx)
                    return null;
                return base.ValidationError;
            }
        }
        public float Length
        {
            get
            {
                CheckIsValid();
                // The partner case is checked first and hands decoding to GetCableLengthCommand.
                // Va60xx halves the byte, so 37 gives 18.5. Other families return the raw
                // four-byte or one-byte value.
                if (Firmware.Family == ChipFamily.Va7xxx && PartnerFirmware?.Family == ChipFamily.Va60xx)
                    return new GetCableLengthCommand { Data = Data }.Length;
                if (Firmware.Family.IsVa60xx())
                    return Data[0] / 2f;
                return DefaultSize == 4 ? ByteConverter.ToUInt32(Data) : Data[0];
            }
        }
    }
}
