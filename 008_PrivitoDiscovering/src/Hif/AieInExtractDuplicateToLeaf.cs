/*
 * Describes a firmware-dependent Aie extract/duplicate leaf. Its record is two bytes on Vs2000
 * chips at FW_3_4_33 or later and one byte on every other chip. Byte 0 holds the mode, and callers
 * decode it either as AieExtractionMode or as HdmiInOutAIEExtractDuplicateMode. Byte 1 holds the
 * master clock.
 */
using System;
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class AieInExtractDuplicateToLeaf : Leaf
    {
        public AieInExtractDuplicateToLeaf()
            : base(LeafAddresses.AieInExtractDuplicateTo)
        { }

        /// <summary>
        /// A null Firmware falls through to 1 here. Example: a Vs2000 chip at exactly FW_3_4_33
        /// passes the &gt;= test and gets 2.
        /// </summary>
        protected override UInt16 DefaultSize
        {
            get
            {
                if (Firmware?.Family == ChipFamily.Vs2000)
                    return Firmware.Version >= FirmwareVersion.FW_3_4_33 ? (UInt16)2 : (UInt16)1;

                return 1;
            }
        }

        protected override Boolean IsDynamicSize
        {
            get { return false; }
        }

        protected override Boolean IsFirmwareSpecific
        {
            get { return true; }
        }

        /// <summary>
        /// Mode_V40 and Mode_V41 read the same Data[0] and differ only in the enum used to decode
        /// it. The caller picks the one that matches the firmware.
        /// </summary>
        public AieExtractionMode Mode_V40
        {
            get
            {
                CheckIsValid();

                return AieExtractionModeExtensions.Deserealize(Data[0]);
            }
        }

        public HdmiInOutAIEExtractDuplicateMode Mode_V41
        {
            get
            {
                CheckIsValid();

                return HdmiInOutAIEExtractDuplicateModeExtension.Deserialize(Data[0]);
            }
        }

        public Byte? AieMasterClock
        {
            get
            {
                CheckIsValid();

                // Uses the same Vs2000 and FW_3_4_33 test as DefaultSize, so Data[1] is read only
                // when the record size is two bytes.
                if (Firmware.Family != ChipFamily.Vs2000 || !(Firmware.Version >= FirmwareVersion.FW_3_4_33))
                    return null;

                return Data[1];
            }
        }
    }
}
