using System.Runtime.InteropServices;

namespace Privito.Communication.APhy;

[StructLayout(LayoutKind.Sequential)]
public struct RclkStatusInfo
{
    /// <summary>
    /// Size is 17 packed bytes (1+1+2+4+4+4+1), but sequential layout pads the managed struct, so
    /// use Size when parsing raw data.
    /// </summary>
    public const int Size = 17;

    public byte missPktNum;
    public byte alType;              // 0x83 or 0x80.
    public ushort lastMNdata;
    public uint localTimeStamp;   // Read from VA70xx register.
    public uint deltaTimeStamp;   // BACKMETA_TIMESTAMP - 32 bit value - valid only for HV
    public uint maxDeltaTimeStamp; // Max value between deltaTimeStamp and last RCLK
    public byte isLocal;             // GPIO 3/2 indiaction of LADJ/LACK
}
