/*
 * Reads hot-plug detect bits on Gen1 chips and bundles them into an immutable HpdStatus value; the
 * HDMI values are nullable because each is defined for only one chip side.
 */
using Privito.Abstractions;
using Privito.Regs;

namespace Privito.Discovering.Regs
{
    public struct HpdStatus
    {
        public byte HdbtHpd { get; }

        public byte HdbtVoltage { get; }

        public byte? HdmiHpd { get; }

        public byte? HdmiVoltage { get; }

        public HpdStatus(byte hdbtHpd, byte hdbtVoltage, byte? hdmiHpd, byte? hdmiVoltage)
        {
            HdbtHpd = hdbtHpd;
            HdbtVoltage = hdbtVoltage;
            HdmiHpd = hdmiHpd;
            HdmiVoltage = hdmiVoltage;
        }
    }

    [RegDefinition(0x80000114, ChipFamily.Gen1, ChipSide.Left)]
    [RegDefinition(0x80000084, ChipFamily.Gen1, ChipSide.Right)]
    public class HpdReg : Reg
    {
        /// <summary>
        /// Builds a new status from the four field properties on each access.
        /// </summary>
        public HpdStatus Hpd => new HpdStatus(HdbtHpd, HdbtVoltage, HdmiHpd, HdmiVoltage);

        [RegFieldDefinition(1, 1, ChipFamily.Gen1, ChipSide.Left)]
        [RegFieldDefinition(29, 1, ChipFamily.Gen1, ChipSide.Right)]
        public byte HdbtHpd => (byte)FieldValue("HdbtHpd");

        [RegFieldDefinition(2, 1, ChipFamily.Gen1, ChipSide.Left)]
        [RegFieldDefinition(28, 1, ChipFamily.Gen1, ChipSide.Right)]
        public byte HdbtVoltage => (byte)FieldValue("HdbtVoltage");

        /// <summary>
        /// Defined only for the Right side, so on the Left this is null.
        /// </summary>
        [RegFieldDefinition(30, 1, ChipFamily.Gen1, ChipSide.Right)]
        public byte? HdmiHpd => FieldExists("HdmiHpd") ? (byte)FieldValue("HdmiHpd") : (byte?)null;

        /// <summary>
        /// Defined only for the Left side, so on the Right this is null.
        /// </summary>
        [RegFieldDefinition(3, 1, ChipFamily.Gen1, ChipSide.Left)]
        public byte? HdmiVoltage => FieldExists("HdmiVoltage") ? (byte)FieldValue("HdmiVoltage") : (byte?)null;
    }
}
