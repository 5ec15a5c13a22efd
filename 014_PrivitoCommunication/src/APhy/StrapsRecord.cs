using System.Runtime.InteropServices;

namespace Privito.Communication.APhy;

/// <summary>
/// Byte-sized fields in native order; virtualStrap holds a count rather than a bit pattern.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct StrapsRecord
{
    public GearModeEnum mode;
    public TxLevelEnum txLevel;
    public byte virtualStrap; // Should be 0s count or 1s count
    public TwoBitsStrapsEnum cableStraps;
    public TwoBitsStrapsEnum gearStraps;
}
