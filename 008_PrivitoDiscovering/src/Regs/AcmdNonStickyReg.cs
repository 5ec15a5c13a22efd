using Privito.Regs;

namespace Privito.Discovering.Regs
{
    // ACMDNonStickyReg (Addresses : 0x9100 and as many as 4 links)
    // Bits    Name                    Description
    // 0:1    APSoftReset             Do not use
    // 2      ResetBadLink            Do not use
    // 3      LatchNormalPerCounters  Do not use
    // 4      bistSingleGo            Do not use
    // 5      CleanAlarmCauseVector   Do not use
    // 6      TerminRxGracePeriod     Do not use
    // 7      TerminTxGracePeriod     Do not use
    // 8      bistCLR                 Do not use
    // 9      bistLTCH                Do not use
    // 10      bistSTOP                Do not use
    // 11      DspStatMaxSinClear      Do not use
    // 12     DspStatMonLatch         Do not use
    [RegDefinition(0x9100, @case: 0)]
    [RegDefinition(0x9900, @case: 1)]
    [RegDefinition(0xA100, @case: 2)]
    [RegDefinition(0xA900, @case: 3)]
    public class AcmdNonStickyReg : Reg
    {
        /// <summary>
        /// Bit positions for direct use. Only three of the fields are listed.
        /// </summary>
        public enum Bits : byte
        {
            ResetBadLink = 2,
            LatchNormalPerCounters = 3,
            DspStatMonLatch = 12,
            // Newer names: the latched normal PER counters feed the AWGN/delivery statistics, the
            // DSP statistics latch captures the equaliser (MSE).
            AwgnUpdate = LatchNormalPerCounters,
            CaptureEq = DspStatMonLatch
        }
        /// <summary>
        /// This two-bit field covers bits 0 and 1. Every offset below must match the bit table
        /// above.
        /// </summary>
        [RegFieldDefinition(0, 2)]
        public uint APSoftReset
        {
            get { return FieldValue("APSoftReset"); }
            set { FieldValue(value, "APSoftReset"); }
        }

        [RegFieldDefinition(2, 1)]
        public uint ResetBadLink
        {
            get { return FieldValue("ResetBadLink"); }
            set { FieldValue(value, "ResetBadLink"); }
        }

        [RegFieldDefinition(3, 1)]
        public uint LatchNormalPerCounters
        {
            get { return FieldValue("LatchNormalPerCounters"); }
            set { FieldValue(value, "LatchNormalPerCounters"); }
        }

        [RegFieldDefinition(4, 1)]
        public uint bistSingleGo
        {
            get { return FieldValue("bistSingleGo"); }
            set { FieldValue(value, "bistSingleGo"); }
        }

        [RegFieldDefinition(5, 1)]
        public uint CleanAlarmCauseVector
        {
            get { return FieldValue("CleanAlarmCauseVector"); }
            set { FieldValue(value, "CleanAlarmCauseVector"); }
        }

        [RegFieldDefinition(6, 1)]
        public uint TerminRxGracePeriod
        {
            get { return FieldValue("TerminRxGracePeriod"); }
            set { FieldValue(value, "TerminRxGracePeriod"); }
        }

        [RegFieldDefinition(7, 1)]
        public uint TerminTxGracePeriod
        {
            get { return FieldValue("TerminTxGracePeriod"); }
            set { FieldValue(value, "TerminTxGracePeriod"); }
        }

        [RegFieldDefinition(8, 1)]
        public uint bistCLR
        {
            get { return FieldValue("bistCLR"); }
            set { FieldValue(value, "bistCLR"); }
        }

        [RegFieldDefinition(9, 1)]
        public uint bistLTCH
        {
            get { return FieldValue("bistLTCH"); }
            set { FieldValue(value, "bistLTCH"); }
        }

        [RegFieldDefinition(10, 1)]
        public uint bistSTOP
        {
            get { return FieldValue("bistSTOP"); }
            set { FieldValue(value, "bistSTOP"); }
        }

        [RegFieldDefinition(11, 1)]
        public uint DspStatMaxSinClear
        {
            get { return FieldValue("DspStatMaxSinClear"); }
            set { FieldValue(value, "DspStatMaxSinClear"); }
        }

        [RegFieldDefinition(12, 1)]
        public uint DspStatMonLatch
        {
            get { return FieldValue("DspStatMonLatch"); }
            set { FieldValue(value, "DspStatMonLatch"); }
        }
    }
}
