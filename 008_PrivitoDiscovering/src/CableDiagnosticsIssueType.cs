/*
 * Byte codes 1 to 6 for cable-diagnostic issue kinds; zero has no member.
 */
namespace Privito.Discovering;

public enum CableDiagnosticsIssueType : byte
{
    LowImpedance = 0x1,
    HighImpedance = 0x2,
    SingleWireShort = 0x3,
    SingleWireOpen = 0x4,
    DifferentialPairShort = 0x5,
    DifferentialPairOpen = 0x6,
}
