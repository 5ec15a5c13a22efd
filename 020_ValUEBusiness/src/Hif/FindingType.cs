/*
 * Byte codes 1 to 6 for impedance findings and for short or open findings on single wires or
 * differential pairs.
 */
namespace ValUE.Business.Hif
{
    public enum FindingType : byte
    {
        LowImpedance = 0x01,
        HighImpedance = 0x02,
        SingleWireShort = 0x03,
        SingleWireOpen = 0x04,
        DifferentialPairShort = 0x05,
        DifferentialPairOpen = 0x06
    }
}
