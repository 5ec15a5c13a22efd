/*
 * Describes the output-side Aie extract/duplicate leaf, which is firmware-specific and has a fixed
 * size. Vs2000 chips with firmware strictly newer than FW_4_0_28 use a two-byte record; every
 * other chip uses one byte. Byte 0 is the mode, decoded by either of two enums. Byte 1, when
 * present, is the master clock.
 */
using System;
using Privito.Abstractions;
using Privito.Leaves;

namespace Privito.Discovering.Hif
{
    public class AieOutExtractDuplicateToLeaf : Leaf
    {
        public AieOutExtractDuplicateToLeaf()
            : base(LeafAddresses.AieOutExtractDuplicateTo)
        { }

        protected override UInt16 DefaultSize
        {
            get
            {
                // The comparison is strict, so FW_4_0_28 itself still gets 1 byte and only later
                // versions get 2. A null Firmware also gives 1.
                if (Firmware?.Family == ChipFamily.Vs2000)
                    return Firmware.Version > FirmwareVersion.FW_4_0_28 ? (UInt16)2 : (UInt16)1;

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
        /// Mode_V40 and Mode_V41 both decode Data[0]; they differ only in which enum the byte is
        /// mapped to.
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

                // Gated on the same 4.0.28 rule as the size, so byte 1 is read only from a two-byte record.
                if (Firmware.Family != ChipFamily.Vs2000 || !(Firmware.Version > FirmwareVersion.FW_4_0_28))
                    return null;

                return Data[1];
            }
        }
    }
}
